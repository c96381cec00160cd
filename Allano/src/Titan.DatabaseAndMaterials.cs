/*
 * Reads steel-modelling reference data from attached LocalDB database files and applies some of it
 * to model objects. Two commands let the user select plates or bolt patterns, fill the shared
 * static matArr with the allowed materials (ReadSQLMat or ReadSQLBolt), show that list in a SetMat
 * dialog and write the chosen material onto the selected objects inside one transaction. The
 * static readers each open a new connection per query, built from localDBname and a database file
 * path, and return a default value when no row matches. Most of them show a translated message
 * from iniTransPath when the query throws. ReadOptions loads the shared option fields from the
 * options INI, and the remaining commands print joint data, read beam geometry or show version
 * text.
 */
using Autodesk.AdvanceSteel.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modeler;
using Autodesk.AdvanceSteel.ConstructionTypes;
using System;
using System.IO;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Allano
{
    public partial class Titan {

        /// <summary>
        /// Lets the user select objects and assign one material from the preferred-size list to all
        /// of them. The work runs in one transaction that is committed on both return paths.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNUNLCKMAT", "ТТНРАЗБЛМАТ", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void UnlockMaterial()
        {
            // The transaction is started before selection so that the later DatabaseManager.Open
            // calls and material writes belong to it.
            var ts = TransactionManager.StartTransaction();
            List<ObjectId> selectedIds;
            selectedIds = UserInteraction.SelectObjects();
            // KillStrange is given the list before it is counted, so the count and the loop below
            // use the list as it stands after that call.
            KillStrange(selectedIds);
            int CountOfPlates = selectedIds.Count();
            // The return value is ignored. ReadSQLMat also stores its result in the shared matArr,
            // and SetMat is built from that on the next line. If the database read fails, matArr
            // becomes whatever was read before the failure, possibly an empty array.
            ReadSQLMat(as_UserBasePath);
            SetMat setMat = new SetMat(CountOfPlates, matArr);
            // With zero selected objects no dialog is shown and the transaction is committed with
            // nothing changed.
            if (CountOfPlates > 0)
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(setMat);
            else
            {
                ts.Commit();
                return;
            }
            // A null pickMaterial means no material was picked, and no object is changed.
            if (setMat.pickMaterial != null)
            {
                foreach (ObjectId p in selectedIds)
                {
                    // Material is set through AtomicElement, so each selected id is opened and
                    // cast to that type before the assignment.
                    AtomicElement plate = DatabaseManager.Open(p) as AtomicElement;
                    plate.Material = setMat.pickMaterial;
                }
            }
            ts.Commit();
        }

        /// <summary>
        /// Works like UnlockMaterial, but only on bolt patterns. The materials offered are only
        /// those listed for every bolt standard found in the selection.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNUNLCKBLT", "ТТНРАЗБЛБЛТ", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void UnlockBoltMaterial()
        {
            var ts = TransactionManager.StartTransaction();
            List<ObjectId> selectedIds;
            selectedIds = UserInteraction.SelectObjects();
            // Runtime class names accepted as bolt patterns. The filter compares GetType().Name,
            // so only these exact class names pass, not subclasses with other names.
            List<string> BoltTypes = new List<string> {
                "ScrewBoltPattern", "CircleScrewBoltPattern", "CountableScrewBoltPattern", "FinitRectScrewBoltPattern", "InfinitRectScrewBoltPattern", "InfinitMidScrewBoltPattern"
            };
            // Runs before the bolt database path as_AstorMainBasePath is read below.
            CheckVersionPaths();
            // Each id is opened twice here, once for the null check and once for the type-name
            // test. Objects that are not AtomicElement are dropped rather than raising an error.
            var boltIds = selectedIds .Where( x => DatabaseManager.Open ( x ) as AtomicElement != null &&
                            BoltTypes.Contains( ( DatabaseManager.Open ( x ) as AtomicElement).GetType ().Name ) ).ToList ();
            // Distinct standards of the selected bolts, in first-seen order. The first one seeds
            // the material list in ReadSQLBolt and each later one narrows it.
            List<string> boltStandards = new List<string> ();
            foreach ( ObjectId p in boltIds ) {
                // Only ScrewBoltPattern exposes Standard here. Other accepted types fail this cast
                // and contribute no standard.
                ScrewBoltPattern screwPattern = DatabaseManager.Open ( p ) as ScrewBoltPattern;
                if ( screwPattern != null )
                    if ( ! boltStandards.Contains ( screwPattern.Standard ) ) {
                        boltStandards.Add ( screwPattern.Standard );
                    }
            }
            // Fills matArr with the materials common to all collected standards. If boltStandards
            // is empty, the loop in ReadSQLBolt does not run and matArr ends up empty.
            ReadSQLBolt ( as_AstorMainBasePath, boltStandards );
            int CountOfBolts = boltIds.Count ();
            SetMat setMat = new SetMat ( CountOfBolts, matArr );
            // Unlike UnlockMaterial, the dialog is shown even when no bolt pattern was selected,
            // with a count of 0.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog ( setMat );
            if ( setMat.pickMaterial != null ) {
                foreach ( ObjectId bolt in boltIds ) {
                    BoltPattern boltPattern = DatabaseManager.Open ( bolt ) as BoltPattern;
                    // The pattern is reopened as BoltPattern, the type through which Material is
                    // written here.
                    boltPattern.Material = setMat.pickMaterial;
                }
            }
            ts.Commit ();
        }

        /// <summary>
        /// Collects the distinct values of column 4 from PreferredSizesItems rows whose TableID is
        /// 2 or 24, in the order read. The result is both stored in the shared matArr and returned.
        /// </summary>
        public static Array ReadSQLMat(string sqlBasePath)
        {
            // Every reader builds the same kind of connection string: the LocalDB instance named
            // by localDBname, the given .mdf file attached, and Windows authentication.
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM PreferredSizesItems WHERE TableID = 2 or TableID = 24";
                List<string> x = new List<string>();
            try
            { 
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        var material = reader.GetValue(4).ToString();
                        // The Contains check keeps the list free of duplicates. For example, rows
                        // A, B, A give [A, B].
                        if (!x.Contains(material)) x.Add(material);
                    }
                }
            }
            catch
            {
                // The shown text is looked up through ReadINI in the Dialogs section of
                // iniTransPath, with the English sentence as the third argument. Any exception,
                // from a missing file to a bad column index, ends up here, and the rows collected
                // before it are still returned.
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorAddIn.mdf database wasn't found!\n"));
            }
            return matArr = x.ToArray();
        }

        /// <summary>
        /// For the bolt set matching the given standard, set name, material and diameter, returns
        /// its parts as (string, double, string) triples read from fixed groups of columns in each
        /// matching row.
        /// </summary>
        public static List<Tuple<string, double, string>> ReadSQLSet(string sqlBasePath, string boltStandard, string boltSet, string boltMaterial, double boltDiameter)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM SetOfBolts WHERE Standard = @standard AND [Set] = @set AND Material = @material AND Diameter = @diameter";
            List<Tuple<string, double, string>> x = new List<Tuple<string, double, string>>();
            int rd = 9;
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    // A null value would leave the parameter without a value and make the command
                    // fail, so null strings are sent as empty strings, which match only rows
                    // holding an empty value.
                    command.Parameters.AddWithValue("@standard", boltStandard ?? "");
                    command.Parameters.AddWithValue("@set", boltSet ?? "");
                    command.Parameters.AddWithValue("@material", boltMaterial ?? "");
                    command.Parameters.AddWithValue("@diameter", boltDiameter);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Columns are read in groups of four starting at index 9. i takes the
                        // values 9, 13, 17, 21, 25 and 29, giving six groups that cover columns 9
                        // to 32. Columns i, i+1 and i+2 form the triple, and column i+3 decides
                        // whether the group is used.
                        for (int i = rd; i < rd + 23; i = i + 4)
                        {
                            // A group is skipped when its column i+3 reads as "0" or as an empty
                            // string. DBNull.ToString() returns an empty string, so a NULL in that
                            // column also skips the group.
                            if (reader.GetValue(i + 3).ToString() != "0" && reader.GetValue(i + 3).ToString() != "")
                            {
                                var tpl3 = new Tuple<string, double, string>(reader.GetValue(i).ToString(), Convert.ToDouble(reader.GetValue(i + 1)), reader.GetValue(i + 2).ToString());
                                x.Add(tpl3);
                            }
                            else continue;
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorAddIn.mdf database doesn't found!\n"));
            }
            return x;
        }

        /// <summary>
        /// Has the same shape as ReadSQLSet but reads the AnchorsName table. Groups start at column
        /// 10 (i = 10, 14, 18, 22, 26, 30), and the filled-check is made on column i+1, the same
        /// column that is converted to the double.
        /// </summary>
        public static List<Tuple<string, double, string>> ReadSQLAnchSet(string sqlBasePath, string boltStandard, string boltSet, string boltMaterial, double boltDiameter)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM AnchorsName WHERE Standard = @standard AND [SetName] = @set AND [MaterialKey] = @material AND Diameter = @diameter";
            List<Tuple<string, double, string>> x = new List<Tuple<string, double, string>>();
            int rd = 10;
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    command.Parameters.AddWithValue("@standard", boltStandard ?? "");
                    command.Parameters.AddWithValue("@set", boltSet ?? "");
                    command.Parameters.AddWithValue("@material", boltMaterial ?? "");
                    command.Parameters.AddWithValue("@diameter", boltDiameter);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        for (int i = rd; i < rd + 23; i = i + 4)
                        {
                            if (reader.GetValue(i + 1).ToString() != "0" && reader.GetValue(i + 1).ToString() != "")
                            {
                                var tpl3 = new Tuple<string, double, string>(reader.GetValue(i).ToString(), Convert.ToDouble(reader.GetValue(i + 1)), reader.GetValue(i + 2).ToString());
                                x.Add(tpl3);
                            }
                            else continue;
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorAddIn.mdf database doesn't found!\n"));
            }
            return x;
        }

        /// <summary>
        /// Returns the weight in column 8 of the SetBolts row matching standard, material, diameter
        /// and length. It returns 0 when no row matches or the query fails, and if several rows
        /// match, the last one read wins.
        /// </summary>
        public static double ReadSQLBoltWeight(string sqlBasePath, string boltStandard, string boltMaterial, double boltDiameter, double boltLength)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM SetBolts WHERE Standard = @standard AND Material = @material AND Diameter = @diameter AND Length = @length";
            double weight = 0;
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    command.Parameters.AddWithValue("@standard", boltStandard ?? "");
                    command.Parameters.AddWithValue("@material", boltMaterial ?? "");
                    command.Parameters.AddWithValue("@diameter", boltDiameter);
                    command.Parameters.AddWithValue("@length", boltLength);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        weight = Convert.ToDouble(reader.GetValue(8));
                    }
                }
            }
            catch
            {
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorBase.mdf database wasn't found!"));
            }
            return weight;
        }

        /// <summary>
        /// Looks up an anchor part by name in AnchorsDefinition and returns column 16 as its
        /// weight. It returns 0 for NULL, no match or failure, and with several matches the last
        /// row read decides.
        /// </summary>
        public static double ReadSQLAnchorWeight(string sqlBasePath, string bltPartName)
        {
           
                string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
                string sqlExpression = "SELECT * FROM AnchorsDefinition WHERE [PartName] = @partName";
                double weight = 0;
                try
                {
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();
                        SqlCommand command = new SqlCommand(sqlExpression, connection);
                        command.Parameters.AddWithValue("@partName", bltPartName ?? "");
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                        if (reader.GetValue(16) != null && !(reader.GetValue(16) is DBNull)) weight = Convert.ToDouble(reader.GetValue(16));
                        else weight = 0;
                        }
                }
                }
                catch
                {
                     MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorBase.mdf database wasn't found!"));
                }
            return weight;
        }

        /// <summary>
        /// Returns the set name (column 11) and weight (column 7) of the SetNutsBolts row for a
        /// screw standard, material and diameter. With no match the pair is ("", 0), and with
        /// several matches both values come from the last row.
        /// </summary>
        public static Tuple<string, double> ReadSQLScrewWeight(string sqlBasePath, string screwStandard, string screwMaterial, double screwDiameter)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM SetNutsBolts WHERE Standard = @standard AND Material = @material AND Diameter = @diameter";
            double weight = 0;
            string set = "";
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    command.Parameters.AddWithValue("@standard", screwStandard ?? "");
                    command.Parameters.AddWithValue("@material", screwMaterial ?? "");
                    command.Parameters.AddWithValue("@diameter", screwDiameter);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        set = reader.GetValue(11).ToString();
                        weight = Convert.ToDouble(reader.GetValue(7));
                    }
                }
            }
            catch
            {
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorBase.mdf database doesn't found!"));
            }
            return new Tuple<string, double>(set, weight);
        }

        /// <summary>
        /// Builds the list of materials (column 2 of SetOfBolts) that every given standard offers.
        /// The first standard fills x, each later one fills x2, and x is cut down to the
        /// intersection. Example: S1 with {A, B, C} and S2 with {B, C, D} give {B, C}. The sorted
        /// result is also stored in matArr.
        /// </summary>
        public static Array ReadSQLBolt(string sqlBasePath, List<string> materialBoltStandards)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + sqlBasePath + "; Integrated Security=True";
            List<string> x = new List<string>();
            x.Clear();
            List<string> x2 = new List<string>();
            x2.Clear();
            for (int i = 0;i < materialBoltStandards.Count();i++)
            {
                // x2 is reset for each standard so that each intersection uses only that
                // standard's materials.
                x2.Clear();
                string sqlExpression = "SELECT * FROM SetOfBolts WHERE Standard = @standard";
                try
                {
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();
                        SqlCommand command = new SqlCommand(sqlExpression, connection);
                        command.Parameters.AddWithValue("@standard", materialBoltStandards[i] ?? "");
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            var mtrl = reader.GetValue(2).ToString();
                            // The first standard seeds x directly. Intersecting with an empty
                            // starting list would always give nothing.
                            if (i == 0)
                            {
                                if (!x.Contains(mtrl)) x.Add(mtrl);
                            } else
                            {
                                if (!x2.Contains(mtrl)) x2.Add(mtrl);
                            }
                        }
                    }
                    // Runs only after this standard's read completes. If the read throws, this
                    // line is skipped and x keeps its earlier contents, so a failed standard does
                    // not narrow the list.
                    if ( i != 0 ) x = x.Intersect(x2).ToList();
                }
                catch
                {
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorBase.mdf database doesn't found!"));
                }
            }
            // List.Sort uses the default string comparer, which follows the current culture's
            // ordering.
            x.Sort();
            return matArr = x.ToArray();
        }

        /// <summary>
        /// Reads layer names from the Default_STR table of the settings database: for each key in
        /// layKeys, column 1 of every matching row is appended. Keys with no row add nothing, so
        /// the array can be shorter than the key list and positions need not line up with keys.
        /// Repeated keys add their names again.
        /// </summary>
        public static string[] ASLayerNames()
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + as_AstorSettingsBasePath + "; Integrated Security=True";
            // The list holds repeated keys and two empty strings, and each entry is queried on its
            // own.
            string[] layKeys = {"C407_LayerName", "C401_LayerName","C1070_LayerName","C200_LayerNameUnfolded","C221_LayerName",
                "C315_LayerName","C300_LayerName","C200_LayerName","C800_LayerName","C26_LayerName","C337_LayerName",
                "C0_ColdRolledLayerName","C336_LayerName","C222_LayerName","C220_LayerName","C224_LayerName","C335_LayerName",
                "C1070_LayerName","C200_LayerNameUnfolded","C90_LayerName","C6_LayerName","C700_LayerName","C1409_LayerName",
                "C1050_LayerName","C1100_LayerHideInDetails","C1100_LayerName","C500_LayerName","C26_LayerName","C337_LayerName",
                "C0_AdvanceDefaultLayerName","",""
            };
            string sqlExpression = "";
            List<string> x = new List<string>();
            foreach (string layKey in layKeys)
            {
                sqlExpression = "SELECT * FROM Default_STR WHERE [Key] = N'" + layKey + "'";
                try
                {
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();
                        SqlCommand command = new SqlCommand(sqlExpression, connection);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            x.Add(reader.GetValue(1).ToString());
                        }
                    }
                }
                catch
                {
                    // The try sits inside the loop, so when the database cannot be opened this
                    // message appears once per key and the loop goes on.
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "AstorSettings.mdf database doesn't found!"));
                }
            }
            return x.ToArray();
        }

        /// <summary>
        /// Single-value lookup: returns column numColumnRead of the last row in tableName whose
        /// keyColumnName equals keyName. With no row it returns an empty string. On any exception,
        /// including an unknown table or column, it returns keyName itself and shows no message.
        /// </summary>
        public static string StandardRunNamesSQL(string keyName, string baseName, string tableName, string keyColumnName, int numColumnRead)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + baseName + "; Integrated Security=True";
            // Table and column names cannot be SQL parameters, so they are placed in the text, and
            // only the key value is passed as a parameter.
            string sqlExpression = "SELECT * FROM " + tableName + " WHERE [" + keyColumnName + "] = @key";
            string r = "";
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    command.Parameters.AddWithValue("@key", keyName ?? "");
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        r = reader.GetValue(numColumnRead).ToString();
                    }
                }
            }
            catch
            {
                return keyName;
            }
            return r;
        }

        /// <summary>
        /// Two-step lookup. First it reads from tableMasterName the name of the table for
        /// standardName (column numColumnMasterRead of the last matching row). Then it reads column
        /// numColumnRead from that table for keyName. A failure in either step returns keyName.
        /// </summary>
        public static string StandardRunTableNamesSQL(string keyName, string standardName, string baseName, string tableMasterName, string keyColumnMasterName, string keyColumnName, int numColumnMasterRead, int numColumnRead)
        {
            string connectionString = "Data Source=(LocalDB)\\" + localDBname + "; AttachDbFilename=" + baseName + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM " + tableMasterName + " WHERE [" + keyColumnMasterName + "] = @standard";
            string rM = "";
            string r = "";
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    command.Parameters.AddWithValue("@standard", standardName ?? "");
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        rM = reader.GetValue(numColumnMasterRead).ToString();
                    }
                }
                // If no master row matched, rM is still empty, so this query names no table and
                // throws, and the method returns keyName.
                sqlExpression = "SELECT * FROM " + rM + " WHERE [" + keyColumnName + "] = @key";
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    command.Parameters.AddWithValue("@key", keyName ?? "");
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        r = reader.GetValue(numColumnRead).ToString();
                    }
                }
            }
            catch
            {
                return keyName;
            }
            return r;
        }

        /// <summary>
        /// Shows the about dialog. Its title carries asVer and either Pro or Free, depending on
        /// CheckLicense.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNINFO", "ТТНИНФО", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void TitanInfo()
        {
            // Runs before asVer is placed into the title.
            CheckVersionPaths();
            TitanInfo TI = new TitanInfo();
            string proOrFree = "Free";
            if (CheckLicense())
            {
                proOrFree = "Pro";
            }
            TI.Text = "Titan for Advance Steel " + asVer + " " + proOrFree + " v.1.8.5";
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(TI);
        }

        /// <summary>
        /// Reports on one selected bolt pattern: the thickness of each connected plate, the profile
        /// of each connected beam, the screw diameter, the bolt assembly, the binding length and
        /// the normal. It then sets the screw length to 125.
        /// </summary>
        public void SetPackBolts()
        {
            var ts = TransactionManager.StartTransaction();
            ObjectId x;
            x = UserInteraction.SelectObject();
            BoltPattern boltPattern = DatabaseManager.Open(x) as BoltPattern;
            Vector3d n = new Vector3d();
            string title = "";
            if (null != boltPattern)
            {
                n = boltPattern.Normal;
                // Each connected object is tried as Plate and then as Beam, and one that is
                // neither adds nothing. Example: plates of thickness 10 and 12 give "t10; t12; ".
                boltPattern.GetConnectedObjects(out IEnumerable<ObjectId> objects, AtomicElement.eAssemblyLocation.kUnknownLocation);
                foreach (ObjectId id in objects)
                {
                    Plate plate = DatabaseManager.Open(id) as Plate;
                    if (plate != null)
                    {
                        title = title + "t" + plate.Thickness.ToString() + "; ";
                    }
                    Beam beam = DatabaseManager.Open(id) as Beam;
                    if (beam != null)
                    {
                        title = title + beam.ProfName.ToString() + "; ";
                    }
                }

            }

            // The same id is opened again as ScrewBoltPattern. For other pattern types nothing is
            // shown or changed, and n stays the zero vector if the first cast failed.
            ScrewBoltPattern scrPattern = DatabaseManager.Open(x) as ScrewBoltPattern;
            if (null != scrPattern)
            {
                // BindingLength is rounded to three decimals for display.
                MessageBox.Show(title + "\nD" + scrPattern.ScrewDiameter.ToString() + "мм Пакет:" + scrPattern.BoltAssembly + " Толщина:" + Math.Round(scrPattern.BindingLength, 3).ToString() + "\nx " + n.x.ToString() + " y " + n.y.ToString() + " z " + n.z.ToString());
                scrPattern.ScrewLength = 125;
            }
            ts.Commit();
        }
        /// <summary>
        /// Loads the option fields from the Options and AdvancePaths sections of the options INI.
        /// All keys are parsed in order inside one try, so a missing or malformed value stops
        /// loading at that key. Earlier fields keep their new values and later ones keep whatever
        /// they held before.
        /// </summary>
        public static void ReadOptions() {
            try
            {
                readFromMDF = ReadINI(iniOptionsPath, "Options", "readFromMDF");
                ttn_Language = ReadINI(iniOptionsPath, "Options", "language");
                ttn_units = ReadINI(iniOptionsPath, "Options", "units");
                titanMode = ReadINI(iniOptionsPath, "Options", "titanMode");
                as_weightType = Int32.Parse(ReadINI(iniOptionsPath, "Options", "weightType"));
                // A weightType outside 1 to 3 is replaced by 1. For example, 0 or 4 becomes 1,
                // while 2 stays 2.
                if (as_weightType < 1 || as_weightType > 3) as_weightType = 1;
                as_roundWeight = Int32.Parse(ReadINI(iniOptionsPath, "Options", "roundWeight"));
                // Double.Parse and Int32.Parse follow the current culture, so a decimal separator
                // that differs from the system setting can make the parse throw or read a
                // different number.
                as_weldPercent = Double.Parse(ReadINI(iniOptionsPath, "Options", "weldPercent"));
                as_roundFinalWeight = Int32.Parse(ReadINI(iniOptionsPath, "Options", "roundFinalWeight"));
                // weightTSM is read as an integer: 0 gives false and any other number gives true.
                if (Int32.Parse(ReadINI(iniOptionsPath, "Options", "weightTSM")) == 0) as_tsmInTonns = false; else as_tsmInTonns = true;
                as_roundPaint = Int32.Parse(ReadINI(iniOptionsPath, "Options", "roundPaint"));
                as_roundFinalPaint = Int32.Parse(ReadINI(iniOptionsPath, "Options", "roundFinalPaint"));
                as_fontName = ReadINI(iniOptionsPath, "Options", "fontName");
                as_fontCompression = Double.Parse(ReadINI(iniOptionsPath, "Options", "fontCompression"));
                as_fontAlignHead = Int32.Parse(ReadINI(iniOptionsPath, "Options", "fontAlignHead"));
                as_fontAlignDet = Int32.Parse(ReadINI(iniOptionsPath, "Options", "fontAlignDet"));
                as_roundLenght = Int32.Parse(ReadINI(iniOptionsPath, "Options", "roundLenght"));
                as_roundThickness = Int32.Parse(ReadINI(iniOptionsPath, "Options", "roundThickness"));
                as_fontHeightHead = Double.Parse(ReadINI(iniOptionsPath, "Options", "fontHeightHead"));
                as_rowHeightHead = Double.Parse(ReadINI(iniOptionsPath, "Options", "rowHeightHead"));
                as_fontHeightDet = Double.Parse(ReadINI(iniOptionsPath, "Options", "fontHeightDet"));
                as_rowHeightDet = Double.Parse(ReadINI(iniOptionsPath, "Options", "rowHeightDet"));
                as_textMargin = Double.Parse(ReadINI(iniOptionsPath, "Options", "textMargin"));
                // Boolean.Parse accepts only "true" or "false" in any letter case, surrounded by
                // optional spaces. A value such as 1 throws and ends the loading here.
                as_unitePlateFlatFold = Boolean.Parse(ReadINI(iniOptionsPath, "Options", "flatAsPlate"));
                as_noteeskd = Boolean.Parse(ReadINI(iniOptionsPath, "Options", "noteESKD"));
                // The translation and names INI files are taken from the loaded assembly's folder
                // and named by the language and titanNames options plus ".ini". For example,
                // language en gives en.ini in that folder.
                iniTransPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ReadINI(iniOptionsPath, "Options", "language") + ".ini";
                iniNamesPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ReadINI(iniOptionsPath, "Options", "titanNames") + ".ini";
                sketchPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ReadINI(iniOptionsPath, "Options", "sketchPath");
                as_DBfolder = ReadINI(iniOptionsPath, "AdvancePaths", "as_DBfolder");
            }
            catch
            {
                // This message text comes from iniTransPath. If the failure happened before it is
                // set above, that path still holds its previous value.
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Options file is damaged or doesn’t exist! Default values will be applied."));
            }
        }

        /// <summary>
        /// Writes every joint in the model to the editor, each as its rule type run name followed
        /// by the keys of the data its Save() returns.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNREADJOINTS", "TTNREADJOINTS", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void ReadJoints()
        {
            // The document is locked before the transaction starts and unlocked only after the
            // commit.
            DocumentManager.LockCurrentDocument();
            var ts = TransactionManager.StartTransaction();
            ObjectId[] ids;
            ClassTypeFilter Filter = new ClassTypeFilter();
            // Only joints (user auto-construction objects) are collected and reported below.
            Filter.AppendAcceptedClass(FilerObject.eObjectType.kUserAutoConstructionObject);
            DatabaseManager.GetModelObjectIds(out ids, Filter);
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            foreach (ObjectId id in ids)
            {
                FilerObject obj = DatabaseManager.Open(id);
                // The filter already limits ids to this class, so the null check only guards the
                // cast.
                UserAutoConstructionObject userConstructionObject = obj as UserAutoConstructionObject;
                if (userConstructionObject != null)
                {
                    ed.WriteMessage("Joint type: " + userConstructionObject.NewRuleTypeRunName + "\n");
                    // Save() gives a filer whose item dictionary holds the joint's stored values,
                    // but only the keys are printed.
                    IFiler userFiler = userConstructionObject.Save();
                    Dictionary<string, object> list = userFiler.GetItems();
                    foreach (string key in list.Keys)
                    {
                        ed.WriteMessage(key + "\n");
                    }
                }
            }
            ts.Commit();
            DocumentManager.UnlockCurrentDocument();
        }

        /// <summary>
        /// Reads the boundary representation of one selected beam. Selection happens before the
        /// lock and transaction, and a selection that is not a beam just commits an empty
        /// transaction.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNGE", "TTNGE", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void GetEdges()
        {
            ObjectId id = UserInteraction.SelectObject();
            DocumentManager.LockCurrentDocument();
            var ts = TransactionManager.StartTransaction();
            Beam beam = DatabaseManager.Open(id) as Beam;
            if (beam != null)
            {
                // The body is taken in the kGeometry context, and getBrepInfo fills the vertex
                // points and the per-face information from it.
                ModelerBody body = beam.GetModeler(BodyContext.eBodyContext.kGeometry);
                Point3d[] points;
                ModelerBody.FaceInfo[] info;
                body.getBrepInfo(out points, out info);
            }
            ts.Commit();
            DocumentManager.UnlockCurrentDocument();
        }
    }
}
