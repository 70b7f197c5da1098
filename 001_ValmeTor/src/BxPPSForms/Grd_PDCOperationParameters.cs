/*
 * Shows the parameter values recorded for a PDC booking in a read-only grid placed on
 * Frm_PDCAdministration. FillGrid writes each parameter row and, through two lookups per row, adds
 * the parameter name from the production order operation parameter and the name of its parameter
 * type. Those two values go into grid columns declared from other data tables in
 * InitializeComponent. The hidden Code column carries the UDF key, and UDF values are loaded after
 * the rows are pushed into the grid.
 */
namespace ValmeTor.BxPPSForms
{
    /// <summary>
    ///		Die Klasse Grd_PDCOperationParameters stellt die Funktionalität des Grids 
    ///     Grd_PDCOperationParameters zur Verfügung.
    /// </summary>
    /// <remarks>
    ///		Datenquelle: BxPPSDataSets.BxPPSDataSet.PDCOperationParameters
    /// </remarks>
    public class Grd_PDCOperationParameters : BxLib.BxGridDA
    {
        #region Const
        /// <summary>
        ///     Liefert die UID des Grids
        /// </summary>
        public const string GRIDUID = "GRDPDCPAR";
        #endregion

        #region Properties
        /// <summary>
        ///     Liefert (gecastet) die Referenz auf die Anwendung
        /// </summary>
        protected new ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <summary>
        ///     Liefert (gecastet) die Referenz auf das Formular
        /// </summary>
        protected new Frm_PDCAdministration ContainerForm { get { return (Frm_PDCAdministration)base.ContainerForm; } }

        /// <summary>
        ///     Entscheidet, ob das Grid für UDFs vorbereitet werden soll.
        /// </summary>
        protected override bool UseUDF
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        ///     Enthält das für UDFs vorgesehene Datenbank-Objekt, auf dem das SAP-Objekt Code liegt.
        /// </summary>
        protected override System.Data.DataTable UDFDataTable
        {
            get
            {
                return BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters;
            }
        }

        /// <summary>
        ///     Enthält das für UDFs vorgesehene Datenbank-Feld, in dem der Value des UDFs steht.
        /// </summary>
        protected override System.Data.DataColumn UDFPrimaryKeyDataColumn
        {
            get
            {
                // Code is the key field for UDF values; it is kept in a hidden column.
                return BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.CodeColumn;
            }
        }
        #endregion

        #region Konstruktor/Destruktor
        public Grd_PDCOperationParameters(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLib.BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        ///     Stellt die Spalten über die Datentabelle zur Verfügung. Danach Aufruf von
        ///     InitializeComponent der Basisklasse.
        /// </summary>
        public override void InitializeComponent()
        {
            BxLib.BxGridColumn col1 = AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_None); ;
            col1.Editable = false;
            col1.Visible = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ManufacturingOperationParameters.ParameterNameColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.OperationParameterTypes.NameColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.ParameterValueColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.CommentColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            base.InitializeComponent();
        }
        #endregion

        #region DisableUDFColumns
        /// <summary>
        /// Makes every UDF column read-only, matching the standard columns.
        /// </summary>
        public void DisableUDFColumns()
        {
            foreach (BxLib.BxGridColumn c in myUDFColumns)
                c.Editable = false;
        }
        #endregion

        #region FillGrid
        public void FillGrid(BxPPSDataSets.BxPPSDataSet.PDCOperationParametersDataTable parameters)
        {
            Empty();
            AppendRows(parameters.Count);
            BxLib.SBODataTableDA dt = GetDataTableData();

            int row = 0;

            // The module is fetched once and reused for every lookup in the loop.
            BxPPSBLLModules.BxPPSBLLModule bllModule = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule();
            foreach (BxPPSDataSets.BxPPSDataSet.PDCOperationParametersRow parameter in parameters)
            {
                // Each parameter needs two lookups, first its operation parameter and then that
                // parameter's type, so 3 parameters cause 6 calls.
                BxPPSDataSets.BxPPSDataSet.ProductionOrderOperationParametersRow mp = bllModule.ProdOrderOperationParametersGetByKey(App.DBConnectionParams, parameter.ProdOrderOperParameterCode);
                BxPPSDataSets.BxPPSDataSet.OperationParameterTypesRow t = bllModule.OperationParameterTypeGetByKey(App.DBConnectionParams, mp.Type);
                // Code is converted to a string for the string column.
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.CodeColumn, parameter.Code.ToString());
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.ManufacturingOperationParameters.ParameterNameColumn, mp.ParameterName);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.OperationParameterTypes.NameColumn, t.Name);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.ParameterValueColumn, parameter.ParameterValue);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCOperationParameters.CommentColumn, parameter.Comment);
                row++;
            }

            // Pushes the buffered values into the grid; UDF values are then loaded for each
            // written row.
            SetDataTableData(dt);
            for (int i = 0; i < row; i++)
                LoadUDFDataFromDatabase(i);
            AutoResizeColumnsAndSetRowHeadersWidth();
        }
        #endregion
    }
}
