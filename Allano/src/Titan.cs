/*
 * Registers four Advance Steel commands on the Titan class. Three of them collect model elements
 * into grouped bill-of-material lists and open a modeless form; the fourth opens the options
 * dialog. Each command locks the current document and starts a transaction, and each return after
 * that point commits and unlocks first. The collecting commands clear shared list fields and fill
 * them by merging elements with equal keys. They then sort the lists by keys built with AddZero,
 * so that digit runs compare by numeric value.
 */
namespace Allano
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.Linq;

	using AD = Autodesk.AdvanceSteel.Modelling;
	using AC = Autodesk.AdvanceSteel.ConstructionTypes;
	using ADC = Autodesk.AdvanceSteel.CADAccess;
	using AA = Autodesk.AutoCAD.ApplicationServices;
	using AR = Autodesk.AdvanceSteel.Runtime;


	public partial class Titan
	{
		/// <summary>
		/// Builds the whole-model lists: assemblies, typed assemblies, profiles merged by section
		/// and material, and single parts grouped by number. It then opens CombineInfoForm in mode
		/// 1.
		/// </summary>
		[AR.CommandMethodAttribute("TEST_GROUP", "TTNBOM", "ТТНВЕД", AR.CommandFlags.Modal | AR.CommandFlags.UsePickSet | AR.CommandFlags.Redraw)]
		public void GetModelInfo()
		{
			// The document stays locked until the matching unlock.
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.LockCurrentDocument();
			// A missing license here only shows a notice and the command still runs; the form
			// title later gets a free-version suffix.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_EN")
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited." +
						"Full functionality is available in licensed version of TitanPro. License wasn't found.",
						"Titan");
				else
					System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. " +
						"Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.",
						"Titan");
			}
			ADC.Transaction acTrans = ADC.TransactionManager.StartTransaction();
			// A true result from GetObjectiveElementsID ends the command here, before any list
			// field is cleared.
			if (GetObjectiveElementsID())
			{ 
				acTrans.Commit();
				Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
				return;
			}
			Autodesk.AutoCAD.EditorInput.Editor ed = AA.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			// Reset before collecting, so that the check after the loop sees only this run's
			// value.
			notFullNumbering = false;
			CheckVersionPaths();
			ReadOptions();
			// These list fields persist between runs, so each run empties them first; otherwise
			// counts and weights would add onto the previous run's totals.
			Assemblylist.Clear();
			UniteVybInfo.Clear();
			TypeAssemblylist.Clear();
			SPgroupedInfo.Clear();
			AD.ProjectData asProjectData = AD.ProjectDataManager.GetProjectData();
			projectNumber = asProjectData.GetData(AD.ProjectData.eID.TID_Number);
			WaitSplashForm splashForm = new WaitSplashForm();
			if (SelectedObjectsASID.Count() > 0)
			{
				splashForm.Show();
			}
			else
			{
				// This return happens after the lock and transaction start, so both are released
				// first.
				MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Model doesn't contains elements!"),
					ReadINI(iniTransPath, "Dialogs", "Warning!"), MessageBoxButtons.OK);
				acTrans.Commit();
				Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
				return;
			}
			GetDocumentsInfo();
			// Main parts whose role description equals one of these strings exactly
			// (case-sensitive List.Contains) are also summed by sub name into TypeAssemblylist.
			List<string> lastAssemblyStrings = new List<string>{"Нижняя планка ограждения площадки",
									"Косоур",
									"Нижняя планка ограждения лестницы",
									"Поручень площадки",
									"Поручень лестницы",
									"Профиль стремянки",
									"Планка стремянки"};

			foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId objId in SelectedObjectsASID)
			{
				// Read for each element; a multi-part assembly whose note equals this placeholder
				// gets an empty note instead.
				string unknownVal = ReadINI(iniTransPath, "SystemValues", "Without detail");
				AC.AtomicElement asElem = ADC.DatabaseManager.Open(objId) as AC.AtomicElement;
				if (asElem != null && asElem.IsMainPart)
				{
					if (lastAssemblyStrings.Contains(asElem.RoleDescription.ToString()))
					{
						MainPartInfo tmpInfo = new MainPartInfo(objId);
						bool NameExists = false;
						// There is no break, so every entry with the same sub name is updated, but
						// only one can exist because a new entry is added only when none matched.
						// Each further match adds 1 to the quantity and adds its own length and
						// weight.
						foreach (MainPartInfo mpi in TypeAssemblylist)
						{
							if (mpi.mpiSubName == tmpInfo.mpiSubName)
							{
								mpi.mpiQty += 1;
								mpi.mpiMPlenght += tmpInfo.mpiMPlenght;
								mpi.mpiWeight += tmpInfo.mpiWeight;
								NameExists = true;
							}
						}
						if (!NameExists)
						{
							TypeAssemblylist.Add(tmpInfo);
						}
					}
					MainPartInfo mpInfo = new MainPartInfo(objId);
					bool MPnameExists = false;
					mpInfo.handleList.Add(objId.Handle);
					// Assemblies merge by main part name, but only the quantity and handle list
					// grow; the weight and other fields stay those of the first element with that
					// name.
					foreach (MainPartInfo mpi in Assemblylist)
					{
						if (mpi.mpiMainPartName == mpInfo.mpiMainPartName)
						{
							mpi.mpiQty += 1;
							MPnameExists = true;
							mpi.handleList.Add(objId.Handle);
						}
					}
					// The weld allowance is added only to a newly built entry with more than one
					// single part.
					if (mpInfo.mpiSPQty > 1) mpInfo.mpiWeight *= (1 + as_weldPercent / 100);
					if (!MPnameExists)
					{
						// The padded sort key lets "A2" sort before "A10" once the lists are
						// sorted after the loop.
						mpInfo.mpiSort = AddZero(mpInfo.mpiMainPartName);
						if ((mpInfo.mpiSPQty > 1) && (mpInfo.mpiNote == unknownVal))
							mpInfo.mpiNote = "";
						Assemblylist.Add(mpInfo);
					}
				}
				// Every opened id feeds the two single-part lists, whether or not it is a main
				// part or an AtomicElement.
				SinglePartInfo singleInfo = new SinglePartInfo(objId);
				bool exNam = false;
				foreach (SinglePartInfo spi in UniteVybInfo)
				{
					// The merge key is standard, nickname and material, and the BOM flag is
					// checked only on the new item; the break stops at the first match. Differing
					// notes clear the kept note, so a merged profile shows a note only if all its
					// parts agree.
					if ((singleInfo.sasSectionStandard == spi.sasSectionStandard) && (singleInfo.sasSectionNickName == spi.sasSectionNickName) &&
						(singleInfo.sasMaterial == spi.sasMaterial) && (singleInfo.sasUsedForBOM))
					{
						spi.sasFWeight += singleInfo.sasFWeight;
						if (singleInfo.sasNote != spi.sasNote) spi.sasNote = "";
						exNam = true;
						break;
					}
				}
				// A new profile entry needs a section nickname and the BOM flag; parts failing
				// either are dropped from this list.
				if ((!exNam) && (singleInfo.sasSectionNickName != null) && (singleInfo.sasUsedForBOM))
				{
					singleInfo.sasSort = AddZero(singleInfo.sasSectionNickName);
					UniteVybInfo.Add(singleInfo);
				}
				bool exSPN = false;
				SinglePartInfo groupSP = new SinglePartInfo(objId);
				// Groups single parts by their number, summing quantities and collecting handles;
				// the break stops at the first group with that number.
				foreach (SinglePartInfo spig in SPgroupedInfo)
				{
					if (groupSP.sasSPnum == spig.sasSPnum)
					{
						spig.sasQty += groupSP.sasQty;
						spig.sasHandleList.Add(groupSP.sasHandle);
						// Assembly numbers are joined with ", " and each one is listed once.
						if (!spig.sasMPnum.Split(new[] { ", " }, StringSplitOptions.None).Contains(groupSP.sasMPnum))
						{
							// For example, assemblies A1, A2, A1 in turn give "A1, A2".
							spig.sasMPnum = spig.sasMPnum + ", " + groupSP.sasMPnum;
						}
						exSPN = true;
						break;
					}
				}
				// Merging above does not look at sasUsedForBOM, but a new group is started only
				// for a part used for the BOM.
				if ((!exSPN) && (groupSP.sasUsedForBOM))
				{
					groupSP.sasSort = AddZero(groupSP.sasSPnum);
					groupSP.sasHandleList.Add(groupSP.sasHandle);
					SPgroupedInfo.Add(groupSP);
				}
			}
			// string.Compare is culture-sensitive and puts a null key first; the zero-padded keys
			// give "B0000002" before "B0000010".
			UniteVybInfo.Sort(delegate (SinglePartInfo x, SinglePartInfo y)
			{
				return string.Compare(x.sasSort, y.sasSort);
			});
			Assemblylist.Sort(delegate (MainPartInfo x, MainPartInfo y)
			{
				return string.Compare(x.mpiSort, y.mpiSort);
			});
			SPgroupedInfo.Sort(delegate (SinglePartInfo x, SinglePartInfo y)
			{
				return string.Compare(x.sasSort, y.sasSort);
			});
			// The document is committed and unlocked before any dialog, so it is released while
			// the user answers, and a Cancel returns with nothing left to release.
			acTrans.Commit();
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
			if (notFullNumbering)
			{
				splashForm.Close();
				if (MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Unnumbered single parts or assemblies were found.") + " " +
							ReadINI(iniTransPath, "Dialogs", "Correct calculation of some lists requires full numbering. Continue?"),
							ReadINI(iniTransPath, "Dialogs", "Warning!"), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
					return;
			}
			// Mode 1 selects the whole-model view of CombineInfoForm; the prelim command uses mode
			// 2.
			combineInfoForm = new CombineInfoForm(1);
			combineInfoForm.Text = ReadINI(iniTransPath, "Dialogs", "Whole model");
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_RU" || ttn_Language == "Lang_UA")
				{
					combineInfoForm.Text += " (бесплатная версия, функционал ограничен)";
				}
				else
					combineInfoForm.Text += " (free version, limited functionality)";
			}
			// Any exception from Close is ignored, so a splash already closed in the
			// numbering-warning branch does not stop the form from opening.
			try
			{
				splashForm.Close();
			}
			catch { }
			// Modeless: the command returns while the form stays open, and the list fields stay
			// filled until the next run clears them.
			AA.Application.ShowModelessDialog(combineInfoForm);
		}

		/// <summary>
		/// Builds a sort key by splitting the text into runs of digits and single non-digit
		/// characters, then left-padding each numeric run to seven characters.
		/// </summary>
		public static string AddZero(string xString)
		{
			List<string> SplittedString = new List<string>();
			bool lastCharIsDigit = false;
			string resultString = "";
			try
			{
				// A null input throws here, and the catch returns it unchanged; the same happens
				// for any other exception.
				foreach (char ch in xString)
				{
					if (char.IsDigit(ch))
					{
						if (lastCharIsDigit)
						{
							SplittedString[SplittedString.Count - 1] += ch;
						}
						else
							SplittedString.Add(ch.ToString());
						lastCharIsDigit = true;
					}
					else
					{
						lastCharIsDigit = false;
						SplittedString.Add(ch.ToString());
					}
				}
				for (int i = 0; i < SplittedString.Count(); i++)
				{
					int val;
					// Runs of seven or more digits, and runs int.TryParse rejects, are copied
					// unchanged.
					if (int.TryParse(SplittedString[i], out val))
					{
						if (SplittedString[i].Length < 7)
						{
							// For example, "12" needs 5 zeros and becomes "0000012", so "KM-12"
							// becomes "KM-0000012".
							int zerosToAdd = 7 - SplittedString[i].Length;
							for (int z = 0; z < zerosToAdd; z++)
							{
								SplittedString[i] = SplittedString[i].Insert(0, "0");
							}
						}
					}
					resultString += SplittedString[i];
				}
				return resultString;
			}
			catch
			{
				return xString;
			}
		}

		/// <summary>
		/// Builds the preliminary-part list from main parts and opens CombineInfoForm in mode 2.
		/// </summary>
		[AR.CommandMethodAttribute("TEST_GROUP", "TTNBOMPRELIM", "ТТНВЕДКМ", AR.CommandFlags.Modal | AR.CommandFlags.UsePickSet | AR.CommandFlags.Redraw)]
		public void GetModelInfoKM()
		{
			// With no license, the English setting shows the notice and ends the command; any
			// other language shows the Russian notice and continues.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_EN")
				{
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited." +
						"Full functionality is available in licensed version of TitanPro. License wasn't found.",
						"Titan");
					return;
				}
				System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. " +
					"Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.",
					"Titan");
			}
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.LockCurrentDocument();
			ADC.Transaction acTrans = ADC.TransactionManager.StartTransaction();
			if (GetObjectiveElementsID())
			{ 
				acTrans.Commit();
				Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
				return;
			}
			notFullNumbering = false;
			CheckVersionPaths();
			ReadOptions();
			listOfKM.Clear();
			WaitSplashForm splashForm = new WaitSplashForm();
			if (SelectedObjectsASID.Count() > 0)
			{
				splashForm.Show();
			}
			else
			{
				MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Model doesn't contains elements!"),
					ReadINI(iniTransPath, "Dialogs", "Warning!"), MessageBoxButtons.OK);
				acTrans.Commit();
				Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
				return;
			}
			foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId objId in SelectedObjectsASID)
			{
				AC.AtomicElement asElem = ADC.DatabaseManager.Open(objId) as AC.AtomicElement;
				if (asElem != null && asElem.IsMainPart)
				{
					PreliminaryPartInfo tmpPPI = new PreliminaryPartInfo(objId);
					bool NameExists = false;
					// Deduplicates by preliminary part name; only the first element with a name is
					// kept.
					foreach (PreliminaryPartInfo prpi in listOfKM)
					{
						if (tmpPPI.ppiPreliminaryPartName == prpi.ppiPreliminaryPartName)
							NameExists = true;
					}
					if (!NameExists)
					{
						tmpPPI.ppiSort = AddZero(tmpPPI.ppiPreliminaryPartName);
						// A first element with an empty ppiName is not added, so a later element
						// with the same preliminary name and a non-empty ppiName can still be
						// added.
						if (tmpPPI.ppiName != "")
							listOfKM.Add(tmpPPI);
					}
				}
			}
			listOfKM.Sort(delegate (PreliminaryPartInfo x, PreliminaryPartInfo y)
			{
				return string.Compare(x.ppiSort, y.ppiSort);
			});
			acTrans.Commit();
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();

			if (notFullNumbering)
			{
				splashForm.Close();
				if (MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Unnumbered single parts or assemblies were found.") + " " +
							ReadINI(iniTransPath, "Dialogs", "Correct calculation of some lists requires full numbering. Continue?"),
							ReadINI(iniTransPath, "Dialogs", "Warning!"), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
					return;
			}
			combineInfoForm2 = new CombineInfoForm(2);
			combineInfoForm2.Text = ReadINI(iniTransPath, "Dialogs", "Whole model");
			// The free-version suffix is added only for Russian and Ukrainian settings.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_RU" || ttn_Language == "Lang_UA")
				{
					combineInfoForm2.Text += " (бесплатная версия, функционал ограничен)";

				}
			}
			// The splash is closed only after the form is shown; an exception from Close is
			// ignored.
			AA.Application.ShowModelessDialog(combineInfoForm2);
			try
			{
				splashForm.Close();
			}
			catch { }
		}

		/// <summary>
		/// Lists bolts and anchors, expands them into their nuts, washers and dowels, looks up
		/// weights, and builds the weld schedule before opening infoConForm.
		/// </summary>
		[AR.CommandMethodAttribute("TEST_GROUP", "TTNBOMBLT", "ТТНВЕДБЛТ", AR.CommandFlags.Modal | AR.CommandFlags.UsePickSet | AR.CommandFlags.Redraw)]
		public void GetConnectionInfo()
		{
			// Unlike the other commands, a missing license ends this one before the document is
			// locked.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_EN")
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited." +
						"Full functionality is available in licensed version of TitanPro. License wasn't found.", "Titan");
				else
					System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. " +
						"Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.", "Titan");
				return;
			}
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.LockCurrentDocument();
			ADC.Transaction acTrans = ADC.TransactionManager.StartTransaction();
			CheckVersionPaths();
			ReadOptions();
			// The loop below walks SelectedObjectsASID after this call; the weld part walks it
			// again after GetObjectiveElementsID.
			GetConnectionElementsID();
			Autodesk.AutoCAD.EditorInput.Editor ed = AA.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			boltsInfo.Clear();
			screwInfo.Clear();
			foreach (var curId in SelectedObjectsASID)
			{
				bool conExists = false;
				AC.AtomicElement element = ADC.DatabaseManager.Open(curId) as AC.AtomicElement;
				if (element != null)
				{
					ConnectionInfo conInfo = new ConnectionInfo(curId);
					// Bolts merge on six fields: standard, material, diameter, length, location
					// and kit. There is no break, but keys are unique because entries are added
					// only when nothing matched.
					foreach (ConnectionInfo conPart in boltsInfo)
					{
						if ((conPart.bltStandard == conInfo.bltStandard) && (conPart.bltMaterial == conInfo.bltMaterial) &&
							(conPart.bltDiameter == conInfo.bltDiameter) && (conPart.bltLength == conInfo.bltLength) &&
							(conPart.bltLocation == conInfo.bltLocation) && (conPart.bltKit == conInfo.bltKit))
						{
							conPart.bltQty += conInfo.bltQty;
							// The merged entry keeps the first non-empty note it meets.
							if ((conInfo.bltNote.Length > 0) && (conPart.bltNote.Length == 0)) conPart.bltNote = conInfo.bltNote;
							conExists = true;
						}
					}
					if (!conExists) boltsInfo.Add(conInfo);
				}
			}

			// Each bolt or anchor group is expanded into the set items read from the database, and
			// each item's quantity is the group's bolt quantity.
			foreach (ConnectionInfo bPart in boltsInfo)
			{
				if (bPart.bltType == ReadINI(iniTransPath, "SystemValues", "Bolt"))
				{
					// Each tuple is used as standard, diameter and material. For example, 10 bolts
					// whose set lists a nut and a washer add 10 to each of two entries. An item
					// listed twice in one set merges into its first copy, which then gets 20.
					List<Tuple<string, double, string>> dwlList = ReadSQLSet(as_AstorMainBasePath, bPart.bltStandard, bPart.bltKit, bPart.bltMaterial, bPart.bltDiameter);
					foreach (Tuple<string, double, string> DWL in dwlList)
					{
						bool conExists = false;
						if (DWL != null)
						{
							foreach (ConnectionInfo sPart in screwInfo)
							{
								if ((DWL.Item1 == sPart.bltStandard) && (DWL.Item2 == sPart.bltDiameter) &&
									(DWL.Item3 == sPart.bltMaterial) && (bPart.bltLocation == sPart.bltLocation))
								{
									sPart.bltQty += bPart.bltQty;
									conExists = true;
								}
							}
						}
						if (!conExists)
						{
							// The sort key comes from the diameter, so 8 becomes "0000008" and
							// sorts before 20 ("0000020").
							screwInfo.Add(new ConnectionInfo
							{
								bltStandard = DWL.Item1,
								bltDiameter = DWL.Item2,
								bltMaterial = DWL.Item3,
								bltSort = AddZero(DWL.Item2.ToString()),
								bltQty = bPart.bltQty,
								bltLocation = bPart.bltLocation,
								bltNote = bPart.bltNote,
							});
						}
					}
				}
				if (bPart.bltType == ReadINI(iniTransPath, "SystemValues", "Anchor"))
				{
					// For anchors, the location is always the INI value for "Anchor", so anchor
					// items merge with each other regardless of the anchor's own location.
					List<Tuple<string, double, string>> dwlList = ReadSQLAnchSet(as_AstorMainBasePath, bPart.bltStandard, bPart.bltKit, bPart.bltMaterial, bPart.bltDiameter);
					foreach (Tuple<string, double, string> DWL in dwlList)
					{
						bool conExists = false;
						if (DWL != null)
						{
							foreach (ConnectionInfo sPart in screwInfo)
							{
								if ((DWL.Item1 == sPart.bltStandard) && (DWL.Item2 == sPart.bltDiameter) &&
										(DWL.Item3 == sPart.bltMaterial) &&
										(ReadINI(iniTransPath, "SystemValues", "Anchor") == sPart.bltLocation))
								{
									sPart.bltQty += bPart.bltQty;
									conExists = true;
								}
							}
						}
						if (!conExists)
						{
							screwInfo.Add(new ConnectionInfo
							{
								bltStandard = DWL.Item1,
								bltDiameter = DWL.Item2,
								bltMaterial = DWL.Item3,
								bltSort = AddZero(DWL.Item2.ToString()),
								bltQty = bPart.bltQty,
								bltLocation = ReadINI(iniTransPath, "SystemValues", "Anchor"),
								bltNote = bPart.bltNote,
							});
						}
					}
				}
			}

			// Anchors are weighed by part name; everything else is weighed by standard, material,
			// diameter and length.
			foreach (ConnectionInfo bPart in boltsInfo)
			{
				if (bPart.bltType == ReadINI(iniTransPath, "SystemValues", "Anchor"))
					bPart.bltWeight = ReadSQLAnchorWeight(as_AstorMainBasePath, bPart.bltPartName);
				else
					bPart.bltWeight = ReadSQLBoltWeight(as_AstorMainBasePath,
					bPart.bltStandard, bPart.bltMaterial, bPart.bltDiameter, bPart.bltLength);
			}
			foreach (ConnectionInfo bPart in screwInfo)
			{
				// The first tuple item is a type code: "1", "2" and "3" map to the INI labels for
				// nut, washer and dowel, and any other value maps to the "Unknown" label.
				string elT = ReadSQLScrewWeight(as_AstorMainBasePath, bPart.bltStandard, bPart.bltMaterial, bPart.bltDiameter).Item1;
				switch (elT)
				{
					case "1":
						bPart.bltType = ReadINI(iniTransPath, "SystemValues", "Nut");
						break;
					case "2":
						bPart.bltType = ReadINI(iniTransPath, "SystemValues", "Washer");
						break;
					case "3":
						bPart.bltType = ReadINI(iniTransPath, "SystemValues", "Dowel");
						break;
					default:
						bPart.bltType = ReadINI(iniTransPath, "SystemValues", "Unknown");
						break;
				}
				// Called a second time for the weight, with the same arguments as the type lookup.
				bPart.bltWeight = ReadSQLScrewWeight(as_AstorMainBasePath,
					bPart.bltStandard, bPart.bltMaterial, bPart.bltDiameter).Item2;
			}
			// OrderBy is stable, so the last OrderBy is the primary key. The effective order is
			// type, then sort key, standard, material and length.
			boltsInfo = boltsInfo.OrderBy(x => x.bltLength).OrderBy(x => x.bltMaterial).OrderBy(x => x.bltStandard).OrderBy(x => x.bltSort).OrderBy(x => x.bltType).ToList();
			screwInfo = screwInfo.OrderBy(x => x.bltMaterial).OrderBy(x => x.bltStandard).OrderBy(x => x.bltSort).OrderBy(x => x.bltType).ToList();

			WeldSchedule.Clear();
			// A true result still commits and unlocks, and ends without the form, although the
			// bolt lists are already built.
			if (GetObjectiveElementsID())
			{ 
				acTrans.Commit();
				Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
				return;
			}
			foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId objId in SelectedObjectsASID)
			{
				AC.AtomicElement asElem = ADC.DatabaseManager.Open(objId) as AC.AtomicElement;
				if (asElem != null && asElem.IsMainPart)
				{
					WeldMPinfo mpInfo = new WeldMPinfo(objId);
					bool MPnameExists = false;
					foreach (WeldMPinfo mpi in WeldSchedule)
					{
						if (mpi.wldMainPartName == mpInfo.wldMainPartName)
						{
							mpi.wldMPQty++;
							MPnameExists = true;
							// Of all parts with one main part name, the entry keeps the weld
							// string with the larger Count() and its matching reduced length.
							if (mpInfo.wldMPstring.Count() > mpi.wldMPstring.Count())
							{
								mpi.wldMPstring = mpInfo.wldMPstring;
								mpi.wldReduceLenght = mpInfo.wldReduceLenght;
							}
							break;
						}
					}
					if (!MPnameExists)
					{
						WeldSchedule.Add(mpInfo);
					}
				}
			}
			// This return commits and unlocks as the end of the method does.
			if (boltsInfo.Count() == 0 && WeldSchedule.Count() == 0)
			{
				MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Model doesn't contains connection elements!"),
					ReadINI(iniTransPath, "Dialogs", "Warning!"), MessageBoxButtons.OK);
				acTrans.Commit();
				Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
				return;
			}
			// Welds sort by wldSort only; entries with equal keys keep the order in which they
			// were found.
			WeldSchedule = WeldSchedule.OrderBy(x => x.wldSort).ToList();
			infoConForm conForm = new infoConForm();
			// The form is modeless, so the commit and unlock run right after it opens.
			AA.Application.ShowModelessDialog(conForm);
			acTrans.Commit();
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
		}

		// Options
		[AR.CommandMethodAttribute("TEST_GROUP", "TTNOPTIONS", "ТТНАСТР", AR.CommandFlags.Modal | AR.CommandFlags.UsePickSet | AR.CommandFlags.Redraw)]
		public void TitanOptions()
		{
			// The options dialog is modal, so the commit and unlock run only after the user closes
			// it.
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.LockCurrentDocument();
			ADC.Transaction acTrans = ADC.TransactionManager.StartTransaction();
			Autodesk.AutoCAD.EditorInput.Editor ed = AA.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			CheckVersionPaths();
			titanOptions optionsForm = new titanOptions();
			AA.Application.ShowModalDialog(optionsForm);
			acTrans.Commit();
			Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
		}
	}
}
