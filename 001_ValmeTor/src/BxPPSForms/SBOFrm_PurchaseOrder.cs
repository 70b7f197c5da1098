/*
 * Extends the purchase order form with outsourcing features: a button placed beside item "2",
 * three right-click menu entries, a job requirements report and a delivery note reprint. Most
 * actions read the order's DocEntry from the form's data source and then load the linked purchase
 * order line extension row. If there is no such row, the menu entries are not added, the button
 * shows a message and the inventory menu throws. After a successful add, an extension is created
 * for the new order. Before an add, the BxID user field is filled from a sequence.
 */
using System;

using BxLib.Constants;
using BxLib.DataAccess;
using BxLib.DataAccess.Managers;
using BxLib.Globalization;
using BxLib.Messages;

using BxLib;

using BxLibCore;
using BxLibCore.Constants;

using BxDALforSBODIAPI;

using BxPPSDataSets;
using BxPPSBLLModules;
using BxPPSDALModules;

using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	using DbParam = System.Data.IDbDataParameter;

	using Rpts = BxPPSReports;
	using DSRow = BxPPSDataSets.BxPPSDataSet.PurchaseOrderLineExtensionRow;

	public class SBOFrm_PurchaseOrder :
		SBOFrm_PurchaseBase
	{
		/// <summary>
		/// Declared with new, so code that reads FORM_TYPE_CODE through SBOFrm_PurchaseBase still
		/// gets the base value.
		/// </summary>
		public new const string FORM_TYPE_CODE = "142";

		/// <summary>
		/// These menu UIDs are registered in ExtendFormRightClickMenu and matched in
		/// MenuEventHandler, so both places must use the same values.
		/// </summary>
		protected const string MNU_InventoryManagementForOutsourcing = "BXPPSInvMgmt";
		protected const string MNU_Print = "BXPPSPrint";
		protected const string MNU_ReprintDeliveryNote = "BXPPSRePrn";
		protected const string UID_OutsourcingDetailsButton = "OutsDetBtn";

		public SBOFrm_PurchaseOrder(BxApplication app, SAPbouiCOM.Form form, int docNum)
			: base(app, form, docNum) { }

		/// <summary>
		/// The form stays frozen while the button is added, and UnFreeze runs even on failure. On
		/// failure the progress bar is stopped and the error is rethrown with its message, so
		/// base.InitializeComponent is skipped.
		/// </summary>
		public override void InitializeComponent()
		{
			try
			{
				App.StartProgressBar(L.ConstructingExtendedPurchaseOrderForm, 10);
				Freeze();
				InitializeComponentExtended();
			}
			catch (Exception ex)
			{
				App.StopProgressBar();
				throw new Exception(ex.Message, ex);
			}
			finally
			{
				UnFreeze();
			}

			base.InitializeComponent();
		}

		#region Event Handlers

		#region GUI Events

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// The outsourcing button reacts after the press. Item "2" is checked before the press
			// so that setting bubbleEvent to false can still stop its default action.
			if (!eventData.BeforeAction && eventData.ItemUID == UID_OutsourcingDetailsButton)
				OnOutsourcingDetailsButtonPressed();
			else if (eventData.BeforeAction && eventData.ItemUID == "2")
			{
				string testDataSource = GetTestDataSourceValueAndClear();
				// A non-empty value consumes the press, and return skips the base handler. Values
				// other than "Print" and "RPDELN" swallow the press without doing anything.
				if (!IsEmpty(testDataSource))
				{
					bubbleEvent.Value = false;
					if (testDataSource == "Print")
						CreateReport("RightClickMenu Print with TestDataSource");
					if (testDataSource == "RPDELN")
						ReprintDeliveryNote();
					return;
				}
			}
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Expects a saved order. An empty or non-numeric DocEntry makes int.Parse throw before any
		/// lookup.
		/// </summary>
		protected void OnOutsourcingDetailsButtonPressed()
		{
			string purchaseOrderDocEntry = GetDBDSValue(
				 BxCoreUtility.TableName(BxPPSDataSet.Me.PurchaseOrders),
				 BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn));

			DSRow dsRow = App.BLLModulesManager.GetProdOrderBLLModule().
				PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(App.DBConnectionParams, int.Parse(purchaseOrderDocEntry));

			if (dsRow != null)
			{
				App.ServiceManager.UIFactory.
					NewFrm_PurchaseOrderForOutsourcedManufacturingDetails(dsRow);
			}
			else
				App.ShowBlueText(L.NoOutsourcingDetailsAvailableForPurchaseOrder);
		}

		/// <summary>
		/// Unlike the details button, a missing extension row is reported by throwing an exception
		/// that carries the DocEntry text.
		/// </summary>
		protected virtual void OnInventoryManagementForOutsourcingMenu()
		{
			string purchaseOrderDocEntry = GetDBDSValue(
				 BxCoreUtility.TableName(BxPPSDataSet.Me.PurchaseOrders),
				 BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn));

			DSRow dsRow = App.BLLModulesManager.GetProdOrderBLLModule().
				 PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(App.DBConnectionParams, int.Parse(purchaseOrderDocEntry));

			if (dsRow == null)
				throw new Exception(L.NoPurchaseOrderLineExtensionFoundForCodeFormat(purchaseOrderDocEntry));

			App.ServiceManager.UIFactory.
				 NewFrm_InventoryManagementForOutsourcing(dsRow.Supplier, dsRow.PurchaseOrderDocEntry);
		}


		/// <summary>
		/// The base handler runs first. Custom menus act only after the action, and only while the
		/// base has left bubbleEvent true.
		/// </summary>
		public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEventHandler(eventData, bubbleEvent);

			if (bubbleEvent.Value)
			{
				if (!eventData.BeforeAction)
				{
					// These four system menu UIDs fall into an empty branch, so they never reach
					// the custom checks below.
					if (eventData.MenuUID == "1288" ||
						 eventData.MenuUID == "1289" ||
						 eventData.MenuUID == "1290" ||
						 eventData.MenuUID == "1291")
					{
					}
					else if (eventData.MenuUID == MNU_InventoryManagementForOutsourcing)
						OnInventoryManagementForOutsourcingMenu();
					else if (eventData.MenuUID == MNU_Print)
						CreateReport("Report Created from Right Click Menu");
					else if (eventData.MenuUID == MNU_ReprintDeliveryNote)
						ReprintDeliveryNote();
				}
			}
		}

		#endregion

		#region Business Transaction Events

		/// <summary>
		/// After a successful update, the order line whose item code equals the extension's
		/// OperationCode is compared with the extension. For example, QuantitySBO 10 against
		/// QuantityOnOrder 12 shows the message. The update itself is not undone.
		/// </summary>
		public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnUpdateButtonPressed(eventData, bubbleEvent);

			if (!eventData.BeforeAction && eventData.ActionSuccess)
			{
				string docEntry = GetDBDSValue(
					BxCoreUtility.DBTableName(BxPPSDataSet.Me.PurchaseOrders),
					BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn));

				if (!BxCoreUtility.IsEmpty(docEntry))
				{
					DSRow ds = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(
						App.DBConnectionParams, int.Parse(docEntry));

					if (ds != null)
					{
						int docEntryInt = int.Parse(docEntry);
						var purchaseOrderLinesRow = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineGetByDocEntryAndItemCode(
							App.DBConnectionParams,
							docEntryInt,
							ds.OperationCode);

						if (purchaseOrderLinesRow != null)
						{
							if (purchaseOrderLinesRow.QuantitySBO != ds.QuantityOnOrder)
								App.MessageBox(L.PurchaseOrderLineQuantityIsDifferentFromThe);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs before the add, and only when BxID already holds a value. The UDF form is opened
		/// for all categories. If the field is editable, its value is replaced with the next
		/// sequence. If not, an error is shown and the add is cancelled. Both branches restore the
		/// UDF form state afterwards.
		/// </summary>
		public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnAddButtonPressed(eventData, bubbleEvent);

			if (eventData.BeforeAction)
			{
				string bxId = GetDBDSValue(
					BxCoreUtility.DBTableName(BxPPSDataSet.Me.PurchaseOrders),
					BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.BxIDColumn));

				if (!BxCoreUtility.IsEmpty(bxId))
				{
					bool udfVisibleState = false;
					string udfMode = null;

					OpenUDFFormAllCategories(out udfVisibleState, out udfMode);

					bool isEditable = CheckFieldStateInUDFForm(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.BxIDColumn), true, true);

					if (isEditable)
					{
						SetFieldValueInUDFForm(
							BxCoreUtility.DBTableName(BxPPSDataSet.Me.PurchaseOrders),
							BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.BxIDColumn),
							App.ServiceManager.GetNextSequence());
					}
					else
					{
						App.ShowErrorText(L.TheFieldIsHiddenOrDisabledFormat(BxPPSDataSet.Me.PurchaseOrders.BxIDColumn.Caption));
						bubbleEvent.Value = false;
					}

					RestoreUDFFormState(udfVisibleState, udfMode);
				}
			}
		}


		/// <summary>
		/// After a successful add, the new DocEntry is taken from the "DocEntry" tag of the object
		/// key, and an extension is created for that order.
		/// </summary>
		public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
		{
			base.FormDataEvent_Add(eventData, bubbleEvent);

			if (bubbleEvent.Value)
			{
				if (!eventData.BeforeAction)
				{
					if (eventData.ActionSuccess)
					{
						int docEntry = int.Parse(BxUtility.GetBusinessObjectKeyTagValue(eventData.ObjectKey, "DocEntry"));
						App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionCreateForPO(
							App.DBConnectionParams, docEntry);
					}
				}
			}
		}

		#endregion

		#region Others Events

		/// <summary>
		/// Adds the entries only for a saved order that has an extension row, so an order without a
		/// DocEntry gets none. Only the inventory entry gets an icon.
		/// </summary>
		protected override void ExtendFormRightClickMenu()
		{
			base.ExtendFormRightClickMenu();


			bool createMenu = false;
			string poDocEntry = GetDBDSValue(BxCoreUtility.TableName(BxPPSDataSet.Me.PurchaseOrders), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn));

			if (!BxCoreUtility.IsEmpty(poDocEntry))
			{
				DSRow dsRow = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(
					App.DBConnectionParams,
					int.Parse(poDocEntry));

				if (dsRow != null)
					createMenu = true;
			}

			if (createMenu)
			{
				string itemVisualIconPicturePath = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany,
					App.BLLModulesManager.GetBLLModule().PICPATH_MRP);

				AppendGoToRightClickMenu(MNU_InventoryManagementForOutsourcing,
					L.InventoryManagementForOutsourcing, itemVisualIconPicturePath);
				AppendGoToRightClickMenu(MNU_Print, L.PrintJobRequirements, null);
				AppendGoToRightClickMenu(MNU_ReprintDeliveryNote, L.ReprintDeliveryNote, null);
			}
		}

		#endregion

		#endregion

		#region Form Initializers

		/// <summary>
		/// The new button sits 5 pixels to the right of item "2", with the same top and height and
		/// twice its width. For example, Left 80 and Width 65 give Left 150 and Width 130.
		/// </summary>
		private void InitializeComponentExtended()
		{
			SAPbouiCOM.Item cancel = SBOFormItems.Item("2");
			SAPbouiCOM.Item details = SBOFormItems.Add(UID_OutsourcingDetailsButton, SAPbouiCOM.BoFormItemTypes.it_BUTTON);
			details.Left = cancel.Left + cancel.Width + 5;
			details.Top = cancel.Top;
			details.Width = cancel.Width * 2;
			details.Height = cancel.Height;
			((SAPbouiCOM.Button)details.Specific).Caption = L.Outsourcing;
		}
		#endregion

		#region Printing, Report Creators And Other Workflow Implementation Stuff

		/// <summary>
		/// The report is created after the print action, before the base print handling runs.
		/// </summary>
		public override void PrintEventHandler(BxPrintEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (!eventData.BeforeAction)
			{
				CreateReport(eventData.ToString());
			}

			base.PrintEventHandler(eventData, bubbleEvent);
		}

		/// <summary>
		/// The DocEntry is trimmed before the empty check, so a blank value does nothing and shows
		/// no message. The report is built from the extension's ProductionOrderOperationLineID.
		/// </summary>
		private void CreateReport(string text)
		{
			string poDocEntry = GetDBDSValue(
				BxCoreUtility.TableName(BxPPSDataSet.Me.PurchaseOrders),
				BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn)).Trim();

			if (!IsEmpty(poDocEntry))
			{
				App.DebugWriteLine("Print Event: DocEntry=" + poDocEntry + ", " + text);

				DSRow dsRow = App.BLLModulesManager.GetProdOrderBLLModule().
					PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(App.DBConnectionParams, int.Parse(poDocEntry));

				if (dsRow == null)
					App.ShowBlueText(L.CannotLoadPUOLineExtensionForDocEntryFormat(poDocEntry));
				else
				{
					string operationId = dsRow.ProductionOrderOperationLineID;
					Rpts.Rpt_JobRequirements report = App.ServiceManager.ReportFactory.NewRpt_JobRequirements(operationId);
					report.ShowDialogAndPrint(this);
				}
			}
		}

		/// <summary>
		/// Passes the DocNum value, parsed with BxCoreUtility.IntParse, and the card code to the
		/// reprint parameters form.
		/// </summary>
		protected virtual void ReprintDeliveryNote()
		{
			var poSeries = BxCoreUtility.IntParse(GetDBDSValue(
				BxCoreUtility.TableName(BxPPSDataSet.Me.PurchaseOrders),
				BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocNumSBOColumn)));

			string cardCode = GetDBDSValue(
				BxCoreUtility.TableName(BxPPSDataSet.Me.PurchaseOrders),
				BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.CardCodeSBOColumn));

			App.ServiceManager.UIFactory.NewFrm_OutsourcingDeliveryNoteReprintParameters(poSeries, cardCode);
		}

		#endregion

		#region Properties

		/// <summary>
		/// These overrides bind the base class to the PurchaseOrders table, its key columns and the
		/// OPUR order type.
		/// </summary>
		protected override System.Data.DataTable DataTable
		{
			get { return BxPPSDataSet.Me.PurchaseOrders; }
		}
		protected override System.Data.DataColumn DocEntrySBOColumn
		{
			get { return BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn; }
		}
		protected override System.Data.DataColumn DocNumSBOColumn
		{
			get { return BxPPSDataSet.Me.PurchaseOrders.DocNumSBOColumn; }
		}

		protected override BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum OrderType
		{
			get
			{
				return BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.OPUR;
			}
		}
		#endregion

		#region Other Misc

		/// <summary>
		/// Maps a visual grid row to a document line number by delegating to the business
		/// transactions for purchase order lines.
		/// </summary>
		protected override int GetLineNumberFromGridRowNumber(int docEntry, int docLineVisual)
		{
			return App.BusinessTransactions.PurchaseOrderLines_GetLineNumberFromGridRowNumber(
				App.DBConnectionParams, docEntry, docLineVisual);
		}
		#endregion
	}
}
