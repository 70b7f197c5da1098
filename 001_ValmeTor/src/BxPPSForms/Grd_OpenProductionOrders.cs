/*
 * Shows production orders in an editable grid and turns the user's per-row edits of status,
 * allocation strategy, start date, due date, due time and priority into a recalculation run.
 * FillGrid fills the rows and records each order's original status and allocation strategy by
 * DocEntry. The combo handlers and the bulk-change method compare edits against these originals
 * and put back values for transitions they refuse. RecalculateAllSelectedProdOrders reads the
 * checked rows, lets the business layer order them and reloads them. It then runs MRP or a cancel
 * or close per new status and writes the recalculated dates back, flagging rows whose dates moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLib;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.UISupport;
using BxPPSDALModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using BxDALInterfaces;
using SAPbouiCOM;

using BxSRFTools;

using ProductionOrdersObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList;
using ProductionOrdersObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow;
using ProductionOrders_LinesObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectList;
using ProductionOrders_LinesObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow;
using ProductionOrderOperationObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectList;
using ProductionOrderOperationObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow;
using MissingCapacityReportObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Grid hosted on a Frm_ProductionOrderAllocationManagement form, as ContainerForm casts. Its
	/// state lives in the grid cells plus three DocEntry-keyed dictionaries; the cells of the
	/// hidden DocEntry column are what tie a row to those dictionaries and to the database.
	/// </summary>
	public class Grd_OpenProductionOrders : BxPPSGridDA
	{
		#region Constants
		/// <summary>
		/// Unique ID handed to the base constructor for this grid.
		/// </summary>
		public const string GRIDUID = "GRDPLAPRO";
		#endregion

		#region Instance variables
		/// <summary>
		/// Checkbox marking rows for recalculation and for bulk parameter changes; clicking its
		/// header toggles all rows in ItemEvent_ItemPressed.
		/// </summary>
		protected BxGridColumn mySelectColumn;
		/// <summary>
		/// Read-only flag set by UpdateFieldsForRecalculatedProdOrder when any of the five
		/// recalculated date-time texts differs from the one shown at load.
		/// </summary>
		protected BxGridColumn myIsChangedColumn; 
		protected BxGridColumn myChangeStatusColumn;
		/// <summary>
		/// Holds an image path from GetProdOrderStatusIconPath; clicking a cell shows that order's
		/// allocation message.
		/// </summary>
		protected BxGridColumn myPictureColumn;
		/// <summary>
		/// Hidden, read-only DocEntry column; every lookup in the dictionaries below and every
		/// database read for a row starts from the value in this column.
		/// </summary>
		protected BxGridColumn myDocEntryColumn;
		protected BxGridColumn myDocNumColumn;
		/// <summary>
		/// Editable combo of order statuses; edits are checked against
		/// myOriginalProductionOrderStatus by ItemEvent_ComboSelect and
		/// ChangeMultipleSelectedItemsParams.
		/// </summary>
		protected BxGridColumn myProdOrderStatusColumn;
		protected BxGridColumn myItemCodeColumn;
		protected BxGridColumn myItemNameColumn;
		protected BxGridColumn myCustomCodeColumn;
		protected BxGridColumn myPlannedQuantityColumn;
		/// <summary>
		/// Editable combo whose cell holds the integer form of the strategy enum, as written by
		/// VVAllocationStrategy.ToInt and read back with VVAllocationStrategy.ToEnum.
		/// </summary>
		protected BxGridColumn myAllocationStategyColumn;
		protected BxGridColumn myLatestBeginDateTimeColumn;
		protected BxGridColumn myDueDateColumn;
		protected BxGridColumn myDueTimeColumn;
		protected BxGridColumn myPreferredBeginDateTimeColumn; 
		protected BxGridColumn myPreferredDueDateTimeColumn;
		protected BxGridColumn myEarliestBeginDateTimeColumn; 
		protected BxGridColumn myEarliestDueDateTimeColumn;

		/// <summary>
		/// The six recalculated columns are filled only by UpdateFieldsForRecalculatedProdOrder
		/// after a recalculation and stay empty until then.
		/// </summary>
		protected BxGridColumn myRecalculatedLatestBeginDateTimeColumn; 
		protected BxGridColumn myRecalculatedDueDateTimeColumn;
		protected BxGridColumn myRecalculatedPreferredBeginDateTimeColumn;
		protected BxGridColumn myRecalculatedPreferredDueDateTimeColumn; 
		protected BxGridColumn myRecalculatedEarliestBeginDateTimeColumn;
		protected BxGridColumn myRecalculatedEarliestDueDateTimeColumn;

		protected BxGridColumn myBeginDateTimeColumn;
		protected BxGridColumn myEndDateTimeColumn;
		protected BxGridColumn myOpenQuantityColumn;
		protected BxGridColumn myCompletedQuantityColumn;
		protected BxGridColumn mySalesOrderNumberColumn;
		/// <summary>
		/// Editable integer read per checked row and handed to the business layer, which decides
		/// the order in which the selected orders are processed.
		/// </summary>
		protected BxGridColumn myPriorityColumn;
		/// <summary>
		/// Read-only link column whose every cell carries the same localized caption; pressing its
		/// link opens the material requirements report.
		/// </summary>
		protected BxGridColumn myMaterialRequiremenetsReportColumn;
		protected BxGridColumn myProjectColumn;
		protected BxGridColumn myOrderDateColumn;
		protected BxGridColumn myMTOScenarioColumn;
		/// <summary>
		/// This and myPmxStatusColumn are created only when the PMX interface is enabled in
		/// configuration; otherwise both stay null.
		/// </summary>
		protected BxGridColumn myProductionLineColumn;
		protected BxGridColumn myPmxStatusColumn;

		/// <summary>
		/// Editable; its value, together with due date and due time, is copied into the order
		/// before MRP runs.
		/// </summary>
		protected BxGridColumn myStartDateColumn;
		#endregion

		#region Constants
		/// <summary>
		/// Column UIDs for grid columns that have no dataset column; columns bound to the dataset
		/// are addressed through their dataset column instead.
		/// </summary>
		public const string UID_SELECT = "COLSEL";
		public const string UID_ISCHANGED = "COLCHG"; 
		public const string UID_PICTURE = "COLPIC";
		public const string UID_LATESTBEGINDATETIME = "COLBEG";
		public const string UID_PREFBEGINDATETIME = "COLPRBEG";
		public const string UID_PREFDUEDATETIME = "COLPRDUE";
		public const string UID_EARLBEGINDATETIME = "COLEABEG";
		public const string UID_EARLDUEDATETIME = "COLEADUE";

		public const string UID_RECALCLATESTBEGINDATETIME = "COLBEGR";
		public const string UID_RECALCPREFBEGINDATETIME = "COLPRBEGR";
		public const string UID_RECALCPREFDUEDATETIME = "COLPRDUER";
		public const string UID_RECALCEARLBEGINDATETIME = "COLEABEGR";
		public const string UID_RECALCEARLDUEDATETIME = "COLEADUER";

		public const string UID_BEGINDATETIME = "COLBEGDT";
		public const string UID_ENDDATETIME = "COLENDDT";
		public const string UID_OPENQUANTITY = "COLOPQ";
		public const string UID_PRIORITY = "COLPRIO";
		public const string UID_MATERIALREQUIREMENTSREPORT = "COLMRR";
		public const string UID_PROJECT = "COLPRJ";
		public const string UID_ORDERDATETIME = "COLORDERDT";
		public const string UID_MTOSCENARIO = "MTOSCENARIO";
		#endregion

		#region Application and parent form access
		/// <summary>
		/// Narrows the base application object to the ValmeTor type so its services can be reached
		/// without casts at each call.
		/// </summary>
		protected new ValmeTor App 
		{ 
			get { return (ValmeTor)base.App; }
		}

		/// <summary>
		/// Cast of the base container form; the cast throws an InvalidCastException if the grid
		/// sits on a form of another type.
		/// </summary>
		public new Frm_ProductionOrderAllocationManagement ContainerForm
		{
			get { return (Frm_ProductionOrderAllocationManagement) base.ContainerForm; }
		}
		#endregion

		#region Calculated properties for DateTimeDataLength
		private const string CDF_MONTHNAMES = "MMMM";
	    /// <summary>
	    /// Width for combined date and time text (the date, a space and the time). With month names in
	    /// the format, the "MMMM" token is swapped for the length of the longest month name in the
	    /// current culture. For example, "dd MMMM yyyy" (12 characters) with a 9-letter longest name
	    /// and an "HH:mm" time format gives 12 - 4 + 9 + 1 + 5 = 23.
	    /// </summary>
	    protected int DateTimeDataLength
		{
			get
			{
                if (App.ServiceManager.OpenBxSBOValueFormater().GetDateFormat().Contains(CDF_MONTHNAMES))
	            {
                    int monthNameLength = System.Globalization.DateTimeFormatInfo.CurrentInfo.MonthNames.OrderByDescending(s => s.Length).First().Length;
                    return App.ServiceManager.OpenBxSBOValueFormater().GetDateFormat().Length - CDF_MONTHNAMES.Length + monthNameLength + 1 + App.ServiceManager.OpenBxSBOValueFormater().GetTimeFormat().Length;
	            }
                else
                    return App.ServiceManager.OpenBxSBOValueFormater().GetDateFormat().Length + 1 + App.ServiceManager.OpenBxSBOValueFormater().GetTimeFormat().Length;
			}
		}
		#endregion

		#region Business methods
		/// <summary>
		/// Status of each order as loaded, keyed by DocEntry. FillGrid replaces it and
		/// UpdateFieldsForRecalculatedProdOrder overwrites an entry after a recalculation. It is
		/// the baseline for allowed status changes and for detecting orders whose status changed in
		/// the database in the meantime.
		/// </summary>
		protected BxDictionary<int, BxPPSDataSet.VVProductionOrderStatusEnum> myOriginalProductionOrderStatus = new BxDictionary<int, BxPPSDataSet.VVProductionOrderStatusEnum>();
		/// <summary>
		/// Allocation strategy of each order as loaded, keyed by DocEntry; used to put back the
		/// strategy combo when a change is refused.
		/// </summary>
		protected BxDictionary<int, BxPPSDataSet.VVAllocationStrategyEnum> myOriginalProductionOrderStrategy = new BxDictionary<int, BxPPSDataSet.VVAllocationStrategyEnum>();
		/// <summary>
		/// DocEntry to row index map. It is rebuilt from the grid's data table inside
		/// RecalculateAllSelectedProdOrders just before rows are updated, and GetIndexOfProdOrder
		/// throws for any DocEntry not in it.
		/// </summary>
		private BxDictionary<int, int> myIndicesCachedByDocEntries = new BxDictionary<int, int>();

		/// <summary>
		/// Resolved image paths, one per icon; null means not yet resolved since the last
		/// ClearIconPaths.
		/// </summary>
		private string myPlannedIconPath;
		private string myReleasedIconPath;
		private string myReleasedErrorIconPath;
		private string myReleasedStartedIconPath;
		private string myReleasedOnHoldIconPath;
		private string myCancelledIconPath;
		private string myClosedIconPath;

		/// <summary>
		/// Forwards the arguments to the base together with GRIDUID and a false flag; the columns
		/// are added later in InitializeComponent.
		/// </summary>
		public Grd_OpenProductionOrders(  
			BxApplication app,
			BxUIComponent parent,
			BxLayoutConditions layoutConditions, 
			int rows
			)	: base(
			app,
			parent,
			layoutConditions,
			GRIDUID,
			rows, 
			false
            )
			{ }

        /// <summary>
        /// Resolves the full image path once through PathGetFullBxImagePath and reuses it until
        /// ClearIconPaths resets the field. The other icon properties below follow the same pattern
        /// with their own image.
        /// </summary>
        protected string PlannedIconPath
        {
            get
            {
                if (myPlannedIconPath == null)
                    myPlannedIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallBlue);
                return myPlannedIconPath;
            }
        }

        protected string ReleasedIconPath
        {
            get 
            { 
                if (myReleasedIconPath == null)
                    myReleasedIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallRed); 
                return myReleasedIconPath; 
            }
        }

        protected string ReleasedErrorIconPath
        {
            get 
            { 
                if (myReleasedErrorIconPath == null)
                    myReleasedErrorIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallRedError); 

                return myReleasedErrorIconPath; 
            }
        }

        protected string ReleasedStartedIconPath
        {
            get
            {
                if (myReleasedStartedIconPath == null)
                    myReleasedStartedIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallRedStarted);

                return myReleasedStartedIconPath;
            }
        }

        protected string ReleasedOnHoldIconPath
        {
            get
            {
                if (myReleasedOnHoldIconPath == null)
                    myReleasedOnHoldIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallRedOnHold);

                return myReleasedOnHoldIconPath;
            }
        }
        protected string CancelledIconPath
        {
            get 
            {
                if (myCancelledIconPath == null)
                    myCancelledIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallBlack);
                return myCancelledIconPath; 
            }
        }

        protected string ClosedIconPath
        {
            get 
            { 
                if (myClosedIconPath == null)
                    myClosedIconPath = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BallGrey); 
                return myClosedIconPath;
            }
        }

        /// <summary>
        /// Forces every icon path to be resolved again on next access; called before FillGrid
        /// writes rows and before the update pass after a recalculation, so each pass resolves
        /// paths afresh.
        /// </summary>
        private void ClearIconPaths()
        {
            myPlannedIconPath = null;
            myReleasedIconPath = null;
            myReleasedErrorIconPath = null;
            myReleasedStartedIconPath = null;
            myReleasedOnHoldIconPath = null;
            myCancelledIconPath = null;
            myClosedIconPath = null;
        }

		/// <summary>
		/// Adds columns in display order and calls the base only after all of them, including one
		/// read-only text column per UDF filter item, whose UID is the item's
		/// DataEntryItemUniqueID, and the two PMX columns when that interface is enabled. Select,
		/// status, priority, allocation strategy, start date, due date and due time are the columns
		/// left without Editable = false. The status combo gets four valid values; each key comes
		/// from VVProductionOrderStatus.ToString and its description is the localized string whose
		/// resource key is the status type name, an underscore and that key. Date-time text columns
		/// are sized by DateTimeDataLength.
		/// </summary>
		public override void InitializeComponent()
		{
            mySelectColumn = AddColumn(BxPPSLocalization.L.Select, UID_SELECT, BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1, BoLinkedObject.lf_None);
            myIsChangedColumn = AddColumn(BxPPSLocalization.L.Changed, UID_ISCHANGED, BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1, BoLinkedObject.lf_None);
            myIsChangedColumn.Editable = false;
            myPictureColumn = AddColumn(
                BxPPSLocalization.L.StatusPictureColumn,
				UID_PICTURE, 
				BoGridColumnType.gct_Picture,
				BoFieldsType.ft_AlphaNumeric,
				100,
				BoLinkedObject.lf_None
				);
			myPictureColumn.Editable = false;

			myDocEntryColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_ProductionOrder
				);
			myDocEntryColumn.Editable = false;
			myDocEntryColumn.Visible = false;

			myDocNumColumn = AddColumnForDataColumnProdOrderDocNum(
				BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn,
                BxPPSProdOrderDocNumFilter.tp_AllOpen
				);
			myDocNumColumn.Editable = false; 

			myProdOrderStatusColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
			myProdOrderStatusColumn.ComboDisplayDescription = true;
			myProdOrderStatusColumn.ComboNoTranslation = true;
            BxLibCore.BxValidValues vv = new BxLibCore.BxValidValues();
			string vvPrefix = BxPPSDataSet.VVProductionOrderStatus.Me.GetType().Name + "_";
			vv.Add(BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released), 
                BxLibCore.BxResourceManagerSet.Me.GetLocalizedString(vvPrefix + BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released)));
			vv.Add(BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Planned), 
                BxLibCore.BxResourceManagerSet.Me.GetLocalizedString(vvPrefix + BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Planned)));
			vv.Add(BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled), 
                BxLibCore.BxResourceManagerSet.Me.GetLocalizedString(vvPrefix + BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled)));
			vv.Add(BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Closed), 
                BxLibCore.BxResourceManagerSet.Me.GetLocalizedString(vvPrefix + BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Closed)));
			myProdOrderStatusColumn.ValidValues = vv; 

			myPriorityColumn = AddColumn(
                BxPPSLocalization.L.Priority,
				UID_PRIORITY,
				SAPbouiCOM.BoGridColumnType.gct_EditText, 
				SAPbouiCOM.BoFieldsType.ft_Integer,
                11
				);

			myItemCodeColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_Items
				);
            myItemCodeColumn.Editable = false;
            
			myItemNameColumn = AddColumnForDataColumn(
                BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn,
				SAPbouiCOM.BoLinkedObject.lf_None
				);
            myItemNameColumn.Editable = false;

			myCustomCodeColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.CustomCodeColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
			myCustomCodeColumn.Editable = false;

			myPlannedQuantityColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.PlannedQuantitySBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
			myPlannedQuantityColumn.Editable = false;
          
			myAllocationStategyColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
            myAllocationStategyColumn.ComboDisplayDescription = true;
			myBeginDateTimeColumn = AddColumn(
                BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.BeginDateColumn, true),                  
				UID_BEGINDATETIME,
				BoGridColumnType.gct_EditText,
				BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myBeginDateTimeColumn.Editable = false; 

			myEndDateTimeColumn = AddColumn(
                BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.EndDateColumn, true),                  
				UID_ENDDATETIME,
				BoGridColumnType.gct_EditText,
				BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myEndDateTimeColumn.Editable = false; 

			myLatestBeginDateTimeColumn = AddColumn(
                BxPPSLocalization.L.LatestBeginDate, 
				UID_LATESTBEGINDATETIME, 
				SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myLatestBeginDateTimeColumn.Editable = false; 

            myStartDateColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.StartDateSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);

			myDueDateColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);

			myDueTimeColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.DueTimeColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);

			myPreferredBeginDateTimeColumn = AddColumn(
                BxPPSLocalization.L.PreferredBeginDate,
				UID_PREFBEGINDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myPreferredBeginDateTimeColumn.Editable = false; 
			myPreferredDueDateTimeColumn = AddColumn(
                BxPPSLocalization.L.PreferredDueDate, 
				UID_PREFDUEDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myPreferredDueDateTimeColumn.Editable = false; 

			myEarliestBeginDateTimeColumn = AddColumn(
                BxPPSLocalization.L.EarliestBeginDate, 
				UID_EARLBEGINDATETIME,
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myEarliestBeginDateTimeColumn.Editable = false; 

			myEarliestDueDateTimeColumn = AddColumn(
                BxPPSLocalization.L.EarliestDueDate,
                UID_EARLDUEDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myEarliestDueDateTimeColumn.Editable = false; 

			myRecalculatedLatestBeginDateTimeColumn = AddColumn(
                BxPPSLocalization.L.RecalcLatestBeginDate, 
				UID_RECALCLATESTBEGINDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myRecalculatedLatestBeginDateTimeColumn.Editable = false; 

			myRecalculatedPreferredBeginDateTimeColumn = AddColumn(
                BxPPSLocalization.L.RecalcPreferredBeginDate,
				UID_RECALCPREFBEGINDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myRecalculatedPreferredBeginDateTimeColumn.Editable = false; 

			myRecalculatedPreferredDueDateTimeColumn = AddColumn(
                BxPPSLocalization.L.RecalcuPreferredDueDate, 
				UID_RECALCPREFDUEDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
            myRecalculatedPreferredDueDateTimeColumn.Editable = false; 

			myRecalculatedEarliestBeginDateTimeColumn = AddColumn(
                BxPPSLocalization.L.RecalcEarliestBeginDate,
				UID_RECALCEARLBEGINDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
			myRecalculatedEarliestBeginDateTimeColumn.Editable = false; 

			myRecalculatedEarliestDueDateTimeColumn = AddColumn(
                BxPPSLocalization.L.RecalcEarliestDueDate, 
				UID_RECALCEARLDUEDATETIME, 
                SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
				DateTimeDataLength
				);
			myRecalculatedEarliestDueDateTimeColumn.Editable = false; 

            myOpenQuantityColumn = AddColumn(
                BxPPSLocalization.L.OpenQuantity, 
				UID_OPENQUANTITY, 
				SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_Float, 
                11
				);
            myOpenQuantityColumn.Editable = false; 

			myCompletedQuantityColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.CompletedQuantitySBOColumn, 
				(SAPbouiCOM.BoLinkedObject)(-1)
				);
            myCompletedQuantityColumn.Editable = false; 

			mySalesOrderNumberColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.OriginNumberSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_Order
				);
            mySalesOrderNumberColumn.Editable = false; 

			myMaterialRequiremenetsReportColumn = AddColumn(
                BxPPSLocalization.L.MaterialRequirementsReport, 
				UID_MATERIALREQUIREMENTSREPORT,
				SAPbouiCOM.BoGridColumnType.gct_EditText,
				SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
                254,
                SAPbouiCOM.BoLinkedObject.lf_Items
				);
            myMaterialRequiremenetsReportColumn.Editable = false; 

			myProjectColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.ProjectCodeSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
            myProjectColumn.Editable = false; 

			myOrderDateColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.OrderDateSBOColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
            myOrderDateColumn.Editable = false; 

			myMTOScenarioColumn = AddColumnForDataColumn(
				BxPPSDataSet.Me.ProductionOrders.MTOScenarioColumn, 
				SAPbouiCOM.BoLinkedObject.lf_None
				);
            myMTOScenarioColumn.Editable = false; 
 
			if (ContainerForm.UDFFilterItems != null)
				foreach (BxLabeledItem udfFilterItem in ContainerForm.UDFFilterItems)
				{
					BxGridColumn gridCol = AddColumn(((SAPbouiCOM.StaticText)udfFilterItem.LabelItem.Specific).Caption, 
						udfFilterItem.DataEntryItemUniqueID, 
						BoGridColumnType.gct_EditText, 
						BoFieldsType.ft_AlphaNumeric, 
                        254
						);
					gridCol.Editable = false; 
				}

			if (BxPPSBOFactoryImpl.Me.BoConfiguration.PMXInterfaceEnabled)
			{
				myProductionLineColumn = AddColumnForDataColumn(
					BxPPSDataSet.Me.ProductionOrders.PmxProductionLineTransColumn, 
					SAPbouiCOM.BoLinkedObject.lf_None
					);
				myProductionLineColumn.Editable = false; 

				myPmxStatusColumn = AddColumnForDataColumn(
					BxPPSDataSet.Me.ProductionOrders.PmxStatusTransColumn, 
					SAPbouiCOM.BoLinkedObject.lf_None
					);                    
				myPmxStatusColumn.Editable = false; 
			}

			base.InitializeComponent();
		}

		/// <summary>
		/// Handles link clicks before the default action: the document number opens the production
		/// order form by DocEntry, the report column shows the material requirements report for
		/// released orders, and, after the base handler has run, the sales order column opens the
		/// sales order through a menu item. Setting bubbleEvent.Value to false stops the default
		/// link behaviour in each case.
		/// </summary>
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (eventData.ColUID == myDocNumColumn.UniqueID)
				{
					// Cancel the default link and open the form by the hidden DocEntry, passed as
					// text.
					bubbleEvent.Value = false;
					int docEntry = GetValueInt(myDocEntryColumn.UniqueID, eventData.Row);
					App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString());
					// Return skips the base handler for this column.
					return;
				}
                else if (eventData.ColUID == myMaterialRequiremenetsReportColumn.UniqueID)
                {
                    // Material requirements report only for released production orders
                    bubbleEvent.Value = false;

                    // Status text is read from the grid cell, so an unsaved combo edit to another
                    // status changes the outcome of this check.
                    string prodOrderStatus = GetValueString(myProdOrderStatusColumn.UniqueID, eventData.Row);
                    if (BxPPSDataSet.VVProductionOrderStatus.ToEnum(prodOrderStatus) == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                    {
                        int docEntry = GetValueInt(myDocEntryColumn.UniqueID, eventData.Row);
                        int docNum = GetValueInt(myDocNumColumn.UniqueID, eventData.Row);
                            
                        // From and To bounds are equal, so the report covers just this order; for
                        // DocNum 1234 and DocEntry 567 the ranges are 1234..1234 and 567..567.
                        var queryParameters = new BxPPSDataSet.QueryParameters()
                        {
                            ProductionOrderDocNumTo = docNum,
                            ProductionOrderDocNumFrom = docNum,
                            ProductionOrderDocEntryTo = docEntry,
                            ProductionOrderDocEntryFrom = docEntry,
                            IsJobRequirements = false   // false = Material Requirements report
                        };
                        App.ServiceManager.ReportFactory.NewRpt_MaterialRequirements(queryParameters).ShowDialogAndPrint(ContainerForm);
                    }
                    else
                    {
                        App.ShowErrorText(BxPPSLocalization.L.MaterialRequirementsReportOnlyWorksInOkModeAndForReleasedProductionOrders);
                    }
                }
			}

			// The base handler still runs for the report column, with bubbleEvent already false.
			base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

			// Sales order handling runs only if neither branch above nor the base handler
			// cancelled the event.
			if (eventData.BeforeAction && bubbleEvent.Value)
			{
				if (mySalesOrderNumberColumn.UniqueID == eventData.ColUID)
				{
					bubbleEvent.Value = false;
					// The sales order document number from the clicked cell is placed in the
					// PostOffice before the menu item opens the sales order form.
					App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
                    App.ActivateMenuItem("2050");
				}
			}
		}

		/// <summary>
		/// Replaces all rows with the given orders. UDF values for every order are fetched in one
		/// query before any row is written. The original status and strategy dictionaries are
		/// recreated here, so edits are judged against this load until a recalculation updates
		/// them. Date-time columns are written as text produced by the value formatter.
		/// </summary>
		public void FillGrid(ProductionOrdersObjectList prodOrders)
		{
            // Distinct DocEntries of the orders, used as the key set of the UDF query.
            List<int> AbsEntryProdOrderList = new List<int>();

            List<string> UDFColNames = new List<string>();

            foreach (ProductionOrdersObjectRow prodOrder in prodOrders)
                if (!AbsEntryProdOrderList.Contains(prodOrder.AbsoluteEntrySBO))
                    AbsEntryProdOrderList.Add(prodOrder.AbsoluteEntrySBO);

            // Distinct UDF column UIDs; they match the UIDs given to the UDF columns in
            // InitializeComponent, so the returned values can be written by column UID.
            foreach (BxLabeledItem udfFilterItem in ContainerForm.UDFFilterItems)
                if (!UDFColNames.Contains(udfFilterItem.DataEntryItemUniqueID))
                    UDFColNames.Add(udfFilterItem.DataEntryItemUniqueID);

            // Result maps DocEntry to a map of UDF column UID to value; orders without an entry
            // get no UDF values written.
            Dictionary<int, Dictionary<string, object>> UDFValues = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetUDFValues(App.DBConnectionParams, AbsEntryProdOrderList, UDFColNames); 

			// Fresh dictionaries, so no entry survives from an earlier load.
			myOriginalProductionOrderStatus = new BxDictionary<int, BxPPSDataSet.VVProductionOrderStatusEnum>();
			myOriginalProductionOrderStrategy = new BxDictionary<int, BxPPSDataSet.VVAllocationStrategyEnum>();

			// Rows are cleared and one row per order is appended up front, so rowIndex runs from 0
			// to Count - 1 alongside the list.
			Empty();
			AppendRows(prodOrders.Count);
			int rowIndex = 0;

            ClearIconPaths();
            foreach (ProductionOrdersObjectRow prodOrder in prodOrders)
			{
				// Recorded per DocEntry as the baseline for later edits and for the status check
				// during recalculation.
				myOriginalProductionOrderStatus.Add(prodOrder.AbsoluteEntrySBO, prodOrder.ProductionOrderStatusSBO);
				myOriginalProductionOrderStrategy.Add(prodOrder.AbsoluteEntrySBO, prodOrder.AllocationStrategy);
				SetValueBool(rowIndex, UID_SELECT, false);
                SetValueBool(rowIndex, UID_ISCHANGED, false);
                SetValueInt(rowIndex, BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, prodOrder.AbsoluteEntrySBO);
				SetValueInt(rowIndex, BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, prodOrder.DocumentNumberSBO);
				SetValueString(rowIndex, BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, BxPPSDataSet.VVProductionOrderStatus.ToString(prodOrder.ProductionOrderStatusSBO));
                // Icon depends on status, allocation state and PMX status; see
                // GetProdOrderStatusIconPath.
                SetValueString(rowIndex, UID_PICTURE, GetProdOrderStatusIconPath(prodOrder.ProductionOrderStatusSBO, prodOrder.AllocationState, BxPPSDataSet.VVProductionOrderPmxStatus.ToEnum(prodOrder.PmxStatusTrans)));
				// Strategy stored as its integer, matching the combo values and the int read back
				// during recalculation.
				SetValueInt(rowIndex, BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn, BxPPSDataSet.VVAllocationStrategy.ToInt(prodOrder.AllocationStrategy));
				SetValueString(rowIndex, BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, prodOrder.ItemNoSBO);
				// This SetValueString overload takes the column first and the row second; both
				// argument orders are used in this class.
				SetValueString(BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn, rowIndex, BxLibCore.BxCoreUtility.IsEmpty(prodOrder.ItemNameTrans) ? "" : prodOrder.ItemNameTrans);
				SetValueString(rowIndex, BxPPSDataSet.Me.ProductionOrders.CustomCodeColumn, prodOrder.CustomCode == null ? "" : prodOrder.CustomCode);
				SetValueDecimal(rowIndex, BxPPSDataSet.Me.ProductionOrders.PlannedQuantitySBOColumn, prodOrder.PlannedQuantitySBO);
				// These texts are later compared as strings with recalculated ones, so both sides
				// have to come from the same formatter and formats.
				SetValueString(rowIndex, UID_BEGINDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.BeginDate, prodOrder.BeginTime));
				SetValueString(rowIndex, UID_ENDDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.EndDate, prodOrder.EndTime));
                SetValueString(rowIndex, UID_LATESTBEGINDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.LatestBeginDate, prodOrder.LatestBeginTime)); 
				SetValueDate(rowIndex, BxPPSDataSet.Me.ProductionOrders.StartDateSBOColumn, prodOrder.StartDateSBO);
				SetValueDate(rowIndex, BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, prodOrder.DueDateSBO);
				SetValueTime(rowIndex, BxPPSDataSet.Me.ProductionOrders.DueTimeColumn, prodOrder.DueTime);
                SetValueString(rowIndex, UID_PREFBEGINDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.PreferredBeginDate, prodOrder.PreferredBeginTime));
                SetValueString(rowIndex, UID_PREFDUEDATETIME,   App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.PreferredEndDate, prodOrder.PreferredEndTime));
                SetValueString(rowIndex, UID_EARLBEGINDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.EarliestBeginDate, prodOrder.EarliestBeginTime));
                SetValueString(rowIndex, UID_EARLDUEDATETIME,   App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.EarliestEndDate, prodOrder.EarliestEndTime));
                SetValueDecimal(rowIndex, BxPPSDataSet.Me.ProductionOrders.CompletedQuantitySBOColumn, prodOrder.CompletedQuantitySBO);
				// Open quantity is planned minus completed, e.g. 100 planned and 40 completed
				// gives 60.
				decimal openquantity = prodOrder.PlannedQuantitySBO - prodOrder.CompletedQuantitySBO;
				SetValueDecimal(rowIndex, UID_OPENQUANTITY, openquantity);
				// A null origin number is replaced by 0 on the row object itself before it is
				// written.
				if (BxLibCore.BxCoreUtility.IsNullInt(prodOrder.OriginNumberSBO))
					prodOrder.OriginNumberSBO = 0;
				SetValueInt(rowIndex, BxPPSDataSet.Me.ProductionOrders.OriginNumberSBOColumn, prodOrder.OriginNumberSBO);
                // Same caption in every row; it serves as the link text for the report.
                SetValueString(rowIndex, UID_MATERIALREQUIREMENTSREPORT, BxPPSLocalization.L.MaterialRequirementsReport); 
				// No value is written when the project code is null, leaving the appended cell
				// untouched.
				if (prodOrder.ProjectCodeSBO != null)
					SetValueString(rowIndex, BxPPSDataSet.Me.ProductionOrders.ProjectCodeSBOColumn, prodOrder.ProjectCodeSBO);
				SetValueDate(rowIndex, BxPPSDataSet.Me.ProductionOrders.OrderDateSBOColumn, prodOrder.OrderDateSBO);

                // Only orders returned by the UDF query get UDF cells; each value is turned into
                // text with BxCoreUtility.ToString.
                if (UDFValues.ContainsKey(prodOrder.AbsoluteEntrySBO))
                {
                    foreach (string colName in UDFValues[prodOrder.AbsoluteEntrySBO].Keys)
                    {
                        SetValueString(rowIndex, colName, BxLibCore.BxCoreUtility.ToString(UDFValues[prodOrder.AbsoluteEntrySBO][colName]));
                    }
                }
				SetValueString(rowIndex, BxPPSDataSet.Me.ProductionOrders.MTOScenarioColumn, prodOrder.MTOScenario == null ? "" : prodOrder.MTOScenario);

				// PMX columns exist only with the interface enabled, so they are written under the
				// same check.
				if (BxPPSBOFactoryImpl.Me.BoConfiguration.PMXInterfaceEnabled)
				{
					SetValueString(BxPPSDataSet.Me.ProductionOrders.PmxProductionLineTransColumn, rowIndex, BxLibCore.BxCoreUtility.IsEmpty(prodOrder.PmxProductionLineTrans) ? "" : prodOrder.PmxProductionLineTrans);
					// Stored PMX status text is converted to its enum and the enum name is shown.
					SetValueString(BxPPSDataSet.Me.ProductionOrders.PmxStatusTransColumn, rowIndex, BxLibCore.BxCoreUtility.IsEmpty(prodOrder.PmxStatusTrans) ? "" : BxPPSDataSet.VVProductionOrderPmxStatus.ToEnum(prodOrder.PmxStatusTrans).ToString());
				}
				rowIndex++;
			}

			AutoResizeColumnsAndSetRowHeadersWidth();
		}

        /// <summary>
        /// Picks the icon for an order: Planned gets PlannedIconPath; Released gets the error icon
        /// when allocation state is Error, otherwise the started or on-hold icon by PMX status,
        /// otherwise ReleasedIconPath; Cancelled and Closed get their own icons. Any other status
        /// returns null. The allocation error check comes before the PMX status, so a started order
        /// with an allocation error shows the error icon.
        /// </summary>
        protected string GetProdOrderStatusIconPath(BxPPSDataSet.VVProductionOrderStatusEnum status, BxPPSDataSet.VVProductionOrderAllocationStateEnum allocState, BxPPSDataSet.VVProductionOrderPmxStatusEnum pmxState)
        {
            if (status == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
            {
                return PlannedIconPath;
            }
            else if (status == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
            {
                if (allocState == BxPPSDataSet.VVProductionOrderAllocationStateEnum.Error)
                    return ReleasedErrorIconPath;
                else
                {
                    // An empty PMX status, or one other than Started or OnHold, falls through to
                    // the plain released icon.
                    if (!BxCoreUtility.IsEmpty(pmxState))
                    {
                        if (pmxState == BxPPSDataSet.VVProductionOrderPmxStatusEnum.Started)
                            return ReleasedStartedIconPath;

                        if (pmxState == BxPPSDataSet.VVProductionOrderPmxStatusEnum.OnHold)
                            return ReleasedOnHoldIconPath;
                    }

                    return ReleasedIconPath;
                }
            }
            else if (status == BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled)
                return CancelledIconPath;
            else if (status == BxPPSDataSet.VVProductionOrderStatusEnum.Closed)
                return ClosedIconPath;

            return null;
        }

        /// <summary>
        /// Writes a recalculated order back into its row, located through GetIndexOfProdOrder, so
        /// the index cache has to be built first. It unchecks the row, refreshes status, icon,
        /// strategy, item and dates, and moves the original status and strategy baselines to the
        /// new values, so later edits are judged against the recalculated state.
        /// </summary>
        protected void UpdateFieldsForRecalculatedProdOrder(ProductionOrdersObjectRow prodOrder)
        {
            int r = GetIndexOfProdOrder(prodOrder.AbsoluteEntrySBO);

            SetValueBool(UID_SELECT, r, false);
            SetValueInt(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, r, prodOrder.DocumentNumberSBO);
            SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, r, BxPPSDataSet.VVProductionOrderStatus.ToString(prodOrder.ProductionOrderStatusSBO));
            // Baseline update: a later recalculation checks the database status against this new
            // value.
            myOriginalProductionOrderStatus[prodOrder.AbsoluteEntrySBO] = prodOrder.ProductionOrderStatusSBO;
            SetValueString(UID_PICTURE, r, GetProdOrderStatusIconPath(prodOrder.ProductionOrderStatusSBO, prodOrder.AllocationState, BxPPSDataSet.VVProductionOrderPmxStatus.ToEnum(prodOrder.PmxStatusTrans)));
            SetValueInt(BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn, r, BxPPSDataSet.VVAllocationStrategy.ToInt(prodOrder.AllocationStrategy));
            myOriginalProductionOrderStrategy[prodOrder.AbsoluteEntrySBO] = prodOrder.AllocationStrategy;
            SetValueString(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, r, prodOrder.ItemNoSBO);
            SetValueString(BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn, r, BxLibCore.BxCoreUtility.IsEmpty(prodOrder.ItemNameTrans) ? "" : prodOrder.ItemNameTrans);
            SetValueDecimal(BxPPSDataSet.Me.ProductionOrders.PlannedQuantitySBOColumn, r, prodOrder.PlannedQuantitySBO);
 
            SetValueDate(BxPPSDataSet.Me.ProductionOrders.StartDateSBOColumn, r, prodOrder.StartDateSBO);
            SetValueDate(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, r, prodOrder.DueDateSBO);
            SetValueTime(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn, r, prodOrder.DueTime);

			// compare latest begin, prefered begin, prefered end, earliest begin and earliest end to the recalculated 
			// ones and set IsChanged to true if they differ somehow
			string originalLatestBeginDateTime      = GetValueString(UID_LATESTBEGINDATETIME, r);
			string originalPreferredBeginDateTime   = GetValueString(UID_PREFBEGINDATETIME, r);
			string originalPreferredEndDateTime     = GetValueString(UID_PREFDUEDATETIME, r);
			string originalEarliestBeginDateTime    = GetValueString(UID_EARLBEGINDATETIME, r);
			string originalEarliestEndDateTime      = GetValueString(UID_EARLDUEDATETIME, r);

			// The original columns are only written by FillGrid, so these comparisons are always
			// against the values shown at the last load, not against an earlier recalculation.
			string newLatestBeginDateTime           = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.LatestBeginDate, prodOrder.LatestBeginTime);
			string newPreferredBeginDateTime        = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.PreferredBeginDate, prodOrder.PreferredBeginTime);
			string newPreferredEndDateTime          = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.PreferredEndDate, prodOrder.PreferredEndTime);
			string newEarliestBeginDateTime         = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.EarliestBeginDate, prodOrder.EarliestBeginTime);
			string newEarliestEndDateTime           = App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.EarliestEndDate, prodOrder.EarliestEndTime);

			// Recalculated texts go to separate columns; the begin and end date-time columns are
			// not refreshed here.
			SetValueString(UID_RECALCLATESTBEGINDATETIME, r, newLatestBeginDateTime);
			SetValueString(UID_RECALCPREFBEGINDATETIME, r, newPreferredBeginDateTime);
			SetValueString(UID_RECALCPREFDUEDATETIME, r, newPreferredEndDateTime);
			SetValueString(UID_RECALCEARLBEGINDATETIME, r, newEarliestBeginDateTime);
			SetValueString(UID_RECALCEARLDUEDATETIME, r, newEarliestEndDateTime);
			
			// Texts are compared as strings: "01.03 08:00" against "01.03 09:00" differs and sets
			// Changed; identical text in all five pairs clears it, even if an earlier
			// recalculation had set it.
			if ((originalLatestBeginDateTime != newLatestBeginDateTime)
                || (originalPreferredBeginDateTime != newPreferredBeginDateTime)
                || (originalPreferredEndDateTime != newPreferredEndDateTime)
                || (originalEarliestBeginDateTime != newEarliestBeginDateTime)
                || (originalEarliestEndDateTime != newEarliestEndDateTime))
			{
                SetValueBool(UID_ISCHANGED, r, true);
            }
			else
			{
				SetValueBool(UID_ISCHANGED, r, false);
			}

        }

		/// <summary>
		/// Looks up the row of a DocEntry in myIndicesCachedByDocEntries and throws a localized
		/// exception naming the DocEntry when it is absent, for example when called before the
		/// cache is built.
		/// </summary>
		protected int GetIndexOfProdOrder(int docEntryToFind)
		{
            if (myIndicesCachedByDocEntries.ContainsKey(docEntryToFind))
                return myIndicesCachedByDocEntries[docEntryToFind];

            throw new Exception(BxPPSLocalization.L.DocEntryNotFoundInTableFormat(BxLibCore.BxCoreUtility.IntToString(docEntryToFind)));
        }

        /// <summary>
        /// Indices of rows whose select checkbox is set, in ascending row order; an empty array
        /// when none are checked.
        /// </summary>
        public int[] GetCheckboxSelectedRows()
        {
            List<int> selectedRows = new List<int>();

            for (int rowNo = 0; rowNo < RowCount; rowNo++)
            {
                if (GetValueBool(UID_SELECT, rowNo) == true)
                    selectedRows.Add(rowNo); 
            }

            return selectedRows.ToArray();
        }

        public void Dummy() { }

        /// <summary>
        /// Recalculates every checked row. Edited values are read from the grid, the user confirms
        /// if released orders are among them, the business layer orders the DocEntries, and orders
        /// are fixed up and reloaded. Each order whose database status still matches its original
        /// gets its edited values and is sorted by new status: released and planned ones go through
        /// MRP, cancelled and closed ones through the DI API. Rows are then updated and error forms
        /// shown. Any exception other than ThreadAbortException goes to App.HandleException and is
        /// not rethrown.
        /// </summary>
        public void RecalculateAllSelectedProdOrders(DateTime startDateTime, bool skipAllocation)
        {
			try
			{
				// Set when any checked order was released at load, which triggers a confirmation
				// before reallocation.
				bool warnReallocateReleasedProductionOrders = false;
				List<int> prodOrdersDocEntriesSelected = new List<int>();
				// Snapshots of the edited cell values keyed by DocEntry; later steps take the new
				// values from here, not from the grid.
				BxDictionary<int, BxPPSDataSet.VVProductionOrderStatusEnum> prodOrderNewStatus = new BxDictionary<int, BxPPSDataSet.VVProductionOrderStatusEnum>();
				BxDictionary<int, BxPPSDataSet.VVAllocationStrategyEnum> prodOrderNewAllocationStrategy = new BxDictionary<int, BxPPSDataSet.VVAllocationStrategyEnum>();
                BxDictionary<int, DateTime> prodOrderNewStartDates = new BxDictionary<int, DateTime>(); 
                BxDictionary<int, DateTime> prodOrderNewDueDates = new BxDictionary<int, DateTime>();
                BxDictionary<int, BxTime> prodOrderNewDueTimes = new BxDictionary<int, BxTime>();
                BxDictionary<int, int> prodOrderPriority = new BxDictionary<int, int>();

                // Collects cancel and close failures and the BOM messages built near the end; a
                // non-empty ErrorLog here is what opens the MRP error form.
                BxPPSMRPStatistics apiStatsConfirmAndPlanned = new BxPPSMRPStatistics(App.DIApplication, true);
				// Orders excluded from the run, filled by the fixup step and by the database
				// status check; shown in the recommendation error form.
				BxDictionary<int, KeyValuePair<int, string>> errorLogOrders = new BxDictionary<int, KeyValuePair<int, string>>();
                List<BxPPSMRPLogItem> mrpCompleteErrorList = new List<BxPPSMRPLogItem>(); 

                try
				{
					// Events stay off while the grid is read; the finally block turns them back on
					// and stops the progress bar, also on the early return below.
					App.EnableEvents = false;
					App.StartSBOProgressBar(BxPPSLocalization.L.RecalculatingProductionOrders, 2, false);

					App.IncrementSBOProgressBar(1);

					// Row count is read once before the loop.
					for (int rowNo = 0, rowCount = RowCount; rowNo < rowCount; rowNo++)
					{
						if (GetValueBool(UID_SELECT, rowNo) == true)
						{
							int prodOrdersDocEntry = GetValueInt(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, rowNo);
							prodOrdersDocEntriesSelected.Add(prodOrdersDocEntry);

							// Uses the load-time status, not the edited one, to decide whether a
							// warning is needed.
							if (myOriginalProductionOrderStatus[prodOrdersDocEntry] == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
								warnReallocateReleasedProductionOrders = true;

							BxPPSDataSet.VVProductionOrderStatusEnum newProdOrderStatus = BxPPSDataSet.VVProductionOrderStatus.ToEnum(GetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, rowNo));
							BxPPSDataSet.VVAllocationStrategyEnum newProdOrderAllocationStrategy = BxPPSDataSet.VVAllocationStrategy.ToEnum(GetValueInt(BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn, rowNo));
                            DateTime newProdOrderStartDate = GetValueDate(BxPPSDataSet.Me.ProductionOrders.StartDateSBOColumn, rowNo);
                            DateTime newProdOrderDueDate = GetValueDate(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, rowNo);
                            BxTime newProdOrderDueTime = GetValueTime(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn, rowNo);

							prodOrderNewStatus.Add(prodOrdersDocEntry, newProdOrderStatus);
							prodOrderNewAllocationStrategy.Add(prodOrdersDocEntry, newProdOrderAllocationStrategy);
                            prodOrderNewStartDates.Add(prodOrdersDocEntry, newProdOrderStartDate);
                            prodOrderNewDueDates.Add(prodOrdersDocEntry, newProdOrderDueDate);
                            prodOrderNewDueTimes.Add(prodOrdersDocEntry, newProdOrderDueTime);
						    // Priority per DocEntry; this dictionary is the input for ordering the
						    // run.
						    prodOrderPriority.Add(prodOrdersDocEntry, GetValueInt(UID_PRIORITY, rowNo)); 
						}
					}

					// Nothing checked: show a hint and leave; the finally block still restores
					// events.
					if (prodOrdersDocEntriesSelected.Count == 0)
					{
						App.ShowBlueText(BxPPSLocalization.L.PleaseSelectAtLeastOneProdOrder);
						return;
					}
				}
                finally
				{
					App.StopSBOProgressBar();
					App.EnableEvents = true;
				}

				if (warnReallocateReleasedProductionOrders)
				{
					// Two buttons; 1 is the first, Yes, and any other answer cancels the whole
					// run.
					int answer = App.MessageBox(BxPPSLocalization.L.ReleasedProductionOrdersReallocationWarning, 2, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);

					if (answer != 1)
						return;
				}
				
				// The business layer returns the DocEntries in processing order based on the
				// priorities; this list replaces the selection from here on.
				List<int> rowsToReturnSorted = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryOrderedDocEntriesForReallocation(App.DBConnectionParams, prodOrderPriority);

				prodOrdersDocEntriesSelected = rowsToReturnSorted;

				List<int> prodOrdersToRecalcProductionTimes = new List<int>();
				// Both progress bars run over five steps.
				int MRPStepCount = 5;
				try
				{
					App.EnableEvents = false;
					App.StartSBOProgressBar(BxPPSLocalization.L.RecalculatingProductionOrders, MRPStepCount, false);
					ProductionOrdersObjectList selectedProdOrders = null;
					
					BxPPSBLLModule Backend = App.BLLModulesManager.GetBLLModule();

					// Read-only transaction that loads the orders and attaches their lines; on
					// failure it rolls back and rethrows with the same message and the original as
					// inner exception.
					using (BxPPSDALModule DAL = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
						using (BxIADONETTransaction transaction = Backend.StartADONETReadOnlyTransaction(DAL, App.DBConnectionParams))
							try
							{
								selectedProdOrders = Backend.ProdOrdersQueryByDocEntriesInTransaction(prodOrdersDocEntriesSelected, DAL, transaction);
								foreach (ProductionOrdersObjectRow prodOrder in selectedProdOrders)
								{
									ProductionOrders_LinesObjectList prodOrderLines = Backend.ProdOrderLinesQueryByDocEntryInner(DAL, transaction, prodOrder.AbsoluteEntrySBO);
									prodOrder.ProductionOrders_Lines = new List<ProductionOrders_LinesObjectRow>();
									foreach (ProductionOrders_LinesObjectRow prodOrderLine in prodOrderLines)
										prodOrder.ProductionOrders_Lines.Add(prodOrderLine);
								}
									
								transaction.Commit();
							}
							catch (Exception ex)
							{
								transaction.Rollback();
								throw new Exception(ex.Message, ex);
							}

					// The second progress bar is started alongside the SBO one; both are advanced
					// together below.
					App.StartProgressBar(BxPPSLocalization.L.RecalculatingProductionOrders, MRPStepCount); 

					// Distinct DocEntries of the first load. Fixup receives them, and the
					// outsourcing purchase order step later uses this same list, which still holds
					// orders removed after fixup or the status check.
					List<int> selectedProdOrderDocEntries = new List<int>();
					foreach (ProductionOrdersObjectRow prodOrder in selectedProdOrders)
					{
						if (!selectedProdOrderDocEntries.Contains(prodOrder.AbsoluteEntrySBO))
							selectedProdOrderDocEntries.Add(prodOrder.AbsoluteEntrySBO);
					}

					// Fixup records orders it cannot repair in errorLogOrders.
					App.ServiceManager.OpenBxPPSBSProductionOrder().FixupProductionOrdersIfNeeded(selectedProdOrderDocEntries, errorLogOrders, App);

					// production orders that could not be fixed up are not recalculated
					foreach (KeyValuePair<int, string> errorLogOrder in errorLogOrders.Values)
					{
						// Removed by the DocEntry stored in each logged value.
						if (prodOrdersDocEntriesSelected.Contains(errorLogOrder.Key))
							prodOrdersDocEntriesSelected.Remove(errorLogOrder.Key);
					}

					// Orders are reloaded after fixup; if none are left, selectedProdOrders keeps
					// the first load, which still drives the BOM message pass near the end.
					if (prodOrdersDocEntriesSelected.Count > 0)
					{
						using (BxPPSDALModule DAL = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
						using (BxIADONETTransaction transaction = App.BLLModulesManager.GetBLLModule().StartADONETReadOnlyTransaction(DAL, App.DBConnectionParams))
						{
							selectedProdOrders = App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntriesInTransaction(prodOrdersDocEntriesSelected, DAL, transaction);
							foreach (ProductionOrdersObjectRow prodOrder in selectedProdOrders)
							{
								ProductionOrders_LinesObjectList prodOrderLines = App.BLLModulesManager.GetBLLModule().ProdOrderLinesQueryByDocEntryInner(DAL, transaction, prodOrder.AbsoluteEntrySBO);
								prodOrder.ProductionOrders_Lines = new List<ProductionOrders_LinesObjectRow>();
								foreach (ProductionOrders_LinesObjectRow prodOrderLine in prodOrderLines)
									prodOrder.ProductionOrders_Lines.Add(prodOrderLine);
							}
						}
					}

					App.IncrementProgressBar();
					App.IncrementSBOProgressBar(1);

					// Separate statistics for the released and the planned MRP run; their log
					// entries are merged near the end.
					BxPPSMRPStatistics apiStatsReleased = new BxPPSMRPStatistics(App.DIApplication, true);
					BxPPSMRPStatistics apiStatsPlanned = new BxPPSMRPStatistics(App.DIApplication, true);

					// For all orders that are planned
					List<ProductionOrdersObjectRow> prodOrderPlannedList = new List<ProductionOrdersObjectRow>();
					// For all orders that are released
					List<ProductionOrdersObjectRow> updateList = new List<ProductionOrdersObjectRow>();
					// For all orders that are cancelled
					List<ProductionOrdersObjectRow> prodOrderCancelList = new List<ProductionOrdersObjectRow>();
					// For all orders that are closed
					List<ProductionOrdersObjectRow> prodOrderCloseList = new List<ProductionOrdersObjectRow>();

					// DocEntries whose database status no longer equals the load-time status; they
					// are dropped from the selection after the loop.
					List<int> pastDueProds = new List<int>();

					using (BxPPSDALModule DAL = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
					using (BxIADONETTransaction transaction = Backend.StartADONETReadOnlyTransaction(DAL, App.DBConnectionParams))
						try
						{
							foreach (int prodOrderDocEntry in prodOrdersDocEntriesSelected)
							{
								// Fresh read of each order with its lines; this row, not the grid,
								// is what MRP and cancel or close receive.
								ProductionOrdersObjectRow prodOrderRow = Backend.ProdOrderGetByDocEntryWithProdOrderLineInner(DAL, transaction, prodOrderDocEntry, false);

								// Status in the database differs from the load-time baseline, so
								// the order is skipped and logged with its document number.
								if (prodOrderRow.ProductionOrderStatusSBO != myOriginalProductionOrderStatus[prodOrderDocEntry])
								{
									// status has been changed meanwhile, production order cannot be recalculated
									pastDueProds.Add(prodOrderDocEntry);

									errorLogOrders.Add(prodOrderDocEntry, new KeyValuePair<int, string>(prodOrderDocEntry, BxPPSLocalization.L.ProductionOrderStatusHasBeenChangedForDocNuFormat(prodOrderRow.DocumentNumberSBO)));
								}
								else
								{
									BxPPSDataSet.VVProductionOrderStatusEnum newProdOrderStatus = prodOrderNewStatus[prodOrderDocEntry];
									BxPPSDataSet.VVAllocationStrategyEnum newAllocationStrategy = prodOrderNewAllocationStrategy[prodOrderDocEntry];
									DateTime newStartDate = prodOrderNewStartDates[prodOrderDocEntry];
									DateTime newDueDate = prodOrderNewDueDates[prodOrderDocEntry];
									BxTime newDueTime = prodOrderNewDueTimes[prodOrderDocEntry];

									// Edited values overwrite the database values on this
									// in-memory row only.
									prodOrderRow.ProductionOrderStatusSBO = newProdOrderStatus;
									prodOrderRow.AllocationStrategy = newAllocationStrategy;
									prodOrderRow.StartDateSBO = newStartDate;
									prodOrderRow.DueDateSBO = newDueDate;
									prodOrderRow.DueTime = newDueTime;

									// Each of the four statuses sends the order to one list and to
									// prodOrdersToRecalcProductionTimes, which later selects the
									// missing capacity report rows.
									if (newProdOrderStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
									{
										// Released orders are flagged so MRP reallocates them.
										prodOrderRow.ForceReallocation = true;
										updateList.Add(prodOrderRow);
										prodOrdersToRecalcProductionTimes.Add(prodOrderRow.AbsoluteEntrySBO);
									}
									else if (newProdOrderStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
									{
										prodOrderPlannedList.Add(prodOrderRow);
										prodOrdersToRecalcProductionTimes.Add(prodOrderRow.AbsoluteEntrySBO);
									}
									else if (newProdOrderStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled)
									{
										prodOrderCancelList.Add(prodOrderRow);
										prodOrdersToRecalcProductionTimes.Add(prodOrderRow.AbsoluteEntrySBO);
									}
									else if (newProdOrderStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Closed)
									{
										prodOrderCloseList.Add(prodOrderRow);
										prodOrdersToRecalcProductionTimes.Add(prodOrderRow.AbsoluteEntrySBO);
									}
								}
							}

							transaction.Commit();
						}
						catch (Exception ex)
						{
							transaction.Rollback();
							throw new Exception(ex.Message, ex);
						}

					// clear all prod order that couldn't be reallocated from the collection with prod order doc entries 
					foreach (int prodOrd in pastDueProds)
					{
						prodOrdersDocEntriesSelected.Remove(prodOrd);
					}
					App.IncrementProgressBar();
					App.IncrementSBOProgressBar(1);

					List<int> cancelErrors = new List<int>();
					List<int> closeErrors = new List<int>();

					// Released orders run MRP with the caller's skipAllocation flag and start date
					// time.
					if (updateList.Count > 0)
					{
						App.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(updateList, skipAllocation, apiStatsReleased, false, BxCoreUtility.NULL_Date, App, false,
																						 startDateTime, false, null, null, null);

						// When configured, purchase orders for outsourced operations are generated
						// for selectedProdOrderDocEntries.
						if (App.ServiceManager.ConfigService.AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation)
						{
							BxPPSBSMRP.GeneratePurchaseOrdersForOutsourcedOperations(App, selectedProdOrderDocEntries);
						}
					}

					// Planned orders always run MRP with the skip flag set to true, whatever the
					// caller passed.
					if (prodOrderPlannedList.Count > 0)
						App.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(prodOrderPlannedList, true, apiStatsPlanned, false, BxCoreUtility.NULL_Date, App, false, startDateTime,
																						 false, null, null, null);

					if (prodOrderCancelList.Count > 0)
						App.ShowProgressbarText(BxPPSLocalization.L.Cancelling);

					// Cancellation runs before the close check below; failed DocEntries go to
					// cancelErrors and messages to the shared error log.
					var cancelSuccess = (prodOrderCancelList.Count > 0) ? CancelOrCloseProductionOrder(prodOrderCancelList, true, cancelErrors, apiStatsConfirmAndPlanned.ErrorLog) : true;

					// production orders to be closed with not all products received or components issued
					BxDictionary<int, ProductionOrdersObjectRow> prodOrdersToCloseByDocEntry = new BxDictionary<int, ProductionOrdersObjectRow>();
					foreach (ProductionOrdersObjectRow prodOrder in prodOrderCloseList)
					{
						prodOrdersToCloseByDocEntry.Add(prodOrder.AbsoluteEntrySBO, prodOrder);
					}

					string notIssuedMessage = null;
					List<int> prodOrdersToCloseDocEntries = new List<int>(prodOrdersToCloseByDocEntry.Keys);
					if (prodOrdersToCloseDocEntries.Count > 0)
					{
						// Filter for lines of those orders with issued quantity below planned and
						// manual issue type, ordered by line position.
						string filter = BxCoreUtility.ClauseIN(BxPPSDataSet.Me.ProductionOrders_Lines.DocumentAbsoluteEntrySBOColumn, prodOrdersToCloseDocEntries);
						if (filter != null)
							filter += " AND ";
						filter += BxCoreUtility.ClauseLT(BxPPSDataSet.Me.ProductionOrders_Lines.IssuedQuantitySBOColumn, BxPPSDataSet.Me.ProductionOrders_Lines.PlannedQuantitySBOColumn);
						filter += " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders_Lines.IssueTypeColumn, BxPPSDataSet.VVIssueMethod.ToString(BxPPSDataSet.VVIssueMethodEnum.Manual));
						string orderBy = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.VisualOrderSBOColumn);
						ProductionOrders_LinesObjectList notIssuedLines = App.BLLModulesManager.GetBLLModule().ProdOrderLinesQuery(filter, orderBy);

						foreach (ProductionOrdersObjectRow prodOrder in prodOrdersToCloseByDocEntry.Values)
						{
							// Orders whose completed quantity is below planned are listed too, one
							// text line per order.
							if (prodOrder.CompletedQuantitySBO < prodOrder.PlannedQuantitySBO)
								notIssuedMessage += BxPPSLocalization.L.ProdOrderDocNumProdCodeFormat(prodOrder.DocumentNumberSBO, prodOrder.ItemNoSBO) + System.Environment.NewLine;
						}

						foreach (ProductionOrders_LinesObjectRow notIssuedLine in notIssuedLines)
						{
							ProductionOrdersObjectRow prodOrder = prodOrdersToCloseByDocEntry[notIssuedLine.DocumentAbsoluteEntrySBO];
							notIssuedMessage += BxPPSLocalization.L.ProdOrderDocNumProdCodeLineItemCodeFormat(prodOrder.DocumentNumberSBO, prodOrder.ItemNoSBO, notIssuedLine.VisualOrderSBO + 1, notIssuedLine.ItemNoSBO) + System.Environment.NewLine;
						}
					}

					// Both bars are stopped for the message box and restarted afterwards at the
					// saved position.
					int progressBarPosition = App.ProgressBarCurrentPosition;
					App.StopProgressBar();
					App.StopSBOProgressBar();

					// With no shortfall there is no question; otherwise Yes (1) continues. Any
					// other answer skips closing, the grid update and the error merge inside this
					// block, including the rows of released and planned orders already run through
					// MRP.
					if (notIssuedMessage == null
						|| App.MessageBox(BxPPSLocalization.L.NotAllProductsComponentsWereIssued + System.Environment.NewLine + notIssuedMessage, 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No) == 1)
					{
						App.StartSBOProgressBar(BxPPSLocalization.L.RecalculatingProductionOrders, MRPStepCount, false);
						App.StartProgressBar(BxPPSLocalization.L.RecalculatingProductionOrders, MRPStepCount);
						App.IncrementSBOProgressBar(progressBarPosition);
						App.IncrementProgressBar(progressBarPosition);

						if (prodOrderCloseList.Count > 0)
							App.ShowProgressbarText(BxPPSLocalization.L.Closing);

						// Closing uses the same shared error log; failed DocEntries go to
						// closeErrors.
						var closeSuccess = (prodOrderCloseList.Count > 0) ? CancelOrCloseProductionOrder(prodOrderCloseList, false, closeErrors, apiStatsConfirmAndPlanned.ErrorLog) : true;

						App.ShowProgressbarText(BxPPSLocalization.L.RecalculatingProductionOrders);
						App.IncrementProgressBar();
						App.IncrementSBOProgressBar(1);

						try
						{
							ContainerForm.Freeze();
							// Index of DocEntry to row is rebuilt from the data table, so
							// GetIndexOfProdOrder finds every current row.
							myIndicesCachedByDocEntries = new BxDictionary<int, int>();
							SBODataTableDA dataTableData = GetDataTableData();
							for (int rowIdx = 0; rowIdx < RowCount; rowIdx++)
							{
								int prodOrdersDocEntry = dataTableData.GetValueInt(rowIdx, BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn);
								myIndicesCachedByDocEntries.Add(prodOrdersDocEntry, rowIdx);
							}

							// Icon paths are resolved again for this update pass.
							ClearIconPaths();
							// Released and planned orders are always written back; cancelled and
							// closed ones only when their DI call did not fail.
							foreach (ProductionOrdersObjectRow recalcedProdOrder in updateList)
							{
								UpdateFieldsForRecalculatedProdOrder(recalcedProdOrder);
							}

							foreach (ProductionOrdersObjectRow recalculatedProductionOrder in prodOrderPlannedList)
							{
								UpdateFieldsForRecalculatedProdOrder(recalculatedProductionOrder);
							}

							foreach (ProductionOrdersObjectRow recalculatedProductionOrder in prodOrderCancelList)
							{
								if (!cancelErrors.Contains(recalculatedProductionOrder.AbsoluteEntrySBO))
									UpdateFieldsForRecalculatedProdOrder(recalculatedProductionOrder);
							}

							foreach (ProductionOrdersObjectRow recalculatedProductionOrder in prodOrderCloseList)
							{
								if (!closeErrors.Contains(recalculatedProductionOrder.AbsoluteEntrySBO))
									UpdateFieldsForRecalculatedProdOrder(recalculatedProductionOrder);
							}
						}
						finally
						{
							ContainerForm.UnFreeze();
						}

						// Log entries of both MRP runs are merged into one list for the BOM check
						// and the error form.
						foreach (BxPPSMRPLogItem bxPPSMRPLogItem in apiStatsReleased.GetAllLogEntries())
						{
							mrpCompleteErrorList.Add(bxPPSMRPLogItem);
						}
						foreach (BxPPSMRPLogItem bxPPSMRPLogItem in apiStatsPlanned.GetAllLogEntries())
						{
							mrpCompleteErrorList.Add(bxPPSMRPLogItem);
						}

						using (BxPPSDALModule DAL = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
						using (BxIADONETTransaction transaction = Backend.StartADONETReadOnlyTransaction(DAL, App.DBConnectionParams))
							try
							{
								foreach (ProductionOrdersObjectRow prodOrder in selectedProdOrders)
								{
									// Only orders with a BOM_IsNotValid entry in the merged MRP
									// logs, matched by document number, get the detailed pass.
									if (mrpCompleteErrorList.Exists(logItem => logItem.AllocationProdOrderNumber == prodOrder.DocumentNumberSBO &&
																			   logItem.Type == BxPPSDataSet.VVMRPErrorEntryTypeEnum.BOM_IsNotValid))
									{
										string logItems = "";

										var prodOrderOperations = Backend.ProdOrderOperationsQueryForDocEntryInTransaction(prodOrder.AbsoluteEntrySBO, DAL, transaction);
										var prodOrderLines = Backend.ProdOrderLinesQueryByDocEntryInner(DAL, transaction, prodOrder.AbsoluteEntrySBO);

										foreach (ProductionOrderOperationObjectRow prodOrderOperation in prodOrderOperations)
										{
											if (!BxCoreUtility.IsEmpty(prodOrderOperation.Message))
												logItems += "Line " + (prodOrderLines.FindRowByBxID(prodOrderOperation.Code).VisualOrderSBO + 1) + ": " + prodOrderOperation.Message + System.Environment.NewLine;
										}

										if (!BxCoreUtility.IsEmpty(logItems))
										{
											// The collected lines become one BOM_IsNotValid entry
											// in the shared log, which makes the MRP error form
											// open.
											apiStatsConfirmAndPlanned.ErrorLogAdd(BxPPSDataSet.VVMRPErrorEntryTypeEnum.BOM_IsNotValid, BxPPSLocalization.L.MRPErr_CouldntAllocateProductionOrderProducingFormat(prodOrder.DocumentNumberSBO, prodOrder.AbsoluteEntrySBO, BxCoreUtility.DecimalToDouble(prodOrder.PlannedQuantitySBO), prodOrder.ItemNoSBO, prodOrder.DueDateSBO), logItems, prodOrder.DocumentNumberSBO, prodOrder.AbsoluteEntrySBO);
										}
									}
								}

								transaction.Commit();
							}
							catch (Exception ex)
							{
								transaction.Rollback();
								// Rethrown with a fixed prefix and the original as inner
								// exception.
								throw new Exception("Production Management Cockpit: ", ex);
							}
					}
				}
				finally
				{
					// Always stops both bars and restores events, also when an exception leaves
					// the block.
					App.StopProgressBar();
					App.StopSBOProgressBar();
					App.EnableEvents = true;
				}

				MissingCapacityReportObjectList mcObjectList = new MissingCapacityReportObjectList();
				// Missing capacity rows are loaded for every order sorted into a status list,
				// including those whose cancel or close failed.
				if (prodOrdersToRecalcProductionTimes.Count > 0)
				{
					string filter = BxCoreUtility.ClauseIN(BxPPSDataSet.Me.MissingCapacityReport.ProductionOrderDocEntryColumn, prodOrdersToRecalcProductionTimes);
					mcObjectList.LoadFromDataTableWithAllProperties(App.BLLModulesManager.GetBLLModule().MissingCapacityReportQuery(App.DBConnectionParams, filter, null, true));
				}

				// The error form opens only when the shared log has entries; it also receives the
				// merged MRP log and the capacity rows.
				if (apiStatsConfirmAndPlanned.ErrorLog.Count > 0)
					App.ServiceManager.UIFactory.NewFrm_MRPErrorList(apiStatsConfirmAndPlanned.ErrorLog, mrpCompleteErrorList, mcObjectList);

				// Orders excluded by fixup or by the status check are listed in their own form.
				if (errorLogOrders.Count > 0)
					App.ServiceManager.UIFactory.NewFrm_RecomendationErrorList(errorLogOrders);
			}
			catch (Exception ex)
			{
				// Exceptions are reported through HandleException; a failure inside that reporting
				// is swallowed, and ThreadAbortException is not reported.
				try { if ((ex is System.Threading.ThreadAbortException) == false) App.HandleException(ex); } catch { }
			}
        }

        /// <summary>
        /// Cancels or closes each order through the DI API. For closing it first asks once, for the
        /// whole batch, whether to close orders that have non-milestone operations with completed
        /// quantity below planned; No returns false without touching any order. Each failed call
        /// adds a row to errorLogTable and the DocEntry to errorList. Successful calls release
        /// allocations, and closings also get a journal entry correction. Returns false if the user
        /// declined or any call failed.
        /// </summary>
        private bool CancelOrCloseProductionOrder(List<ProductionOrdersObjectRow> prodOrderList,
                                                  bool cancel,
                                                  List<int> errorList,
                                                  BxPPSDataSet.MRPErrorLogDataTable errorLogTable)
        {
            bool operationResult = true; 

            if (!cancel)
            {
                // Distinct DocEntries of the orders to close, used for the operation and line
                // queries.
                List<int> relatedOperationsLeftOpenOnClosed = new List<int>();
                List<int> prodOrderDocEntriesStillOpen = new List<int>();
                foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
                {
                    if (!relatedOperationsLeftOpenOnClosed.Contains(prodOrder.AbsoluteEntrySBO))
                        relatedOperationsLeftOpenOnClosed.Add(prodOrder.AbsoluteEntrySBO);
                }

                ProductionOrderOperationObjectList relatedOperations = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationsQueryForDocEntries(App.DBConnectionParams, relatedOperationsLeftOpenOnClosed);

                ProductionOrders_LinesObjectList prodLines = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLinesQueryByDocEntries(App.DBConnectionParams, relatedOperationsLeftOpenOnClosed);
                // Lines indexed by BxID; the first line for a BxID wins.
                BxDictionary<string, ProductionOrders_LinesObjectRow> prodLinesByBxId = new BxDictionary<string, ProductionOrders_LinesObjectRow>(); 
                foreach (ProductionOrders_LinesObjectRow prodLinesRow in prodLines)
                {
                    if (!prodLinesByBxId.ContainsKey(prodLinesRow.BxID))
                        prodLinesByBxId.Add(prodLinesRow.BxID, prodLinesRow); 
                }

                foreach (ProductionOrderOperationObjectRow relatedOperation in relatedOperations)
                {
                    // An operation's Code is looked up as its line's BxID.
                    ProductionOrders_LinesObjectRow prodOrderLine = prodLinesByBxId[relatedOperation.Code];

                    // Milestone lines are ignored; other lines count as open when their
                    // operation's completed quantity is below planned.
                    if (prodOrderLine.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.No_Milestone)
                    {
                        if (relatedOperation.CompletedQuantity < relatedOperation.PlannedQuantity)
                        {
                            // The line's document number is collected for the message, once per
                            // order.
                            if (!prodOrderDocEntriesStillOpen.Contains(prodOrderLine.DocNumberTrans))
                                prodOrderDocEntriesStillOpen.Add(prodOrderLine.DocNumberTrans); 
                        }                            
                    }
                }
             
                if (prodOrderDocEntriesStillOpen.Count > 0)
                {              
                    // Numbers are joined with a leading separator that is then trimmed: 12 and 15
                    // give ", 12, 15", then " 12, 15" after TrimStart, shown after the message and
                    // a space.
                    string prodOrderDocNums = ""; 
                    foreach (int docNum in prodOrderDocEntriesStillOpen)
                    {
                       prodOrderDocNums +=", " +  docNum.ToString(); 
                    }

                    prodOrderDocNums = prodOrderDocNums.TrimStart(',');       
                    
                    // First button (1) is Yes; any other answer ends the method before any order
                    // is processed.
                    int answer = App.MessageBox(BxPPSLocalization.L.SomeOperationsAreNotCompletedAreYouSureYouWantToCloseThisProductionOrder + " " + prodOrderDocNums, 1,
                                        BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);

                    if (answer != 1)
                        return false;
                }
            }
            int currentCount = 0;
            int expectedCount = prodOrderList.Count; 
            foreach (ProductionOrdersObjectRow row in prodOrderList)
            {
				// Progress text counts up per order, e.g. "Closing 2/5" with the localized verb.
				App.ShowProgressbarText((cancel ? BxPPSLocalization.L.Cancelling : BxPPSLocalization.L.Closing) + " " + ++currentCount + "/" + expectedCount);

                // A new DI business object per order, loaded by DocEntry.
                SAPbobsCOM.ProductionOrders prodOrder = (SAPbobsCOM.ProductionOrders)App.DICompany._GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                prodOrder.GetByKey(row.AbsoluteEntrySBO);

				int res = 0; 
				// Cancel uses Cancel(); close sets the closed status and calls Update(). A result
				// of 0 means success.
				if (cancel)
	                res = prodOrder.Cancel();
				else
				{
					prodOrder.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposClosed;
					res = prodOrder.Update();
				}

                if (res != 0)
                {
                    string lastError = App.DICompany._DICompany.GetLastErrorDescription(); 
                     
                    BxPPSDataSet.MRPErrorLogRow logRow = errorLogTable.NewMRPErrorLogRow();
		            // Code and Name both take the next sequence number.
		            logRow.Code = logRow.Name = App.BLLModulesManager.GetSequenceService().GetNextNumber();
		            logRow.DetailedMessageTrans = lastError;
                    logRow.MessageTrans = (cancel ? BxPPSLocalization.L.CouldntCancelProductionOrder : BxPPSLocalization.L.CouldntCloseProductionOrder) + ": " + lastError;
		            logRow.ProdOrderDocEntryTrans = row.AbsoluteEntrySBO;
		            logRow.ProdOrderDocNumberTrans = row.DocumentNumberSBO;
		            // Logged with the BOM_IsNotValid type.
		            logRow.TypeTrans = BxPPSDataSet.VVMRPErrorEntryTypeEnum.BOM_IsNotValid;
		            errorLogTable.AddMRPErrorLogRow(logRow);

                    errorList.Add(row.AbsoluteEntrySBO);                           // for global error list
                    // Any failure makes the method return false, but the loop goes on with the
                    // next order.
                    operationResult = false; 
                }

                // Allocation release and, for closing, the journal entry correction run only when
                // the DI call above succeeded.
                if (res == 0 && App.ServiceManager.OpenBxPPSBSMRP().CloseOrCancelProductionOrderByDocEntry(row.AbsoluteEntrySBO))
                {
                    // Shown for each order whose allocation release reports true.
                    App.ShowBlueText(BxPPSLocalization.L.AllocationsForThisProductionOrderHasBeenReleased);
                }
               
                // journal entry correction after closing
                if (!cancel && res == 0)
                    App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderDoJournalEntryCorrectionForClose(App.DBConnectionParams, row.AbsoluteEntrySBO);
				
				// Advances the progress bar once per order, failed or not.
				App.IncrementProgressBar();
            }

            return operationResult; 
        }

        /// <summary>
        /// Sets every row's select checkbox, with the form frozen during the loop and unfrozen in
        /// finally even if a cell write fails.
        /// </summary>
        protected void DoSelectAll(bool doSelect)
        {
            try 
            {
                ContainerForm.Freeze();
                for (int r = 0; r < RowCount; r++)
                {
                    SetValueBool(UID_SELECT, r, doSelect);
                }
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        /// <summary>
        /// Guards status and strategy combo edits against the load-time baseline. Before the
        /// action, refused changes are put back and the event is cancelled; after the action the
        /// same status checks run again and put the value back without cancelling.
        /// </summary>
        public override void ItemEvent_ComboSelect(
            BxItemEvent eventData, 
            BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);

			int docEntry = GetValueInt(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, eventData.Row);
            string strStatus = GetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, eventData.Row);
			BxPPSDataSet.VVProductionOrderStatusEnum originalStatus = myOriginalProductionOrderStatus[docEntry];
			string originalStatusKey = BxPPSDataSet.VVProductionOrderStatus.ToString(originalStatus);
            
            int originalStrategy = BxPPSDataSet.VVAllocationStrategy.ToInt(myOriginalProductionOrderStrategy[docEntry]);

            if (eventData.BeforeAction)
            {

			    // Orders loaded as cancelled or closed cannot change status: the event is always
			    // cancelled, and if the cell holds a key other than "C" or "L" the original key is
			    // written back.
			    if (eventData.ColUID == myProdOrderStatusColumn.UniqueID && eventData.Row >= 0)
                {
				    if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled
                        ||
                        originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Closed)
                    {
                        if ((strStatus != "C") && (strStatus != "L"))
                        {
                            SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, eventData.Row, originalStatusKey);
						}
                        bubbleEvent.Value = false; 
                    }
                    else if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
                    {
                        // A planned order may not take the key "L".
                        if (strStatus == "L")
                        {
                            SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, eventData.Row, originalStatusKey);
                            bubbleEvent.Value = false; 
                        }
                    }
                    else if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                    {
                        // A released order may not take "P" or "C" once the database reports
                        // issued lines for it; this costs one database query per such edit.
                        if ((strStatus == "P") || (strStatus == "C"))
                        {
                            if (App.BLLModulesManager.GetBLLModule().ProdOrderHasIssuedLinesByDocEntry(App.DBConnectionParams, docEntry))
                            {
                                SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, eventData.Row, originalStatusKey);
                                bubbleEvent.Value = false; 
                            }
                        }
                    }
                }
                else if (eventData.ColUID == myAllocationStategyColumn.UniqueID && eventData.Row >= 0)
                {
                    // Strategy is locked for orders loaded as cancelled or closed, using the same
                    // status test as above.
                    if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled
                        ||
                        originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Closed)
                    {
                        if ((strStatus != "C") && (strStatus != "L"))
                        {
                            SetValueInt(BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn, eventData.Row, originalStrategy);
                        }
                        bubbleEvent.Value = false; 
                    }

                }
            }
            else
            {
                // After the action the status checks are repeated; values are restored without
                // cancelling the event.
                if (eventData.ColUID == myProdOrderStatusColumn.UniqueID && eventData.Row >= 0)
                {
                    if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
                    {
                        if (strStatus == "L")
                        {
                            SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, eventData.Row, originalStatusKey);
                        }
                    }
                    else if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                    {
                        if ((strStatus == "P") || (strStatus == "C"))
                        {
                            if (App.BLLModulesManager.GetBLLModule().ProdOrderHasIssuedLinesByDocEntry(App.DBConnectionParams, docEntry))
                            {
                                SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, eventData.Row, originalStatusKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base handler and acts only after the action.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
      	    base.ItemEvent_ItemPressed(eventData, bubbleEvent);

			if (!eventData.BeforeAction)
			{
				// Header click (row -1) on the select column: if every row is checked all are
				// unchecked, otherwise all are checked. With 3 rows and 2 checked, all 3 become
				// checked; with no rows nothing changes.
				if ((eventData.ColUID == mySelectColumn.UniqueID) && (eventData.Row == -1))
				{
				    bool deselectAll = true;
                
                    for (int r = 0; r < RowCount; r++)
                    {
					    if (GetValueBool(UID_SELECT, r) == false)
					    {
						    deselectAll = false;
                            break;
					    }
                    }

				    DoSelectAll(!deselectAll);
				}
				else if (eventData.ColUID == myPictureColumn.UniqueID)
				{
                    // Picture clicks on data rows load the order from the database and show its
                    // allocation message, if any, with each carriage return replaced by a newline.
                    if (eventData.Row >= 0)
                    {
                        int absEntry = GetValueInt(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, eventData.Row);
                        ProductionOrdersObjectRow row = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, absEntry);
                        if (!BxCoreUtility.IsEmpty(row.AllocationMessage))
                        {
                            App.MessageBox(BxPPSLocalization.L.ProductionOrder + " " + row.DocumentNumberSBO.ToString() + System.Environment.NewLine +
                                           row.AllocationMessage.Replace("\r", System.Environment.NewLine));
                        }
                    }
				}
            }
		}

        /// <summary>
        /// Applies the bulk change parameters to every checked row. Status and strategy are only
        /// touched for orders not loaded as cancelled or closed; the status is written first and
        /// then put back by the same rules as ItemEvent_ComboSelect. Dates and time are applied to
        /// every checked row, cancelled and closed ones included, whenever a value is given.
        /// </summary>
        internal void ChangeMultipleSelectedItemsParams(Frm_ProductionOrderCockpitChangeParams.ChangeParams changeParams)
        {
            int[] rowsToBeChanged = GetCheckboxSelectedRows();
            foreach (int row in rowsToBeChanged)
            {
                int docEntry = GetValueInt(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, row);
                string strStatus = GetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, row);
                BxPPSDataSet.VVProductionOrderStatusEnum originalStatus = myOriginalProductionOrderStatus[docEntry];
                string originalStatusKey = BxPPSDataSet.VVProductionOrderStatus.ToString(originalStatus);

			    if (!(originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled
				    ||
				    originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Closed)	)
                {
                    // Strategy 0 means no change.
                    if (changeParams.AllocationStrategy != 0)
                    {
                        SetValueInt(BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn, row, changeParams.AllocationStrategy);
                    }

                    // An empty status means no change.
                    if (!BxLibCore.BxCoreUtility.IsEmpty(changeParams.ProductionOrderStatus))
                    {
                       SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, row, changeParams.ProductionOrderStatus);

                        if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
                        {
                            if (changeParams.ProductionOrderStatus == "L")
                            {
                                SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, row, originalStatusKey);
                            }
                        }
                        else if (originalStatus == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                        {
                            if ((changeParams.ProductionOrderStatus == "P") || (changeParams.ProductionOrderStatus == "C"))
                            {
                                if (App.BLLModulesManager.GetBLLModule().ProdOrderHasIssuedLinesByDocEntry(App.DBConnectionParams, docEntry))
                                {
                                    SetValueString(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, row, originalStatusKey);
                                }
                            }
                        }
                    }
                }

                // Empty dates leave the cells unchanged.
                if (!BxLibCore.BxCoreUtility.IsEmpty(changeParams.StartDate))
                    SetValueDate(BxPPSDataSet.Me.ProductionOrders.StartDateSBOColumn, row, changeParams.StartDate);
                if (!BxLibCore.BxCoreUtility.IsEmpty(changeParams.DueDate))
                    SetValueDate(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, row, changeParams.DueDate);
                // A null due time leaves the cell unchanged.
                if (!changeParams.DueTime.IsNull())
                    SetValueTime(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn, row, changeParams.DueTime);
            }
        }
        #endregion
    }
}
