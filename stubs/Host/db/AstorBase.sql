-- Stand-in rows for the host's main steel database (AstorBase.mdf): bolt sets, bolts, nuts and
-- washers, one anchor. Column positions follow the indexes the plug-in reads.
CREATE TABLE SetOfBolts (Standard TEXT, [Set] TEXT, Material TEXT, Diameter FLOAT, Id INTEGER, Coating TEXT, Note1 TEXT, Note2 TEXT, Note3 TEXT,
  Name1 TEXT, Diameter1 FLOAT, Material1 TEXT, Used1 INTEGER, Name2 TEXT, Diameter2 FLOAT, Material2 TEXT, Used2 INTEGER,
  Name3 TEXT, Diameter3 FLOAT, Material3 TEXT, Used3 INTEGER, Name4 TEXT, Diameter4 FLOAT, Material4 TEXT, Used4 INTEGER,
  Name5 TEXT, Diameter5 FLOAT, Material5 TEXT, Used5 INTEGER, Name6 TEXT, Diameter6 FLOAT, Material6 TEXT, Used6 INTEGER);
INSERT INTO SetOfBolts (Standard, [Set], Material, Diameter, Id, Name1, Diameter1, Material1, Used1, Name2, Diameter2, Material2, Used2) VALUES
  ('GOST 7798-70', '1B2W', '5.8', 20, 1, 'GOST 5915-70', 20, '5', 1, 'GOST 11371-78', 20, 'C', 1),
  ('GOST 7798-70', '1B1W', '5.8', 16, 2, 'GOST 5915-70', 16, '5', 1, 'GOST 11371-78', 16, 'C', 1),
  ('GOST 7798-70', '1B1W', '8.8', 16, 3, 'GOST 5915-70', 16, '8', 1, 'GOST 11371-78', 16, 'C', 1),
  ('ISO 4014', '1B1W', '8.8', 16, 4, 'ISO 4032', 16, '8', 1, 'ISO 7089', 16, '200HV', 1),
  ('ISO 4014', '1B1W', '10.9', 16, 5, 'ISO 4032', 16, '10', 1, 'ISO 7089', 16, '300HV', 0);

CREATE TABLE AnchorsName (Standard TEXT, SetName TEXT, MaterialKey TEXT, Diameter FLOAT, Id INTEGER, Coating TEXT, Note1 TEXT, Note2 TEXT, Note3 TEXT, Note4 TEXT,
  Name1 TEXT, Diameter1 FLOAT, Material1 TEXT, Count1 INTEGER, Name2 TEXT, Diameter2 FLOAT, Material2 TEXT, Count2 INTEGER,
  Name3 TEXT, Diameter3 FLOAT, Material3 TEXT, Count3 INTEGER, Name4 TEXT, Diameter4 FLOAT, Material4 TEXT, Count4 INTEGER,
  Name5 TEXT, Diameter5 FLOAT, Material5 TEXT, Count5 INTEGER, Name6 TEXT, Diameter6 FLOAT, Material6 TEXT, Count6 INTEGER);
INSERT INTO AnchorsName (Standard, SetName, MaterialKey, Diameter, Id, Name1, Diameter1, Material1, Count1, Name2, Diameter2, Material2, Count2) VALUES
  ('GOST 24379.1-2012', '1.1', '09G2S', 24, 1, 'GOST 5915-70', 24, '5', 2, 'GOST 11371-78', 24, 'C', 1);

CREATE TABLE SetBolts (Standard TEXT, Material TEXT, Diameter FLOAT, Length FLOAT, Id INTEGER, Coating TEXT, ThreadLength FLOAT, HeadHeight FLOAT, Weight FLOAT);
INSERT INTO SetBolts VALUES
  ('GOST 7798-70', '5.8', 20, 60, 1, '', 46, 12.5, 0.211),
  ('GOST 7798-70', '5.8', 16, 50, 2, '', 38, 10, 0.107),
  ('GOST 7798-70', '8.8', 16, 50, 3, '', 38, 10, 0.107),
  ('ISO 4014', '8.8', 16, 60, 4, '', 38, 10, 0.118),
  ('ISO 4014', '10.9', 16, 60, 5, '', 38, 10, 0.118);

CREATE TABLE AnchorsDefinition (PartName TEXT, Standard TEXT, Material TEXT, Diameter FLOAT, Length FLOAT, Id INTEGER, Coating TEXT, ThreadLength FLOAT,
  HookLength FLOAT, HookRadius FLOAT, Note1 TEXT, Note2 TEXT, Note3 TEXT, Note4 TEXT, Note5 TEXT, Note6 TEXT, Weight FLOAT);
INSERT INTO AnchorsDefinition (PartName, Standard, Material, Diameter, Length, Id, ThreadLength, Weight) VALUES
  ('GOST 24379.1-2012 1.1 M24x800', 'GOST 24379.1-2012', '09G2S', 24, 800, 1, 150, 2.84);

CREATE TABLE SetNutsBolts (Standard TEXT, Material TEXT, Diameter FLOAT, Id INTEGER, Coating TEXT, Height FLOAT, WidthAcrossFlats FLOAT, Weight FLOAT,
  Note1 TEXT, Note2 TEXT, Note3 TEXT, TypeCode INTEGER);
INSERT INTO SetNutsBolts (Standard, Material, Diameter, Id, Height, WidthAcrossFlats, Weight, TypeCode) VALUES
  ('GOST 5915-70', '5', 16, 1, 13, 24, 0.032, 1),
  ('GOST 5915-70', '8', 16, 2, 13, 24, 0.032, 1),
  ('GOST 5915-70', '5', 20, 3, 16, 30, 0.062, 1),
  ('GOST 5915-70', '5', 24, 4, 19, 36, 0.107, 1),
  ('GOST 11371-78', 'C', 16, 5, 3, 30, 0.011, 2),
  ('GOST 11371-78', 'C', 20, 6, 3, 37, 0.017, 2),
  ('GOST 11371-78', 'C', 24, 7, 4, 44, 0.032, 2),
  ('ISO 4032', '8', 16, 8, 14.8, 24, 0.032, 1),
  ('ISO 7089', '200HV', 16, 9, 3, 30, 0.011, 2);

-- ---- Bill of materials (helper 4): long material names (column 1) read by SinglePartInfo when
-- readFromMDF is "true".
CREATE TABLE MaterialStandards (Material TEXT, LongName TEXT);
INSERT INTO MaterialStandards VALUES ('S235JR', 'S235JR EN 10025-2'), ('S355J2', 'S355J2 EN 10025-2'),
  ('S255', 'S255 GOST 27772-2015'), ('S345', 'S345 GOST 27772-2015');
