/*
 * Opens a form with a read-only list of the serial/batch and bin-location bookings of one PDC
 * booking code. The constructor passes the booking code, the material flag and the line ID to
 * PreInitialize in an object array. After loading, the form queries the serial/batch rows, then
 * the bin-location rows with the same filters, turning each bin-location row into a serial/batch
 * row appended to the same table. The merged table fills the grid, after which the grid hides the
 * rejected column for materials and locks its UDF columns.
 */
using BxLib;
using BxLib.UI;
using SAPbouiCOM;
using ValmeTor.UISupport;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using SAPbobsCOM;
using PDCSerialBatchDataTable = BxPPSDataSets.BxPPSDataSet.PDCSerialBatchDataTable;
using PDCSerialBatchRow = BxPPSDataSets.BxPPSDataSet.PDCSerialBatchRow;
using PDCBinLocationDataTable = BxPPSDataSets.BxPPSDataSet.PDCBinLocationDataTable;
using PDCBinLocationRow = BxPPSDataSets.BxPPSDataSet.PDCBinLocationRow;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Form Administration DataEntry PDC Bookings serial batch.
	/// </summary> 
	public class Frm_PDCAdministrationSerialBatch : BxPPSFormDA
	{
		public new const string FORM_TYPE_CODE = "BXPPSPDCA2";

		#region Data

		protected string myPDCBookingCode;
		protected bool myIsForMaterials;
		protected string myLineID;

		#endregion

		#region Utility

		protected new ValmeTor App
		{
			get { return (ValmeTor)base.App; }
		}

		#endregion

		#region PreInit

		/// <summary>
		/// Array order (booking code, material flag, line ID) must match the indices PreInitialize
		/// reads.
		/// </summary>
		public Frm_PDCAdministrationSerialBatch(BxApplication app, string pdcBookingCode, bool isForMaterials, string lineID)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.PDCBookingsAdministration, 800, 300, 2, null, new object[] { pdcBookingCode, isForMaterials, lineID })
		{ }

		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);

			object[] instanceParamArray = (object[])instanceParam;
			myPDCBookingCode = (string)instanceParamArray[0];
			myIsForMaterials = (bool)instanceParamArray[1];
			myLineID = (string)instanceParamArray[2];
		}

		#endregion

		#region InitializeComponent

		protected Grd_PDCSerialbatch myGrid;

		public override void InitializeComponent()
		{
			this.SBOForm.AutoManaged = false;
			base.SupportedModes = (int)BoAutoFormMode.afm_Ok;

			//Grid
			myGrid = new Grd_PDCSerialbatch(App, this, new BxLayoutConditions(2, true, 5, false), 15);

			//Buttons
			AddOKButton();

			base.InitializeComponent();
		}

		#endregion

		#region EventHandlers

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			FormMode = BxFormMode.fm_UPDATE_MODE;

			//Get data
			PDCSerialBatchDataTable data = App.BLLModulesManager.GetPDCBLLModule().PDCSerialBatchQueryForPDCBookingCode(
				App.DBConnectionParams,
				myPDCBookingCode,
				myIsForMaterials,
				!myIsForMaterials,
				myLineID
			);

			// The flag and its negation are passed as the two filters, so exactly one of them is
			// true on each call.
			PDCBinLocationDataTable pdcTable = App.BLLModulesManager.GetPDCBLLModule().PDCBinLocationQueryForPDCBookingCode(
				App.DBConnectionParams,
				myPDCBookingCode,
				myIsForMaterials,
				!myIsForMaterials,
				myLineID
			);

			foreach (PDCBinLocationRow pdcRow in pdcTable)
			{
				// Each bin-location row becomes a serial/batch row, so both kinds show in one
				// grid.
				PDCSerialBatchRow serialsRow = data.NewPDCSerialBatchRow();

				serialsRow.Code = pdcRow.Code;
				serialsRow.Name = pdcRow.Name;

				serialsRow.ItemCode = pdcRow.ItemCode;
				serialsRow.ItemNameTrans = pdcRow.ItemNameTrans;

				// Bin-location rows carry no serial or batch number, so it is left empty and the
				// row is not marked as a serial number.
				serialsRow.SerialBatchNo = string.Empty;

				serialsRow.IsSerialNumber = false;

				serialsRow.Quantity = pdcRow.Quantity;
				serialsRow.UoMTrans = pdcRow.UoMTrans;

				serialsRow.ProductionOrderOperationID = pdcRow.ProductionOrderOperationID;
				serialsRow.WorkCenter = pdcRow.WorkCenter;
				serialsRow.IsForMaterial = pdcRow.IsForMaterial;
				serialsRow.IsRejected = pdcRow.IsRejected;

				serialsRow.BinLocationNameTrans = pdcRow.BinLocationNameTrans;

				serialsRow.ProductionOrderProductMaterialLineID = pdcRow.ProductionOrderProductMaterialLineID;

				data.AddPDCSerialBatchRow(serialsRow);
			}

			// The grid is filled first; the rejected column and UDF columns are adjusted on the
			// filled grid.
			myGrid.FillGrid(data);
			myGrid.SetToForMaterial(myIsForMaterials);
			myGrid.DisableUDFColumns();
		}

		#endregion
	}
}
