/*
 * Lists production orders with a checkbox per row and builds a missing-parts report from the
 * checked ones. FillGrid keeps the source table in myProdOrders and writes one grid row per order.
 * It formats the begin and due dates, each with its time, into single text cells. GenerateReport
 * later maps each checked grid row back to that table by index to collect absolute entries.
 * Clicking the checkbox column header toggles all rows at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TxLocalization;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using BxPPSBOImplementations;
using TxBOImplementations;

namespace ValmeTor.BxPPSForms
{
    public class Grd_ProductionOrders : BxPPSGridDA
    {
        public const string GRIDUID = "GRDPRO";

        #region Uid's
        public const string UID_SELECT = "COLSEL";
        public const string UID_BEGINDATETIME = "COLBEG";
        public const string UID_DUEDATETIME = "COLDUE";
        #endregion

        protected BxGridColumn mySelectColumn;
        protected BxGridColumn myDocNumColumn;
        protected BxGridColumn myPrOStatusColumn;
        protected BxGridColumn myItemCodeColumn;
        protected BxGridColumn myItemNameColumn;
        protected BxGridColumn myBeginDateTimeColumn;
        protected BxGridColumn myDueDateTimeColumn;

        /// <summary>
        /// Grid row i stands for myProdOrders[i]. FillGrid must run before GenerateReport, and the
        /// rows must keep the table's order.
        /// </summary>
        private BxPPSDataSet.ProductionOrdersDataTable myProdOrders;


        protected ValmeTor App
        {
            get { return base.App; }
        }

        /// <summary>
        /// For example, a 10-character date format and a 5-character time format give 10 + 1 + 5 =
        /// 16.
        /// </summary>
        protected int DateTimeDataLength
        {
            // Width of one formatted date, the space and one formatted time in the client's configured
            // formats. It sizes the combined date/time text columns.
            get { return App.ServiceManager.OpenBxSBOValueFormater().GetDateFormat().Length + 1 + App.ServiceManager.OpenBxSBOValueFormater().GetTimeFormat().Length; }
        }


        public Grd_ProductionOrders(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }

        public override void InitializeComponent()
        {
            mySelectColumn = AddColumn(BxPPSLocalization.L.Select, UID_SELECT, SAPbouiCOM.BoGridColumnType.gct_CheckBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 1, SAPbouiCOM.BoLinkedObject.lf_None);

            myDocNumColumn = AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen);
            myDocNumColumn.Editable = false;

            myPrOStatusColumn = AddColumnForDataColumn(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myPrOStatusColumn.Editable = false;
            myPrOStatusColumn.ComboDisplayDescription = true;

            myItemCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, SAPbouiCOM.BoLinkedObject.lf_Items);
            myItemCodeColumn.Editable = false;

            myItemNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myItemNameColumn.Editable = false;

            myBeginDateTimeColumn = AddColumn(BxPPSLocalization.L.BeginDate, UID_BEGINDATETIME, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, DateTimeDataLength, SAPbouiCOM.BoLinkedObject.lf_None);
            myBeginDateTimeColumn.Editable = false;

            myDueDateTimeColumn = AddColumn(BxPPSLocalization.L.DueDate, UID_DUEDATETIME, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, DateTimeDataLength, SAPbouiCOM.BoLinkedObject.lf_None);
            myDueDateTimeColumn.Editable = false;

            base.InitializeComponent();
        }

        public void FillGrid(BxPPSDataSet.ProductionOrdersDataTable prodOrders)
        {
            myProdOrders = prodOrders;

            AppendRows(prodOrders.Count);
            BxLib.SBODataTableDA dt = GetDataTableData();
            int index = 0;
            foreach (BxPPSDataSet.ProductionOrdersRow prodOrder in prodOrders)
            {
                dt.SetValueBool(index, UID_SELECT, false);
                dt.SetValueInt(index, BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, prodOrder.DocumentNumberSBO);
                // Status is stored as its valid-value string. The status column gets those valid
                // values after the loop so it can show descriptions.
                dt.SetValueString(index, BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, BxPPSDataSet.VVProductionOrderStatus.ToString(prodOrder.ProductionOrderStatusSBO));
                dt.SetValueString(index, BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, prodOrder.ItemNoSBO);
                dt.SetValueString(index, BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn, prodOrder.ItemNameTrans);
                dt.SetValueString(index, UID_BEGINDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.BeginDate, prodOrder.BeginTime));
                dt.SetValueString(index, UID_DUEDATETIME, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.DueDateSBO, prodOrder.DueTime));
                index++;
            }
            Column(BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn)).ValidValues = BxPPSDataSet.VVProductionOrderStatus.Me;
            SetDataTableData(dt);
            AutoResizeColumnsAndSetRowHeadersWidth();
        }

        protected void DoSelectAll(bool doSelect)
        {
            try
            {
                // Freezing keeps the form from redrawing on every cell update. The finally block
                // unfreezes it even if a write throws.
                ContainerForm.Freeze();
                for (int i = 0; i < RowCount; i++)
                {
                    SetValueBool(UID_SELECT, i, doSelect);
                }
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        public void GenerateReport()
        {
            List<int> myAbsoluteEntries = new List<int>();
            // A checked checkbox cell reads as "Y". The report form opens with an empty list when
            // nothing is checked.
            for (int i = 0; i < RowCount; i++)
                if (GetValueString(UID_SELECT, i) == "Y")
                    myAbsoluteEntries.Add(myProdOrders[i].AbsoluteEntrySBO);
            App.ServiceManager.UIFactory.NewFrm_MissingPartsReport(myAbsoluteEntries);
        }

        #region EVENT HANDLING
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                // Row -1 is the header of the select column. If every row is checked, all are
                // cleared; otherwise all are checked. With 3 rows and 2 checked, one click checks
                // all 3 and a second click clears them. With no rows, allSelected stays true and
                // nothing changes.
                if (eventData.ColUID == mySelectColumn.UniqueID && eventData.Row == -1) //selecAll
                {
                    bool allSelected = true;
                    for (int i = 0; i < RowCount; i++)
                    {
                        if (!GetValueBool(UID_SELECT, i))
                        {
                            allSelected = false;
                            break;
                        }
                    }
                    DoSelectAll(!allSelected);
                }
            }
        }
        #endregion
    }
}
