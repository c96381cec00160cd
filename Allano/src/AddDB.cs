/*
 * Runs SQL script files from the oledb folder beside the plug-in assembly against the profiles
 * database attached to LocalDB, then reports the result for each file. Each .qry file is read line
 * by line, and every non-blank line runs as its own command. A failing line doesn't stop the rest:
 * its error is shown at once and also collected for the final summary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Reflection;
using System.Data.SqlClient;

using Microsoft.Win32;
using Autodesk.AdvanceSteel.Runtime;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink;
using Autodesk.AdvanceSteel.ProfileSection;
using Autodesk.AutoCAD.ApplicationServices.Core;


using amt = Autodesk.AutoCAD.Runtime;
using adsd = Autodesk.AutoCAD.DatabaseServices;
using adsm = Autodesk.AutoCAD.Geometry;
using cnt = Autodesk.AutoCAD.Colors;
using asg = Autodesk.AdvanceSteel.Geometry;
using ascm = Autodesk.AutoCAD.Colors.Color;


using msf = System.Windows.Forms;


namespace Allano
{
    class AddDB
    {
        public static void AddDBContent()
        {
            // Attaches the database file at Titan.as_AstorProfilesBasePath to the LocalDB instance
            // Titan.localDBname using Windows authentication.
            string conStr = "Data Source=(LocalDB)\\" + Titan.localDBname + "; AttachDbFilename=" + Titan.as_AstorProfilesBasePath + "; Integrated Security=True";

            List<string> rezult = new List<string>();
            string filesReport = "";
            string errorsReport = "";

            // fpathes keeps its trailing backslash so that it can be cut from full paths in the
            // report.
            string fpathes = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\oledb\\";
            string[] filePaths = Directory.GetFiles(fpathes); // Gets all files from folder

            foreach (string g in filePaths) // Cycle
            {
                // Reset for each file, so the mark in the report reflects only errors from this
                // file's lines.
                bool hasWarnings = false;
                if (g.Contains(".qry")) // Only .qry files processed
                {
                    // Files are read as UTF-16, and each non-blank line is sent as a separate SQL
                    // command; a statement must not span lines.
                    string[] tekst2 = File.ReadAllLines(g, Encoding.Unicode); // Open file

                    foreach (string comandOLEDB2 in tekst2)
                    {
                        if (comandOLEDB2.Trim() == "") continue;
                        try
                        {
                            using (SqlConnection connection = new SqlConnection(conStr))
                            {
                                connection.Open();

                                SqlCommand command = new SqlCommand(comandOLEDB2, connection);
                                // The reader only runs the statement; no rows are read back.
                                SqlDataReader reader = command.ExecuteReader();
                            }
                        }
                        catch (System.Exception excp)
                        {
                            // The error is both shown now and kept for the summary, and the next
                            // line still runs.
                            msf.MessageBox.Show(excp.Message);
                            errorsReport = errorsReport + excp.Message + "\n\n";
                            hasWarnings = true;
                        }
                    }
                }

                // Every file in the folder gets a report line, including files skipped by the .qry
                // test, which get the OK mark. Example: the path C:\Plugin\oledb\steel.qry with
                // that folder prefix is reported as steel.qry.
                filesReport += g.Replace(fpathes, "");
                if (!hasWarnings) filesReport += " - OK\n";
                else filesReport += " - с предупреждениями\n";
            }
            msf.MessageBox.Show(filesReport + "\n\n" + errorsReport, "Результаты записи БД");
            return;
        }
    }
}
