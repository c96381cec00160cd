-- Stand-in rows for the host's settings database (AstorSettings.mdf): defaults by key.
CREATE TABLE Default_INT ([Key] TEXT, Value INTEGER);
INSERT INTO Default_INT VALUES ('C300_CalcMethod', 1);

CREATE TABLE Default_STR ([Key] TEXT, Value TEXT);
INSERT INTO Default_STR VALUES
  ('C0_AdvanceDefaultLayerName', 'Steel'),
  ('C200_LayerName', 'Plates'),
  ('C300_LayerName', 'Beams'),
  ('C500_LayerName', 'Bolts'),
  ('C700_LayerName', 'Welds');
