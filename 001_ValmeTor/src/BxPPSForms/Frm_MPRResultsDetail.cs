using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BxLib;
using BxLib.Extensions;
using BxLibCore;
using BxLibCore.Extensions;
using SAPbobsCOM;
using SAPbouiCOM;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSLocalization;
using BxPPSDataSets;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// This form shows the pegging information (the source rows) behind a cell of the MRP results
    /// </summary>
    public class Frm_MPRResultsDetail : BxPPSFormUI
    {
        #region Constants
        public const string FORM_TYPE_CODE = "BXPPSMRPD";

        private const string UID_DATEFROM = "DTF";

        private const string UID_DATETO = "DTU";

        protected const string UID_TraceButton = "TRCBTN";

        #endregion

        #region UI Items

        protected MRPResultsGridUIBase.CellUserData myCellData;
        protected BxLabeledItem myDateItemFrom;
        protected BxLabeledItem myDateItemTo;
        protected BxLabeledItem myItemNumber;
        protected BxLabeledItem myItemDescription;
        protected Grd_MRPResultsDetailSource mySourceGrid;
        #endregion

        protected BxDictionary<string, string> myItemDescriptionsDict;
        
        // DataTable in the memory with underproduction errors
	    protected BxPPSDataSet.MRPErrorLogDataTable myMRPErrorLogDataTable;

        protected Set<int> myProdOrderErrorDocEntries;
        
        // Log from the whole calculation needed for the AllocationReport
        protected List<BxPPSMRPLogItem> myAllLogEntries;

        protected MRPResultsGridUIBase myParentResultsForm;

        protected bool myShowRecommendations;

        internal Set<int> ProdOrderErrorDocEntries
        {
            get
            {
                return myProdOrderErrorDocEntries;
            }
        }

        #region Constructor
        public Frm_MPRResultsDetail(BxApplication app, MRPResultsGridUIBase.CellUserData cellData, BxDictionary<string, string> itemDescriptions, BxPPSDataSet.MRPErrorLogDataTable mrpErrorLogDataTable, Set<int> prodOrderErrorDocEntries, List<BxPPSMRPLogItem> allLogEntries, MRPResultsGridUIBase parentForm, bool showRecommendations):
            base(app, BxFormBorderStyle.FixedDialog, FORM_TYPE_CODE, L.PeggingInformation, 600, 350, instanceParam: new object[] { cellData, itemDescriptions, mrpErrorLogDataTable, prodOrderErrorDocEntries, allLogEntries, parentForm, showRecommendations})
        { }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            object[] myInstanceParam = (object[])instanceParam;
            myCellData = (MRPResultsGridUIBase.CellUserData)myInstanceParam[0];
            myItemDescriptionsDict = (BxDictionary<string, string>)myInstanceParam[1];
            // The same error log table, error set and log list objects as the caller's are kept
            // here, not copies.
            myMRPErrorLogDataTable = (BxPPSDataSet.MRPErrorLogDataTable)myInstanceParam[2]; //may be changed inside
            myProdOrderErrorDocEntries = (Set<int>)myInstanceParam[3];
            myAllLogEntries = (List<BxPPSMRPLogItem>)myInstanceParam[4];
            myParentResultsForm = (MRPResultsGridUIBase)myInstanceParam[5];
            myShowRecommendations = (bool)myInstanceParam[6];

        }
        #endregion

        public override void InitializeComponent()
        {
            base.InitializeComponent();

            BxItemBox coloredBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            myItemNumber = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.Items.ItemCodeSBOColumn, 2, BxLinkedObject.lf_Items);
            myItemNumber.EditableInOKMode = false;

            myItemDescription = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn);
            myItemDescription.EditableInOKMode = false;

            myDateItemFrom = coloredBox.AddLabeledEditText(L.PeriodFrom, UID_DATEFROM, 0, BxLinkedObject.lf_None, UID_DATEFROM, null, BxDataType.dt_DATE, 18);
            myDateItemFrom.EditableInOKMode = false;

            myDateItemTo = coloredBox.AddLabeledEditText(L.PeriodTo, UID_DATETO, 0, BxLinkedObject.lf_None, UID_DATETO, null, BxDataType.dt_DATE, 18);
            myDateItemTo.EditableInOKMode = false;

            //for the pegging line information (results detail information)
            mySourceGrid = App.ServiceManager.UIFactory.NewGrd_MRPResultsDetailSource(coloredBox, new BxLayoutConditions(1, true, 5, false), "GPXGrd", 10);

            AddButton(L.Trace, UID_TraceButton);
            AddButton(L.Close, CancelButtonID);
        }

        #region Event processing
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            //have to be here because of DBDataSource dependency - project, production order transactions
            CreateDBDataSourceIfDoesNotExist(BxCoreUtility.DBTableName(BxPPSDataSet.Me.Items));
            CreateDBDataSourceIfDoesNotExist(BxCoreUtility.DBTableName(BxPPSDataSet.Me.MRPResourcePlan));

            SetUDSDateTimeValue(myDateItemFrom, myCellData.Period.PeriodStartDay);
            SetUDSDateTimeValue(myDateItemTo, myCellData.Period.PeriodEndDay);
            SetUDSStringValue(myItemNumber, myCellData.Period.ResourceCode);
            // The resource code must exist in the descriptions dictionary for the form to load.
            SetUDSStringValue(myItemDescription, myItemDescriptionsDict[myCellData.Period.ResourceCode]);

            //these are the pegging list read before, will show the list of items which caused the current row in the Resource Plan
            if (myCellData.RowType == MRPResultsGridUIBase.RowTypeEnum.Receipts)
                mySourceGrid.Load(myCellData.Period.ReceiptDataRows, myShowRecommendations);
            else if (myCellData.RowType == MRPResultsGridUIBase.RowTypeEnum.GrossRequirements)
                mySourceGrid.Load(myCellData.Period.RequirementDataRows, true);
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // The client window is found by a partial name or title match; if nothing matches,
            // focus is left as it is.
            Process p = TxWinAPI.FindProcessByNameOrWindowTitlePartMatch("SAP Business One");
            if (p != null)
            {
                // Activate main process window and set it to the foreground
                // this is to prevent the window lose of focus warnings from the SBO client
                // because focus returns to SBO only after the first activity clicked from SBO
                TxWinAPI.SetForegroundWindow(p.MainWindowHandle);
                TxWinAPI.SetActiveWindow(p.MainWindowHandle);
            }

            // deactivate the trace button
            SBOFormItems.Item(UID_TraceButton).Enabled = false; 
        }

        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Click(eventData, bubbleEvent);
            // A single click opens the detail only on the RSTPC column; a double click opens it on
            // any column. Header clicks with a row below zero are ignored.
            if (!eventData.BeforeAction && eventData.ItemUID == mySourceGrid.UniqueID && eventData.Row >= 0 && eventData.ColUID == "RSTPC")
                ShowRowDetail(eventData.Row);
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction && eventData.ItemUID == UID_TraceButton)
            {
            }
        }

        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_DoubleClick(eventData, bubbleEvent);
            if (!eventData.BeforeAction && eventData.ItemUID == mySourceGrid.UniqueID && eventData.Row >= 0)
                ShowRowDetail(eventData.Row);
        }
        
        /// <summary>
        /// Shows the error and the allocation report of the clicked row's production order
        /// </summary>
        /// <param name="row">The clicked item</param>
        protected void ShowRowDetail(int row)
        {
            // if the row is underproduction error it shows the error message and
            // the whole calculation log from the productionorder point of view
            int prodOrderDocEntry = mySourceGrid.GetErrorProductionOrderDocEntryForRowIfExists(row);
            // Only rows carrying a production order DocEntry with an underproduction error open a
            // detail; for other rows nothing happens.
            if (!BxCoreUtility.IsNullInt(prodOrderDocEntry))
            {
                //find the production order DocNumber from docEntry
                BxPPSDataSet.MRPErrorLogRow errorLogRow = null;
                // The first error log row matching the DocEntry is used; if none matches, neither
                // the message nor the report is shown.
                foreach (BxPPSDataSet.MRPErrorLogRow log in myMRPErrorLogDataTable)
                    if (log.ProdOrderDocEntryTrans == prodOrderDocEntry)
                    {
                        errorLogRow = log;
                        break;
                    }
                    
                if (errorLogRow != null)
                {
                    // The message box comes first, then the allocation report, which is filtered
                    // by the order's DocNumber rather than its DocEntry.
                    App.MessageBox(errorLogRow.DetailedMessageTrans);
                    App.ServiceManager.UIFactory.NewFrm_AllocationReport(myAllLogEntries, errorLogRow.ProdOrderDocNumberTrans);                   
                }
            }
        }

        #endregion

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
        }
    }
}
