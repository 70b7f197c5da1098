/*
 * Lists the stock transfer lines that moved one item into a given warehouse, read from the stock
 * transfer lines table WTR1 into a read-only grid. FillGrid first counts the matching lines and
 * appends that many rows. It then walks a second query over the same filter and writes one line
 * per row.
 */
using SAPbouiCOM;
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using ValmeTor.UISupport;

/// <summary>
/// Grd_InventoryTransferList
/// </summary>
namespace ValmeTor.BxPPSForms
{
    public class Grd_InventoryTransferList : BxPPSGridDA
    {
        /// <summary>
        /// The UID by default for the this custom grid
        /// </summary>
        public const string GRIDUID = "GRDITL";

        #region ColUIDs

        public const string ColUID_DocEntry = "U_BXPDE";
        public const string ColUID_DocNum = "U_BXPDN";
        public const string ColUID_LineNum = "U_BXPLN";
        public const string ColUID_Quantity = "U_BXPQTY";
        public const string ColUID_FromWarehouse = "U_BXPFW";
        public const string ColUID_ToWarehouse = "U_BXPTW";

        #endregion

        /// <summary>
        /// To disabled the UDF is equal false by default
        /// </summary>
        protected override bool UseUDF { get { return false; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app">The application</param>
        /// <param name="parent">The parent</param>
        /// <param name="layoutConditions">The layout properties</param>
        /// <param name="rows">The rows</param>
        public Grd_InventoryTransferList(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }

        /// <summary>
        /// To initialize the component
        /// </summary>
        public override void InitializeComponent()
        {
            this.AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssue.DocEntrySBOColumn, BoLinkedObject.lf_StockTransfers).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssueLines.LineNumSBOColumn, BoLinkedObject.lf_None).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.StockTransferLineRequest.ItemCodeTransColumn, BoLinkedObject.lf_None).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn, BoLinkedObject.lf_None).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.StockTransferLineRequest.QuantityTransColumn, BoLinkedObject.lf_None).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.StockTransferRequest.FromWarehouseTransColumn, BoLinkedObject.lf_Warehouses).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.StockTransferLineRequest.ToWarehouseTransColumn, BoLinkedObject.lf_Warehouses).Editable = false;
            base.InitializeComponent();
        }

        /// <summary>
        /// To disable the UDF columns
        /// </summary>
        public void DisableUDFColumns()
        {
            foreach (var col in myUDFColumns)
                col.Editable = false;
        }

        /// <summary>
        /// To fill the grid with the quantity transfered and the different warehouses
        /// </summary>
        /// <param name="itemCode">The item code</param>
        /// <param name="itemName">The item name</param>
        /// <param name="destinationWarehouse">The destination reserved warehouse</param>
        /// <param name="sourceWarehouse">The source reserved warehouse</param>
        public void FillGrid(string itemCode, string itemName, string destinationWarehouse, string sourceWarehouse)
        {
            try
            {
                ContainerForm.Freeze();

                // Existing rows are cleared so that repeated calls replace the list rather than
                // extend it.
                this.AsGridDataTable.Rows.Clear();

                BxSQLRecordset _query = new BxSQLRecordset(App);

                // Both queries share this filter, so the count matches the rows the second query
                // returns. The item and warehouse values pass through ToSQLString before they are
                // joined into the text.
                string sqlWhere = " WHERE ItemCode = " + itemCode.ToSQLString() + " AND WhsCode = " + destinationWarehouse.ToSQLString();

                string sql = @"SELECT COUNT(*) c FROM WTR1 " + sqlWhere;
                _query.DoQuery(sql);
                // The count sizes the grid up front through AppendRows, so the read loop below
                // only writes into existing rows.
                int rowCount = _query.GetFieldInt("c");

                sql = @"SELECT DocEntry, LineNum, ItemCode, Dscription, Quantity, WhsCode FROM WTR1 " + sqlWhere;
                _query.DoQuery(sql);

                this.AppendRows(rowCount);

                int row = 0;
                while (!_query.EoF)
                {
                    this.SetValueInt(row, BxPPSDataSet.Me.GoodsIssue.DocEntrySBOColumn, _query.GetFieldInt("DocEntry"));
                    this.SetValueInt(row, BxPPSDataSet.Me.GoodsIssueLines.LineNumSBOColumn, _query.GetFieldInt("LineNum"));
                    this.SetValueString(row, BxPPSDataSet.Me.StockTransferLineRequest.ItemCodeTransColumn, _query.GetFieldString("ItemCode"));
                    this.SetValueString(row, BxPPSDataSet.Me.Items.ItemNameSBOColumn, _query.GetFieldString("Dscription"));
                    this.SetValueDecimal(row, BxPPSDataSet.Me.StockTransferLineRequest.QuantityTransColumn, _query.GetFieldValue("Quantity").ToDecimal());
                    // The from-warehouse cell shows the sourceWarehouse argument on every row
                    // rather than a value from WTR1. The to-warehouse comes from WhsCode, which
                    // the filter fixes to destinationWarehouse.
                    this.SetValueString(row, BxPPSDataSet.Me.StockTransferRequest.FromWarehouseTransColumn, sourceWarehouse);
                    this.SetValueString(row, BxPPSDataSet.Me.StockTransferLineRequest.ToWarehouseTransColumn, _query.GetFieldString("WhsCode"));
                    row++;
                    // The loop ends at EoF, so when no lines match, the grid stays empty.
                    _query.MoveNext();
                }

                AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }
    }
}
