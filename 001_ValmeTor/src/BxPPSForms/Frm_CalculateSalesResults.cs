/*
 * Shows the results of a sales price calculation in a grid and lets the user write the selected
 * new prices back to the sales document. The constructor passes its arguments to the base form as
 * an object array, which PreInitialize unpacks into fields, and InitializeComponent then builds
 * the grid from those fields. The grid's Calculate runs on a separate thread that uses the
 * caller's UI culture. Pressing the accept button collects the selected rows' prices, saves them
 * through the business module for orders or quotations, and closes the form.
 */
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class Frm_CalculateSalesResults : BxPPSFormDA
	{
		public const string FORM_TYPE_CODE = "BXPPSCSR";
		public const string UID_ButtonAcceptPrices = "BXPBTNAP";
		private BxPPSDataSet.ISales_LinesDataTable mySalesLinesDataTable;
		private int myDocType;
		private int myDocEntry;
        private bool myUseSchemasInRecursiveBoMs;
        private bool myTraceCalculatedValues;
        private bool myOverwriteCalculationBaseQuantityInSubBoMs;
		private Grd_CalculateSalesResults myGrid;


		/// <summary>
		/// The array passed to the base constructor must keep this exact order, because
		/// PreInitialize reads its entries back by index 0 to 5 and casts each one to a fixed type.
		/// </summary>
		public Frm_CalculateSalesResults(ValmeTor app, BxPPSDataSet.ISales_LinesDataTable sldt, int docType,
            int docEntry, bool useSchemasInRecursiveBoMs, bool traceCalculatedValues, bool overwriteCalculationBaseQuantityInSubBoMs) :
			base(app, BxFormBorderStyle.Sizable, FORM_TYPE_CODE, 
			BxPPSLocalization.L.SalesCalculationResults, 800, 400, 1, null, new object[] { sldt, 
            docType, docEntry, useSchemasInRecursiveBoMs, traceCalculatedValues, overwriteCalculationBaseQuantityInSubBoMs })
		{
			((SAPbouiCOM.IItem)FindItem("BXPCSGRD")).AffectsFormMode = false;
			((SAPbouiCOM.IItem)FindItem(UID_ButtonAcceptPrices)).AffectsFormMode = false;
			// The new thread copies the current UI culture, so text that Calculate localizes
			// matches the user's language.
			System.Threading.Thread t = new System.Threading.Thread(myGrid.Calculate);
			t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			t.Start();
		}

		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize (instanceParam);
            object[] pars = (object[])instanceParam;
			mySalesLinesDataTable = (BxPPSDataSet.ISales_LinesDataTable)pars[0];
			myDocType = (int)pars[1];
			myDocEntry = (int)pars[2];
            myUseSchemasInRecursiveBoMs = (bool)pars[3];
            myTraceCalculatedValues = (bool)pars[4];
            myOverwriteCalculationBaseQuantityInSubBoMs = (bool)pars[5];
		}

		public override void InitializeComponent()
		{
			// Base item box
			BxItemBox baseItemBox = new BxItemBox(App, this, false, false, 0.6,
                new BxLayoutConditions(BxItemVerticalStyle.Fill, true, 5, false));
			myGrid = new Grd_CalculateSalesResults(App, this, 
                new BxLayoutConditions(BxItemVerticalStyle.Fill, true, 5, false),
                "BXPCSGRD", 20, mySalesLinesDataTable, myDocType, myDocEntry, myUseSchemasInRecursiveBoMs, myTraceCalculatedValues, myOverwriteCalculationBaseQuantityInSubBoMs);
			// Abrir botones
			AddButton(BxPPSLocalization.L.AcceptPrices, UID_ButtonAcceptPrices);
			AddCancelButton();
			base.InitializeComponent();
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();
		}

		/// <summary>
		/// The accept button is handled only in the before-action phase. For order or quotation
		/// lines it saves, closes and returns without calling the base handler. Any other table
		/// type, and every other button, falls through to the base.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_ButtonAcceptPrices)
				{
					if (mySalesLinesDataTable is BxPPSDataSet.SalesOrders_LinesDataTable)
					{
						UpdatePrices(SAPbobsCOM.BoObjectTypes.oOrders);
						this.Close();
						return ;
					}
					if (mySalesLinesDataTable is BxPPSDataSet.SalesQuotations_LinesDataTable)
					{
						UpdatePrices(SAPbobsCOM.BoObjectTypes.oQuotations);
						this.Close();
						return ;
					}
				}
			}
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		private void UpdatePrices(SAPbobsCOM.BoObjectTypes boType)
		{
			BxDictionary<int, decimal> prices = new BxDictionary<int, decimal>();
			int rowCount = myGrid.RowCount;
			for (int i = 0; i < rowCount; i++)
			{
				int lineNum = myGrid.GetValueInt(BxPPSDataSet.Me.SalesOrders_Lines.LineNumSBOColumn, i);
				bool selected = myGrid.GetValueBool(BxPPSDataSet.Me.TopOrdersLinesForPicker.SelectedTransColumn, i);
				if (selected)
				{
					decimal price = myGrid.GetValueDecimal(BxPPSDataSet.Me.CalcResLines.NewPriceColumn, i);
					prices.Add(lineNum, price);
				}
			}
			App.BLLModulesManager.GetBLLModule().UpdateSalesPrices(App.DBConnectionParams, boType,
				mySalesLinesDataTable, prices);
			App.ShowGreenText(L.SelectedPricesSuccessfullySaved);
		}
	}
}
