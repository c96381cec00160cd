-- Stand-in rows for the host's profiles database (AstorProfiles.mdf): section classes by type
-- name (column 1: their sections table, 2: standard, 3: the standard's long name) and sections.
CREATE TABLE ProfileMasterTable (TypeNameText TEXT, TableName TEXT, Standard TEXT, StandardLongName TEXT);
INSERT INTO ProfileMasterTable VALUES
  ('HEA', 'Profiles', 'EN 10365', 'Hot rolled H sections EN 10365'),
  ('IPE', 'Profiles', 'EN 10365', 'Hot rolled I sections EN 10365'),
  ('UPN', 'Profiles', 'EN 10365', 'Hot rolled U channels EN 10365'),
  ('PL', 'Profiles', 'EN 10029', 'Hot rolled plates EN 10029'),
  ('FLAT', 'Profiles', 'EN 10058', 'Hot rolled flat bars EN 10058');
CREATE TABLE Profiles (SectionClass TEXT, SectionName TEXT, Height FLOAT, Width FLOAT);
INSERT INTO Profiles VALUES ('HEA', 'HEA200', 190, 200), ('IPE', 'IPE200', 200, 100), ('UPN', 'UPN160', 160, 65);
