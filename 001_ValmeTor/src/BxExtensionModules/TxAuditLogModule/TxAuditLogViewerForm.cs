/*
 * Shows one add-on's audit log in a read-only grid, newest entry first. InitializeComponent needs
 * myAddOnID, which PreInitialize takes from the instance parameter. Before querying, it ensures
 * the log table exists and doubles any single quotes in the ID.
 */
using BxLib;
using SAPbouiCOM;

namespace BxExtensionModules.TxAuditLogModule
{
    /// <summary>Lists the add-on's audit log, newest entry first, in a read-only grid.</summary>
    public class TxAuditLogViewerForm : BxFormUI
    {
        public const string FORM_TYPE_CODE = "TXAUDLOG";
        public const string UID_Grid = "TXAUDGRD";

        private string myAddOnID;

        public TxAuditLogViewerForm(BxApplication app, string addOnID)
            : base(app, BxFormBorderStyle.fbs_Sizable, FORM_TYPE_CODE, BxPPSLocalization.L.MNU_AuditLogView + " - " + addOnID, 800, 500, 1, null, addOnID)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            myAddOnID = (string)instanceParam;
        }

        public override void InitializeComponent()
        {
            SAPbouiCOM.Item item = AddSBOItem(UID_Grid, BoFormItemTypes.it_GRID);
            item.Left = 5;
            item.Top = 5;
            item.Width = SBOForm.ClientWidth - 10;
            item.Height = SBOForm.ClientHeight - 40;
            Grid grid = (Grid)item.Specific;
            if (!CreatedFromSRFFile)
                grid.DataTable = SBOForm.DataSources.DataTables.Add(UID_Grid);
            TxAuditLogModule.EnsureLogTable(App.DBConnectionParams);
            grid.DataTable.ExecuteQuery("SELECT [LogDate], [UserCode], [TableName], [Action], [KeyValue], [Details] FROM [" + TxAuditLogModule.AUDITLOGTABLE +
                "] WHERE [AddOnID] = '" + myAddOnID.Replace("'", "''") + "' ORDER BY [LogDate] DESC");
            foreach (GridColumn column in grid.Columns)
                column.Editable = false;
            AddCancelButton();
            base.InitializeComponent();
        }
    }
}
