/*
 * Extends a receipt-from-production form so that adding a receipt triggers stock compensation for
 * the related production orders. The matrix and three of its columns are looked up on first use
 * and then cached. When a document is added, the before-action pass records (document number,
 * quantity) for matrix rows of type Consumption. The after-action pass maps each document number
 * to a production order entry using the IGN1 data source, then calls compensation once per
 * recorded pair. An undo menu command goes to OnUndoButtonPressed, an empty virtual method here.
 */
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.UISupport;
using ValmeTor.BxPPSFormXML;
using System;
using SAPbouiCOM;
using BxDALforBO;
using BxPPSBOImplementations;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class SBOFrm_ReceiptFromProduction : BxPPSSBOForm
	{
		public new const string FORM_TYPE_CODE = "65214";

		public new const string UID_Matrix = "13";
		public const string COLID_DocumentNumber = "61";
		public const string COLID_Type = "69";
		public const string COLID_Quantity = "9";

		protected Matrix myMatrixCached = null;
		protected Column myDocumentNumberColumnCached = null;
		protected Column myTypeColumnCached = null;
		protected Column myQuantityColumnCached = null;
		protected List<KeyValuePair<int,decimal>> myDocNumsAndQuantities;

		protected override void PreInitialize (object instanceParam)
		{
			// The UID is added before the base PreInitialize so the base class sees it when it
			// sets up the UDF form.
			myUIDsToDisableInUDFForm.Add ("U_BXPUndon");
			base.PreInitialize (instanceParam);
		}

		protected Matrix Matrix
		{
			get {
				if (myMatrixCached == null)
					myMatrixCached = (Matrix)FindItem (UID_Matrix).Specific;
				return myMatrixCached;
			}
		}

		protected Column DocumentNumberColumn
		{
			get {
				if (myDocumentNumberColumnCached == null)
					myDocumentNumberColumnCached = Matrix.Columns.Item (COLID_DocumentNumber);
				return myDocumentNumberColumnCached;
			}
		}

		protected Column TypeColumn
		{
			get {
				if (myTypeColumnCached == null)
					myTypeColumnCached = Matrix.Columns.Item (COLID_Type);
				return myTypeColumnCached;
			}
		}

		protected Column QuantityColumn
		{
			get {
				if (myQuantityColumnCached == null)
					myQuantityColumnCached = Matrix.Columns.Item (COLID_Quantity);
				return myQuantityColumnCached;
			}
		}

		public SBOFrm_ReceiptFromProduction (BxApplication app,Form form) : base(app,form)
		{
		}

		public override void MenuEventHandler (BxMenuEvent eventData,BxBubbleEvent bubbleEvent)
		{
			base.MenuEventHandler (eventData, bubbleEvent);

			if (bubbleEvent.Value) {
				if (!eventData.BeforeAction) {
					// This runs only after the menu action and only while the bubble value is
					// still true.
					if (eventData.MenuUID == "BXPUNDO") {
						OnUndoButtonPressed ();
					}
				}
			}
		}

		protected int GetDocEntry ()
		{
			// int.Parse throws if the DocEntry value is empty or not numeric.
			return int.Parse (GetDBDSValue ("OIGN", "DocEntry"));
		}

		protected virtual void OnUndoButtonPressed ()
		{
		}

		public override void FormDataEvent_Add (BxBusinessObjectInfo eventData,BxBubbleEvent bubbleEvent)
		{
			string s;

			base.FormDataEvent_Add (eventData, bubbleEvent);

			if (bubbleEvent.Value) {
				if (eventData.BeforeAction) {
					// The list is rebuilt on each add. Matrix rows are numbered from 1.
					myDocNumsAndQuantities = new List<KeyValuePair<int, decimal>> ();
					for (int r = 1; r <= Matrix.RowCount; r++) {
						int docNum;
						// Rows are skipped in four cases: an unparsable document number, a number
						// of zero or less, no selected type, or a type other than Consumption.
						try {
							EditText edit = (DocumentNumberColumn.Cells.Item (r).Specific as EditText);
							docNum = BxCoreUtility.IntParse (edit.Value);
						} catch (Exception) {
							continue;
						}
						if (docNum <= 0)
							continue;
						ComboBox combo = (TypeColumn.Cells.Item (r).Specific as ComboBox);
						ValidValue vv = combo.Selected;
						if (vv == null)
							continue;
						string type = vv.Value;
						if (type != EnumValuesProductionDocumentType.Consumption.Value)
							continue;
						decimal qty = BxCoreUtility.DecimalParse ((QuantityColumn.Cells.Item (r).Specific as EditText).Value);
						myDocNumsAndQuantities.Add (new KeyValuePair<int, decimal> (docNum, qty));
					}
				} else { //Not before action
					//BUG FIX ZR000788 no need to trust the position of row in ProductionOrder collection for obtaining BaseEntry
					BxDictionary<int,int> ProductionOrderByBaseRef = new BxDictionary<int, int>();
					// Data source rows are numbered from 0. For a BaseRef seen more than once,
					// only the first BaseEntry is kept.
					int size = base.GetDBDSSize ("IGN1");
					for (int r = 0; r < size; r++) {
						int baseRef = BxCoreUtility.IntParse (GetDBDSValue ("IGN1", "BaseRef", r));
						if (!ProductionOrderByBaseRef.ContainsKey (baseRef))
							ProductionOrderByBaseRef.Add (baseRef, BxCoreUtility.IntParse (GetDBDSValue ("IGN1", "BaseEntry", r)));
					}
					foreach (KeyValuePair<int, decimal> kvp in myDocNumsAndQuantities) {
						int prid = kvp.Key;
						decimal qty = kvp.Value;
						// For example, a recorded document number 120 whose IGN1 row has BaseEntry
						// 57 gives prodOrderId 57, which is passed on with the recorded quantity.
						int prodOrderId = ProductionOrderByBaseRef [prid]; //BUG FIX ZR000788
						App.BLLModulesManager.GetBLLModule ().CompensateStocksForPDCAndOutsourcedLines (App.DBConnectionParams, prodOrderId, qty, out s);
						// A non-empty s reports a failure. The error is shown, and the loop
						// continues with the next pair.
						if (!BxCoreUtility.IsEmpty (s))
							App.ShowErrorText (BxPPSLocalization.L.CouldNotCompensateStocksForPDCOrOutsourcingOperationsFormat (s));
					}
				}
			}
		}
	}
}
