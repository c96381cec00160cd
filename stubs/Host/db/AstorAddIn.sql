-- Stand-in rows for the host's user add-in database (AstorAddIn.mdf): preferred materials
-- (tables 2 and 24; the material is column 4).
CREATE TABLE PreferredSizesItems (ID INTEGER, TableID INTEGER, Position INTEGER, Standard TEXT, Material TEXT);
INSERT INTO PreferredSizesItems VALUES
  (1, 2, 1, 'GOST 27772-2015', 'S255'),
  (2, 2, 2, 'GOST 27772-2015', 'S345'),
  (3, 24, 1, 'GOST 27772-2015', 'S255'),
  (4, 24, 2, 'EN 10025', 'S235JR'),
  (5, 7, 1, 'EN 10025', 'S460M');
