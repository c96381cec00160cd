/*
 * Implements several Advance Steel commands that work on the current selection inside a locked
 * document and an open transaction. They cover a hole summary per single part, a bolt role,
 * writing group names into user attribute 9, camera numbering, and moving parts onto layers named
 * after their position or material. Commands read the shared SelectedObjectsASID collection after
 * GetObjectiveElementsID or GetConnectionElementsID is called, and commit and unlock before
 * returning, also on their early exits. GetHolesInfo, TitanCamNum, PosByLayers and MatByLayers
 * only show a message when CheckLicense fails. CheckVersionPaths seeds the options INI on first
 * use from the registry and the database folders, and BoltsModelRole and TitanCamNum call it
 * before doing their work.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AdvanceSteel.Runtime;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.BaseTypes;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.BuildingStructure;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Connection;



namespace Allano
{
	public partial class Titan
	{
		// ======================================================== Подсчет количества одинаковых отверстий ========================================================

		[CommandMethod("TEST_GROUP", "TTNGETHOLES", "TTNGETHOLES", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
		public void GetHolesInfo()
		{
			// When CheckLicense fails the command only shows a message: Russian text for Lang_RU
			// and Lang_UA, English otherwise. No document lock is taken on this path.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_RU" || ttn_Language == "Lang_UA")
				{
					System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.", "Titan");
				}
				else
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited.Full functionality is available in licensed version of TitanPro. License wasn't found.", "Titan");
			}
			else
			{
				// The lock and transaction opened here are released on each branch below,
				// including the cancel path after the unnumbered warning.
				DocumentManager.LockCurrentDocument();
				Transaction tr = TransactionManager.StartTransaction();

				// Заполнить коллекцию выбранных элементов
				if (GetObjectiveElementsID())
				{
					// Завершает транзакцию
					tr.Commit();
					// Release management of the current drawing and makes it editable.
					DocumentManager.UnlockCurrentDocument();
				}
				else
				{

					// Reached only when GetObjectiveElementsID returned false; a true result
					// commits and unlocks above with no listing. fullList ends with one row per
					// part number, hole diameter and hole type text.
					List<SinglePartHolesInfo> fullList = new List<SinglePartHolesInfo>(); fullList.Clear();

					// Set when any selected atomic element carries the literal that marks an
					// unnumbered part, so the user can cancel before the list is built.
					bool attentionUnnumbered = false;

					// Цикл по выбранным элементам
					foreach (ObjectId objID in SelectedObjectsASID)
					{
						// The cast gives null for objects that are not AtomicElement, and those
						// are skipped.
						AtomicElement atomicE = DatabaseManager.Open(objID) as AtomicElement;

						// Обрабатываются только атомарные элементы
						if (null != atomicE)
						{
							if (atomicE.SinglePartNumber == "Не определено") attentionUnnumbered = true;


							// Per-element accumulator: this element's holes are merged by diameter
							// and type text, so it contributes at most one row per diameter and
							// type pair.
							List<SinglePartHolesInfo> listPerSinglePart = new List<SinglePartHolesInfo>();

							// Цикл по отверстиям
							foreach (ObjectId singleHoleID in atomicE.GetFeatures(true))
							{
								// Set when the current feature was merged into an existing row of
								// listPerSinglePart instead of being added as a new row.
								bool repeatFlag = false;

								// ПЛАСТИНЯ
								ConnectionHolePlate cnncplat = DatabaseManager.Open(singleHoleID) as ConnectionHolePlate;
								// Plate holes and beam holes are handled the same way. A feature
								// that matches neither cast adds nothing.
								if (null != cnncplat)
								{
									SinglePartHolesInfo sphi = new SinglePartHolesInfo();
									Point3d[] pnts;
									cnncplat.GetElementOrigins(out pnts);

									// ttnSPnum joins prefix and number; ttnSPnumSort is the same
									// joined text passed through AddZero.
									sphi.ttnSPnum = atomicE.SinglePartPrefix + atomicE.SinglePartNumber;
									sphi.ttnSPnumSort = AddZero(atomicE.SinglePartPrefix + atomicE.SinglePartNumber);
									// Only this one element's ExplicitQuantity. Further elements
									// with the same number add theirs during the merge into
									// fullList.
									sphi.ttnSPqty = atomicE.ExplicitQuantity;
									sphi.ttnHoleDiameter = cnncplat.Hole.Diameter;
									// The hole count is the number of origins GetElementOrigins
									// returns for this hole feature.
									sphi.ttnHoleQty = pnts.Count();
									// The hole type's ToString text is part of the match key, so
									// equal diameters of different types stay separate rows.
									sphi.ttnNote = cnncplat.Hole.Type.ToString();
									

									foreach (SinglePartHolesInfo item in listPerSinglePart)
									{
										// Example: two features of diameter 18 with the same type,
										// having 4 and 6 origins, become one row with ttnHoleQty
										// 10.
										if (sphi.ttnHoleDiameter == item.ttnHoleDiameter && sphi.ttnNote == item.ttnNote)
										{
											item.ttnHoleQty += sphi.ttnHoleQty;
											repeatFlag = true;
										}
									}
									if (!repeatFlag) listPerSinglePart.Add(sphi);
								}

								// ПРОФИЛЬ
								ConnectionHoleBeam cnhbeam = DatabaseManager.Open(singleHoleID) as ConnectionHoleBeam;
								// Same steps as the plate branch, with the beam hole's diameter,
								// type and origins.
								if (null != cnhbeam)
								{
									SinglePartHolesInfo sphb = new SinglePartHolesInfo();
									Point3d[] pnts;
									cnhbeam.GetElementOrigins(out pnts);

									sphb.ttnSPnum = atomicE.SinglePartPrefix + atomicE.SinglePartNumber;
									sphb.ttnSPnumSort = AddZero(atomicE.SinglePartPrefix + atomicE.SinglePartNumber);
									sphb.ttnSPqty = atomicE.ExplicitQuantity;
									sphb.ttnHoleDiameter = cnhbeam.Hole.Diameter;
									sphb.ttnHoleQty = pnts.Count();
									sphb.ttnNote = cnhbeam.Hole.Type.ToString();

									foreach (SinglePartHolesInfo item in listPerSinglePart)
									{
										if (sphb.ttnHoleDiameter == item.ttnHoleDiameter && sphb.ttnNote == item.ttnNote)
										{
											item.ttnHoleQty += sphb.ttnHoleQty;
											repeatFlag = true;
										}
									}
									if (!repeatFlag) listPerSinglePart.Add(sphb);
								}
							}

							// Merge into fullList keyed on part number, diameter and type. A match
							// adds the part quantity, not the hole count, so the hole count stays
							// that of one part. Example: three elements numbered P1, each with
							// quantity 1 and 8 holes of diameter 22, end as one row with ttnSPqty
							// 3 and ttnHoleQty 8.
							if (listPerSinglePart.Count() != 0)
							{
								foreach (SinglePartHolesInfo itemListPSP in listPerSinglePart)
								{
									bool repeatFlag = false;
									foreach (SinglePartHolesInfo itemFL in fullList)
									{
										if (itemListPSP.ttnSPnum == itemFL.ttnSPnum && itemListPSP.ttnHoleDiameter == itemFL.ttnHoleDiameter && itemListPSP.ttnNote == itemFL.ttnNote)
										{
											itemFL.ttnSPqty += itemListPSP.ttnSPqty;
											repeatFlag = true;
										}
									}
									if (!repeatFlag) fullList.Add(itemListPSP);
								}
							}
						}
					}

					// Warning texts come from the translation INI. Choosing Cancel commits and
					// unlocks before returning, so the document is not left locked.
					if (attentionUnnumbered)
					{
						if (System.Windows.Forms.MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Unnumbered single parts or assemblies were found.") + " " + ReadINI(iniTransPath, "Dialogs", "Correct calculation of some lists requires full numbering. Continue?"), ReadINI(iniTransPath, "Dialogs", "Warning!"), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
						{
							tr.Commit();
							DocumentManager.UnlockCurrentDocument();
							return;
						}
					}

					// Завершает транзакцию
					tr.Commit();
					
					// Release management of the current drawing and makes it editable.
					DocumentManager.UnlockCurrentDocument();


					// The form gets fullList only after the commit and unlock, and is shown
					// modeless, so the command returns while the list stays open.
					techForm form = new techForm(fullList);
					
					// Modeless
					Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(form);
				}
			}
		}


		//======================================== Установить Модельную роль для объектов =========================================

		// Для болтов поставить Модельную роль "Bolt_Web"
		[CommandMethod("TEST_GROUP", "TTNBLTMDLRL", "TTNBLTMDLRL", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
		public void BoltsModelRole()
		{
			// No license check here. The lock and transaction cover option loading and the role
			// updates, and are released at the end.
			DocumentManager.LockCurrentDocument();
			Transaction tr = TransactionManager.StartTransaction();

			CheckVersionPaths(); // Должен быть всегда в коде - проверяет текущую версию АС и при необходимости перезаписывает пути.
			ReadOptions(); // Читает настройки из TTN_Options.INI и записывает все переменные

			// The loop below reads SelectedObjectsASID after this call.
			GetConnectionElementsID();

			foreach (ObjectId objID in SelectedObjectsASID)
			{
				// Only ScrewBoltPattern objects get the role; other selected objects are left
				// unchanged.
				ScrewBoltPattern atomicE = DatabaseManager.Open(objID) as ScrewBoltPattern;
				if (atomicE != null)
				{
					atomicE.Role = "Bolt_Web";
				}
			}
			tr.Commit();
			DocumentManager.UnlockCurrentDocument();
		}


		// ======================================================== Запись имени группы в пользовательский атрибут 9  ========================================================

		// Не делает запись если группа начинается с нижнего подчерка.
		// Если находит элемент сразу в нескольких группах, то в атрибут записывает "Несколько групп".

		[CommandMethod("TEST_GROUP", "TTNGRPTOATTR9", "TTNGRPTOATTR9", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
		public void GroupToAttribute()
		{
			DocumentManager.LockCurrentDocument();
			Transaction tr = TransactionManager.StartTransaction();

			// The manager gives access to the groups tree of the current building structure
			// object.
			BuildingStructureManager bsManager = BuildingStructureManager.getBuildingStructureManager();

			// elementInGroupWithoutSkeetch records elements already given a group name, and the
			// same ID can be added more than once. The other two lists hold the IDs that are
			// reported and passed to MarkIt at the end.
			List<ObjectId> elementInGroupWithoutSkeetch = new List<ObjectId>();
			List<ObjectId> elementInTwoGroups = new List<ObjectId>();
			List<ObjectId> elementWithoutGroups = new List<ObjectId>();

			elementInGroupWithoutSkeetch.Clear();
			elementInTwoGroups.Clear();
			elementWithoutGroups.Clear();

			

			// Отбор элементов
			GetObjectiveElementsID();

			// Without a manager the group pass is skipped, and every selected ID then falls into
			// the without-group pass below.
			if (null != bsManager)
			{
				foreach (BuildingStructureItem bsItem in bsManager.CurrentBSO.GroupsTreeObject.StructureItems)
				{
					ObjectsGroup subGroup = bsItem as ObjectsGroup;

					if (null != subGroup)
					{
						List<ObjectId> elemInSubGroup = subGroup.getObjectsIDs();
						string currentGroupName = bsManager.CurrentBSO.GroupsTreeObject.GetStructureItemName(subGroup);
						// Groups whose name starts with an underscore are skipped, so their
						// members count as ungrouped unless another group holds them.
						if (currentGroupName.Substring(0, 1) != "_")
						{
							foreach (ObjectId objID in elemInSubGroup)
							{
								// Only group members that are also in the current selection get
								// the attribute.
								if (SelectedObjectsASID.Contains(objID))
								{

									AtomicElement atomicE = DatabaseManager.Open(objID) as AtomicElement;

									if (atomicE != null)
									{
										// A second non-underscore group overwrites the group name
										// with the "Multiple groups" text. The element is counted
										// in elementInTwoGroups once, however many groups hold it.
										if (elementInGroupWithoutSkeetch.Contains(objID))
										{
											if (!elementInTwoGroups.Contains(objID)) elementInTwoGroups.Add(objID);
											atomicE.SetUserAttribute(9, ReadINI(iniTransPath, "ACADtables", "Multiple groups"));
										}
										else
										{
											atomicE.SetUserAttribute(9, currentGroupName);
										}
										// Recorded after writing, so the next qualifying group
										// holding this element takes the multiple-groups branch.
										elementInGroupWithoutSkeetch.Add(objID);
									}
								}
							}
						}
					}
				}
			}

			// Second pass: selected IDs that no qualifying group named get the Without group text.
			// Non-atomic IDs get no attribute but are still added to elementWithoutGroups.
			foreach (ObjectId objID in SelectedObjectsASID)
			{
				if (!elementInGroupWithoutSkeetch.Contains(objID))
				{
					AtomicElement atomicE = DatabaseManager.Open(objID) as AtomicElement;
					if (atomicE != null)
					{
						atomicE.SetUserAttribute(9, ReadINI(iniTransPath, "ACADtables", "Without group"));
					}
					elementWithoutGroups.Add(objID);
				}
			}

			// The warning and the marking run only if some element lacks a group or sits in
			// several groups.
			if (elementInTwoGroups.Count() > 0 || elementWithoutGroups.Count() > 0)
			{
				// The counts shown are the sizes of the two lists.
				System.Windows.Forms.MessageBox.Show("Обнаружены элементы без группы: " + elementWithoutGroups.Count().ToString() + " шт.\n" + "Обнаружены элементы, находящиеся в нескольких группах: " + elementInTwoGroups.Count().ToString() + " шт.", "Предупреждение!");


				// Пометить проблемные элементы

				MarkIt(elementWithoutGroups);
				MarkIt(elementInTwoGroups);
			}

			// The commit comes after MarkIt, so the attribute writes and the marking end in the
			// same transaction.
			tr.Commit();
			DocumentManager.UnlockCurrentDocument();


		}


		// ======================================== Проверить пути к различным версиям базы данных AS ========================================

		public static void CheckVersionPaths()
		{
			// Если язык ещё не задан, то есть при первом использовании плагина, то проверить пути.
			if (!ReadINI(iniOptionsPath, "Options", "language").Contains("Lang"))
			{
				// Runs only when the language option lacks Lang. Any exception while probing is
				// shown in a message box, and INI values written before it stay written.
				try
				{
					// определить путь к папке базы данных - ищется папка, имя которой заканчивается на RUS.
					string path = "";

					bool rusFolderFound = false;

					string versionFolder = "";

					// The release and product subkeys are chosen from asVer, e.g. asVer 2022 opens
					// R24.1 then ACAD-5126. For any other asVer no release key is opened, and
					// DataPath is read from the AutoCAD key itself.
					Microsoft.Win32.RegistryKey rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE");
					rootkey = rootkey.OpenSubKey("Autodesk");
					rootkey = rootkey.OpenSubKey("AutoCAD");
					if (asVer == "2020")
					{
						rootkey = rootkey.OpenSubKey("R23.1");
						rootkey = rootkey.OpenSubKey("ACAD-3026");
					}
					if (asVer == "2021")
					{
						rootkey = rootkey.OpenSubKey("R24.0");
						rootkey = rootkey.OpenSubKey("ACAD-4126");
					}
					if (asVer == "2022")
					{
						rootkey = rootkey.OpenSubKey("R24.1");
						rootkey = rootkey.OpenSubKey("ACAD-5126");
					}
					if (asVer == "2023")
					{
						rootkey = rootkey.OpenSubKey("R24.2");
						rootkey = rootkey.OpenSubKey("ACAD-6126");
					}
					if (asVer == "2024")
					{
						rootkey = rootkey.OpenSubKey("R24.3");
						rootkey = rootkey.OpenSubKey("ACAD-7126");
					}

					// DataPath names the folder whose subfolders are the candidate databases.
					string DBPath = rootkey.GetValue("DataPath").ToString();

					String[] directories = Directory.GetDirectories(DBPath);
					var DBs = new System.Collections.Generic.List<string>();
					foreach (var item in directories)
					{
						// Subfolders whose names contain one of the release key names or Work are
						// not candidates; the rest are kept in DBs in enumeration order.
						if (!item.Contains("R23.1") && !item.Contains("R24.0") && !item.Contains("R24.1") && !item.Contains("R24.2") && !item.Contains("R24.3") && !item.Contains("Work"))
						{
							DBs.Add(item);

							// The last three characters of the folder name are taken as the
							// suffix, e.g. a folder ending in RUS gives versionFolder RUS.
							versionFolder = item.Substring(item.Length - 3, 3);

							if (versionFolder == "RUS")
							{
								// The first RUS folder wins: Russian defaults are written and the
								// loop stops at the break below.
								path = item;
								rusFolderFound = true;

								// Русские настройки по умолчанию
								WriteINI(iniOptionsPath, "Options", "language", "Lang_RU");
								WriteINI(iniOptionsPath, "Options", "readFromMDF", "false");

								WriteINI(iniOptionsPath, "Options", "fontName", "Autodesk Symbols I");

								WriteINI(iniOptionsPath, "GridOptions", "letLabels", "А Б В Г Д Е Ж И К Л М Н");
								WriteINI(iniOptionsPath, "Options", "weldPercent", "1");
								WriteINI(iniOptionsPath, "Options", "titanNames", "TTN_Names_RU");
								WriteINI(iniOptionsPath, "Options", "sketchPath", "sections");

								WriteINI(iniOptionsPath, "CamNumerator", "CamAnchorDescript", "План колонн на отм. %Level");
								WriteINI(iniOptionsPath, "CamNumerator", "CamIntersectionDescript", "Разрез по оси %Grid");
								WriteINI(iniOptionsPath, "CamNumerator", "CamNodeDescript", "%Num");
								WriteINI(iniOptionsPath, "CamNumerator", "CamOverviewDescript", "Узел в осях %Grid-%CrossGrid");
								WriteINI(iniOptionsPath, "CamNumerator", "CamRoofDescript", "Конструкции на отм. %Level");
								// as_DBfolder stores the three-character suffix, here RUS.
								WriteINI(iniOptionsPath, "AdvancePaths", "as_DBfolder", versionFolder);

								break;

							}
						}
					}
					// Without a RUS folder the first candidate is used and English defaults are
					// written. When no candidate exists, path and versionFolder stay empty but the
					// defaults are still written.
					if (!rusFolderFound)
					{
						if (DBs.Count > 0)
						{
							path = DBs[0];
							versionFolder = DBs[0].Substring(DBs[0].Length - 3, 3);
						}
						else
							System.Windows.Forms.MessageBox.Show("Can't find Advance Steel database paths!", "Warning!");

						// With more than one candidate the user is told which folder was taken.
						if (DBs.Count > 1) System.Windows.Forms.MessageBox.Show("Several database directories found. " + DBs[0] + " directory selected. You can change it in TTN_Options.ini", "Warning!");
						// Иначе - английские настройки по умолчанию
						WriteINI(iniOptionsPath, "Options", "language", "Lang_EN");
						WriteINI(iniOptionsPath, "Options", "readFromMDF", "true");
						WriteINI(iniOptionsPath, "Options", "fontName", "ISOCPEUR");
						WriteINI(iniOptionsPath, "GridOptions", "letLabels", "A B C D E F G H I J K L");
						WriteINI(iniOptionsPath, "Options", "weldPercent", "0");
						WriteINI(iniOptionsPath, "Options", "titanNames", "TTN_Names_EN");
						WriteINI(iniOptionsPath, "Options", "sketchPath", "sections_INT");
						WriteINI(iniOptionsPath, "CamNumerator", "CamAnchorDescript", "Anchor plan %Level");
						WriteINI(iniOptionsPath, "CamNumerator", "CamIntersectionDescript", "Elevation axis %Grid");
						WriteINI(iniOptionsPath, "CamNumerator", "CamNodeDescript", "%Num");
						WriteINI(iniOptionsPath, "CamNumerator", "CamOverviewDescript", "Overview in axes %Grid-%CrossGrid");
						WriteINI(iniOptionsPath, "CamNumerator", "CamRoofDescript", "Floor plan %Level");


						WriteINI(iniOptionsPath, "AdvancePaths", "as_DBfolder", versionFolder);
					}


					// The five database file paths are built only when a folder was found, e.g. a
					// chosen folder F gives F\Steel\Data\AstorBase.mdf, and each is saved under
					// AdvancePaths.
					if (path != "")
					{
						as_UserBasePath = path + @"\User2\Data\AstorAddIn.mdf";
						as_AstorMainBasePath = path + @"\Steel\Data\AstorBase.mdf";
						as_AstorSettingsBasePath = path + @"\Steel\Data\AstorSettings.mdf";
						as_AstorProfilesBasePath = path + @"\Steel\Data\AstorProfiles.mdf";
						as_AstorGratingsBasePath = path + @"\Steel\Data\AstorGratings.mdf";
						WriteINI(iniOptionsPath, "AdvancePaths", "as_UserBasePath", as_UserBasePath);
						WriteINI(iniOptionsPath, "AdvancePaths", "as_AstorMainBasePath", as_AstorMainBasePath);
						WriteINI(iniOptionsPath, "AdvancePaths", "as_AstorSettingsBasePath", as_AstorSettingsBasePath);
						WriteINI(iniOptionsPath, "AdvancePaths", "as_AstorProfilesBasePath", as_AstorProfilesBasePath);
						WriteINI(iniOptionsPath, "AdvancePaths", "as_AstorGratingsBasePath", as_AstorGratingsBasePath);
					}

					// ReadOptions reloads the options, so the values written above take effect at
					// once.
					ReadOptions();
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(ex.ToString());
				}
			}
		}


		// ======================================================== Camera numbering и ReportForm ========================================================
		[CommandMethod("TEST_GROUP", "TTNCAMNUM", "TTNCAMNUM", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
		public void TitanCamNum()
		{
			// Here any language other than Lang_EN gets the Russian message.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_EN")
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited.Full functionality is available in licensed version of TitanPro. License wasn't found.", "Titan");
				else
					System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.", "Titan");
			}
			else
			{
				// Должен быть всегда в коде - проверяет текущую версию АС и при необходимости перезаписывает пути.
				CheckVersionPaths(); 
				
				// The dialog title comes from the translation INI.
				CamNum camnum = new CamNum();
				camnum.Text = ReadINI(iniTransPath, "Dialogs", "Camera Numbering");

				// The report opens only when the modal dialog returns OK. It is modeless, so the
				// command ends while the report stays open.
				DialogResult camnumResult = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(camnum);
				if (camnumResult == DialogResult.OK)
				{
					CamNumReport reportForm = new CamNumReport();
					reportForm.Text = ReadINI(iniTransPath, "Dialogs", "Camera Numbering Report");

					// Немодальное окно отчета
					Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(reportForm);
				}
			}
		}


		/// <summary>
		/// Registered under a Latin global name and a Cyrillic local name.
		/// </summary>
		[CommandMethod("TEST_GROUP", "TTNPBYLAY", "ТТНПОЗМПОСЛ", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
		public void PosByLayers()
		{
			// Same license gate as the other commands.
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_EN")
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited.Full functionality is available in licensed version of TitanPro. License wasn't found.", "Titan");
				else
					System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.", "Titan");
			}
			else
			{
				// Создать резервную копию слоёв в коллекции только если не была создана ранее
				if (originalLayers.Count() == 0) SaveOriginalLayers();

				// The originalLayers snapshot above is taken only while the collection is empty,
				// so repeated runs of this command or MatByLayers keep the first snapshot.
				DocumentManager.LockCurrentDocument();
				Transaction tr = TransactionManager.StartTransaction();

				if (GetObjectiveElementsID())
				{
					// Завершает транзакцию
					tr.Commit();
					// Release management of the current drawing and makes it editable.
					DocumentManager.UnlockCurrentDocument();
				}
				else
				{

					// One PosClass per distinct GetSinglePartPositionNumber value, each holding
					// the IDs of selected atomic elements that share it.
					List<PosClass> posLayer_list = new List<PosClass>();
					foreach (ObjectId id in SelectedObjectsASID)
					{
						AtomicElement atomEl = DatabaseManager.Open(id) as AtomicElement;
						if (atomEl != null)
						{
							bool inCollection = false;
							foreach (PosClass singleLayer in posLayer_list)
							{
								if (singleLayer.spName == atomEl.GetSinglePartPositionNumber())
								{
									inCollection = true;
									singleLayer.spObjectIDs.Add(id);
								}
							}
							if (!inCollection)
							{
								PosClass newPos = new PosClass();
								newPos.spName = atomEl.GetSinglePartPositionNumber();
								newPos.spObjectIDs.Add(id);
								posLayer_list.Add(newPos);
							}
						}
					}

					int layerIndex = 0;
					// Layers are created in string.Compare order of the position names, so the
					// indices follow that order.
					posLayer_list.Sort((x, y) => string.Compare(x.spName, y.spName));
					foreach (PosClass layer in posLayer_list)
					{
						// The index is raised before the wrap test, giving 1 to 33 and then 0.
						// With 35 positions, the 34th layer gets 0 and the 35th gets 1.
						layerIndex += 1;
						if (layerIndex > 33) layerIndex = 0;
						// The position text becomes the layer name, and each element of the group
						// is then moved onto that layer.
						CreateLayer(layer.spName, layerIndex);

						foreach (ObjectId id in layer.spObjectIDs)
						{
							AtomicElement atomEl = DatabaseManager.Open(id) as AtomicElement;
							if (atomEl != null)
							{
								atomEl.SetLayer(layer.spName, true);
							}
						}
					}

					// Завершает транзакцию
					tr.Commit();
					// Release management of the current drawing and makes it editable.
					DocumentManager.UnlockCurrentDocument();
				}
			}
		}

		/// <summary>
		/// Registered under a Latin global name and a Cyrillic local name.
		/// </summary>
		[CommandMethod("TEST_GROUP", "TTNMATBYLAY", "ТТНМАТПОСЛ", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
		public void MatByLayers()
		{
			if (!CheckLicense())
			{
				if (ttn_Language == "Lang_EN")
					System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited.Full functionality is available in licensed version of TitanPro. License wasn't found.", "Titan");
				else
					System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен. Полный функционал доступен в лицензионной версии TitanPro. Лицензия не найдена.", "Titan");
			}
			else
			{
				// Создать резервную копию слоёв в коллекции только если не была создана ранее
				if (originalLayers.Count() == 0) SaveOriginalLayers();
				
				DocumentManager.LockCurrentDocument();
				Transaction tr = TransactionManager.StartTransaction();

				if (GetObjectiveElementsID())
				{
					// Завершает транзакцию
					tr.Commit();
					// Release management of the current drawing and makes it editable.
					DocumentManager.UnlockCurrentDocument();
				}
				else
				{

					// One MaterialClass per distinct MaterialDescription, each holding the IDs of
					// selected atomic elements with that material.
					List<MaterialClass> matLayer_list = new List<MaterialClass>();
					foreach (ObjectId id in SelectedObjectsASID)
					{
						AtomicElement atomEl = DatabaseManager.Open(id) as AtomicElement;
						if (atomEl != null)
						{
							bool inCollection = false;
							foreach (MaterialClass singleLayer in matLayer_list)
							{
								if (singleLayer.materialName == atomEl.MaterialDescription)
								{
									inCollection = true;
									singleLayer.objectIDs.Add(id);
								}
							}
							if (!inCollection)
							{
								MaterialClass newMat = new MaterialClass();
								newMat.materialName = atomEl.MaterialDescription;
								newMat.objectIDs.Add(id);
								matLayer_list.Add(newMat);
							}
						}
					}

					int layerIndex = 0;
					// Layers are created in string.Compare order of the material names.
					matLayer_list.Sort((x, y) => string.Compare(x.materialName, y.materialName));
					foreach (MaterialClass layer in matLayer_list)
					{
						// The index starts at 0 and grows by 2 after each layer, wrapping only at
						// this test: 0, 2 and so on up to 32 for the first 17 materials, then 34
						// wraps to 0 for the 18th.
						if (layerIndex > 33) layerIndex = 0;
						CreateLayer(layer.materialName, layerIndex);

						foreach (ObjectId id in layer.objectIDs)
						{
							AtomicElement atomEl = DatabaseManager.Open(id) as AtomicElement;
							if (atomEl != null)
							{
								atomEl.SetLayer(layer.materialName, true);
							}
						}
						// The step is applied after the layer is used, unlike PosByLayers, which
						// raises its index first.
						layerIndex += 2;
					}

					// Завершает транзакцию
					tr.Commit();
					// Release management of the current drawing and makes it editable.
					DocumentManager.UnlockCurrentDocument();
				}
			}
		}
	}
}
