/*
 * Collects a from/to product code range and repairs the bills of materials in it on a background
 * thread. The form runs only in Find mode. Pressing Repair reads both codes on the UI thread and
 * hands them to AutoRepairBoMs as a two-element string array. That method queries the product
 * trees for the range and groups them into batches. It repairs each batch inside a pair of SBO DI
 * and ADO.NET transactions, drives both progress bars, and finally reports how many were repaired.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SAPbouiCOM;

using BxDALInterfaces;
using BxDALforSBODIAPI;
using BxDALforADONET;
using BxLib;
using BxAppInformation;
using BxLibCore;
using BxLocalization;
using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSResources.UIResources;
using BxPPSBLLModules;
using BxPPSBLLModules.BLLModules;
using BxPPSDALModules;
using BxPPSDALModules.DALModules;
using BxExceptions;
using BxExceptions.PPSExceptions;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_BillOfMaterialsRepairParameters : BxPPSFormDA
	{
		#region Constants

		public const string FORM_TYPE_CODE = "BXPPSBOMRP";
		public const string UID_ProductFrom = "BXPPrdFr";
		public const string UID_ProductTo = "BXPPrdTo";
		public const string UID_RepairButton = "BXPButRp";

		#endregion

		#region Declarations

		protected BxLabeledItem myPrefilledCheckBox;

		protected BxPPSItemFKFieldSet myProductFromFKFieldSet;
		protected BxPPSItemFKFieldSet myProductToFKFieldSet;

		#endregion

		#region Application cast helper

		/// <summary>
		/// Narrows App to ValmeTor so the BLL, progress bar and config members can be reached.
		/// </summary>
		protected new ValmeTor App
		{
			get { return (ValmeTor)base.App; }
		}

		#endregion

		#region Constructor

		public Frm_BillOfMaterialsRepairParameters(BxApplication app)
			: base(
				app,
				BxFormBorderStyle.FixedSingle,
				FORM_TYPE_CODE,
				BxPPSLocalization.L.BillOfMaterialsRepairing,
				400,
				200,
				(int)ChildFormPosition.CenterMainForm)
		{ }

		#endregion

		#region Component initializer

		/// <summary>
		/// Builds the two product field sets in their own label-and-edit boxes, then the Repair and
		/// Cancel buttons, and calls base.InitializeComponent last, after every item exists;
		/// AutoManaged is off and Find is the only supported mode.
		/// </summary>
		public override void InitializeComponent()
		{
			((IForm)SBOForm).AutoManaged = false;

			SupportedModes = (int)BxFormMode.Find;
			
			BxItemBox box;

			box = new BxItemBox(App, this, new BxLayoutConditions((int)LayoutColumnsEnum.LABEL_AND_EDIT));
			myProductFromFKFieldSet = AddItemFKFieldSet(box, UID_ProductFrom, BxPPSLocalization.L.ProductFrom, true);

			box = new BxItemBox(App, this, new BxLayoutConditions((int)LayoutColumnsEnum.LABEL_AND_EDIT));
			myProductToFKFieldSet = AddItemFKFieldSet(box, UID_ProductTo, BxPPSLocalization.L.ProductTo, true);

			AddButton(BxPPSLocalization.L.Repair, UID_RepairButton);
			AddCancelButton();

			base.InitializeComponent();
		}

		#endregion

		#region Event handlers

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();
			FormMode = BxFormMode.Find;
		}

		#endregion

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// Only the after-action phase starts a repair, so one click launches one thread; the
			// base handler still runs for every event.
			if (!eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_RepairButton)
				{
					// do repair in another thread

					string fromCode  = myProductFromFKFieldSet.ValueAsString;
					string toCode = myProductToFKFieldSet.ValueAsString;

					System.Threading.Thread refreshPlanThread = new Thread(new ParameterizedThreadStart(AutoRepairBoMs));
					// Copying the UI culture makes the localized progress and result texts built
					// on the worker match the user's language.
					refreshPlanThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
					refreshPlanThread.Start(new string[] { fromCode, toCode });
				}
			}

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		protected virtual void AutoRepairBoMs(object param)
		{
			try
			{
				string[] parameters = (string[])param;
				string fromCode = parameters[0];
				string toCode = parameters[1];

				// boms.Count sizes both progress bars and the step numbering shown for each row.
				ProductTreesObjectList boms = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeQueryByProductCodeFromTo(App.DBConnectionParams, fromCode, toCode);
				App.StartSBOProgressBar(BxPPSLocalization.L.RepairingAllBillsOfMaterials, boms.Count, false);
				App.StartProgressBar(BxPPSLocalization.L.RepairingAllBillsOfMaterials, boms.Count);

				int index = 1;
				int repairCounter = 0;
				bool wasModified = false;
				BxPPSBLLModule bllModule = App.BLLModulesManager.GetBLLModule();

				// repair BoMs in batches of 100
				int groupCounter = 0;
				List<ProductTreesObjectRow> listOfBoms = new List<ProductTreesObjectRow>();
				try
				{
					// Application events stay off for the whole repair and are turned back on in
					// the finally block even when a batch fails.
					App.EnableEvents = false;
					foreach (ProductTreesObjectRow nextBoMRow in boms)
					{
						// Because && binds tighter than ||, a row is collected and skipped via
						// continue when the counter is below 100 and its TreeCodeSBO differs from
						// the list's last row. A single-row list is collected and processed at
						// once. Otherwise the row is added and the batch runs. Example: rows 1 to
						// 100 are collected, and row 101 finds the counter at 100, is added, and
						// closes a batch of 101. A row sharing the last row's code also closes a
						// batch.
						if (boms.Count <= 1 || groupCounter < 100 && ((ProductTreesObjectRow)boms[boms.Count - 1]).TreeCodeSBO != nextBoMRow.TreeCodeSBO)
						{
							// group boms in batches of 100
							listOfBoms.Add(nextBoMRow);
							groupCounter++;
							if (boms.Count > 1) continue;
						}
						else if (groupCounter == 100 || ((ProductTreesObjectRow)boms[boms.Count - 1]).TreeCodeSBO == nextBoMRow.TreeCodeSBO) listOfBoms.Add(nextBoMRow);

						using (BxPPSDALModule pdc = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
						{
							BxIADONETTransaction adonetT = bllModule.StartADONETReadOnlyTransaction(pdc, App.DBConnectionParams);
							adonetT.AuditDisable();
							BxISBODITransaction soditT = bllModule.StartSBODITransaction(pdc, App.DBConnectionParams, false);
							soditT.AuditDisable();

							try
							{
								foreach (ProductTreesObjectRow bomRow in listOfBoms)
								{
									App.ProgressBarSetText(BxPPSLocalization.L.RepairingBillsOfMaterialsStepOfTotalFormat(bomRow.TreeCodeSBO, index, boms.Count));
									try
									{
										// The result comes back through ref wasModified, and any
										// failure is rewrapped with the tree code so the message
										// names the BoM.
										bllModule.ProductTreeRepairIfBrokenInTransaction(bomRow.TreeCodeSBO, "treeviewimg", ref wasModified, pdc, adonetT, soditT, App.DBConnectionParams, App.ServiceManager.ConfigService.BoMRejectedWarehouse);
									}
									catch (Exception exc) { throw new Exception("Problem repairing BOM " + bomRow.TreeCodeSBO + System.Environment.NewLine + exc.ToString()); }

									// On a modification both transactions are committed, disposed
									// and reopened, so that repair is persisted before the next
									// row is handled.
									if (wasModified)
									{
										repairCounter++;
										soditT.Commit(); soditT.Dispose(); // to terminate it
										adonetT.Commit(); adonetT.Dispose(); // to terminate it
										soditT = bllModule.StartSBODITransaction(pdc, App.DBConnectionParams, false);
										soditT.AuditDisable();
										adonetT = bllModule.StartADONETReadOnlyTransaction(pdc, App.DBConnectionParams);
										adonetT.AuditDisable();

									}
									App.IncrementProgressBar();
									index++;
								}

								soditT.Commit(); soditT.Dispose(); // to terminate it
								adonetT.Commit(); adonetT.Dispose(); // to terminate it
							}
							catch (Exception exc)
							{
								// The SBO DI transaction is rolled back only if it is still in a
								// transaction, and both are disposed before the rethrow ends all
								// remaining batches.
								if (soditT.InTransaction) soditT.Rollback();
								adonetT.Rollback();
								soditT.Dispose(); // to terminate it
								adonetT.Dispose(); // to terminate it
								throw new Exception("BoM Repairing", exc);
							}
						}

						listOfBoms = new List<ProductTreesObjectRow>();
						groupCounter = 0;
					}
				}
				finally
				{
					App.EnableEvents = true;
				}

				App.ShowGreenText(BxPPSLocalization.L.BillsOfMaterialsSuccessfullyRepairedFormat(repairCounter, boms.Count));
			}
			catch (Exception exc)
			{
				try
				{
					// A ThreadAbortException is not reported, and an exception thrown by the
					// handler itself is swallowed so nothing escapes the worker thread.
					if (!(exc is ThreadAbortException)) App.HandleException(exc);
				}
				catch (Exception) {  }
			}
			finally
			{
				App.StopProgressBar();
				App.StopSBOProgressBar();
			}
		}
	}
}
