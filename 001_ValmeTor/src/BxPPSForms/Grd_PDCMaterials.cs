/*
 * Shows the material quantities of a PDC booking in a read-only grid placed on
 * Frm_PDCAdministration. FillGrid writes one row per material row without a row limit, then loads
 * UDF values for each written row. The Code column is hidden but still filled, because it is the
 * UDF key. A link on the used quantity opens the serial/batch form for the booking currently
 * selected on the container form and the clicked material line. A link on the bin location opens
 * the bin location form through a menu item.
 */
namespace ValmeTor.BxPPSForms
{
    /// <summary>
    ///		Die Klasse Grd_PDCMaterials stellt die Funktionalität des Grids 
    ///     Grd_PDCMaterials zur Verfügung.
    /// </summary>
    /// <remarks>
    ///		Datenquelle: BxPPSDataSets.BxPPSDataSet.PDCMaterialQuantities
    /// </remarks>
    public class Grd_PDCMaterials : BxLib.BxGridDA
    {
        #region Const
        /// <summary>
        ///     Liefert die UID des Grids
        /// </summary>
        public const string GRIDUID = "GRDPDCMAT";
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
                return BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities;
            }
        }

        /// <summary>
        ///     Enthält das für UDFs vorgesehene Datenbank-Feld, in dem der Value des UDFs steht.
        /// </summary>
        protected override System.Data.DataColumn UDFPrimaryKeyDataColumn
        {
            get
            {
                // The hidden Code column is the key field for UDF values.
                return BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.CodeColumn;
            }
        }
        #endregion

        #region Konstruktor/Destruktor
        public Grd_PDCMaterials(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLib.BxLayoutConditions layoutConditions, int rows)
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
            BxLib.BxGridColumn col1 = AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_None); ;
            col1.Editable = false;
            col1.Visible = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.ProductionOrderMaterialLineIDColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialTypeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.UsedQuantityColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.BinLocationNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            Column(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialTypeColumn).ComboDisplayDescription = true;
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
        public void FillGrid(BxPPSDataSets.BxPPSDataSet.PDCMaterialQuantitiesDataTable materials)
        {
            // Clears the grid and adds exactly one row for each material row before writing
            // values.
            Empty();
            AppendRows(materials.Count);
            BxLib.SBODataTableDA dt = GetDataTableData();

            int row = 0;

            foreach (BxPPSDataSets.BxPPSDataSet.PDCMaterialQuantitiesRow material in materials)
            {
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.CodeColumn, material.Code);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.ProductionOrderMaterialLineIDColumn, material.ProductionOrderMaterialLineID);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialCodeColumn, material.MaterialCode);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialNameTransColumn, material.MaterialNameTrans);
                // Material type is stored as an int; the ValidValues assigned after the loop let
                // the combo show descriptions.
                dt.SetValueInt(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialTypeColumn, BxPPSDataSets.BxPPSDataSet.VVBOMRowType.ToInt(material.MaterialType));
                dt.SetValueDecimal(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.UsedQuantityColumn, material.UsedQuantity);
                dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.BinLocationNameTransColumn, material.BinLocationNameTrans);
                row++;
            }
            Column(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialTypeColumn).ValidValues = BxPPSDataSets.BxPPSDataSet.VVBOMRowType.Me;
            // Pushes the buffered values into the grid before UDF values are loaded for rows 0 to
            // row minus 1.
            SetDataTableData(dt);
            for (int i = 0; i < row; i++)
                LoadUDFDataFromDatabase(i);
            AutoResizeColumnsAndSetRowHeadersWidth();
        }
        #endregion

        #region ItemEvent_MatrixLinkPressed
        /// <summary>
        ///     Handelt das vom Grid gefeuerte Ereignis 'LinkPressed' ab.
        /// </summary>
        /// <param name="eventData">enthält Daten des ausgelösten Ereignisses.</param>
        /// <param name="bubbleEvent">wird auf false gesetzt, wenn das Ereignis bearbeitet wurde.</param>
        public override void ItemEvent_MatrixLinkPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
        {
            // The base handler runs first; the branches act only before the action and set
            // bubbleEvent to false so the default link is not followed.
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.UsedQuantityColumn))
                {
                    bubbleEvent.Value = false;
                    string materialCode = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.MaterialCodeColumn, eventData.Row);
                    string materialLineID = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.ProductionOrderMaterialLineIDColumn, eventData.Row);
                    BxPPSDataSets.BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, materialCode);
                    // The booking code comes from the container form's current booking selection,
                    // so the form opened depends on which booking is selected there, together with
                    // the clicked row's material line ID.
                    App.ServiceManager.UIFactory.NewFrm_PDCAdministrationSerialBatch(ContainerForm.GetSelectedBookingCode(), true, materialLineID);
                }
                else if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.BinLocationNameTransColumn))
                {
                    bubbleEvent.Value = false;
                    string binLocationName = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCMaterialQuantities.BinLocationNameTransColumn, eventData.Row);
                    // The name must be in the PostOffice before the menu item opens the bin
                    // location form that reads it.
                    App.ServiceManager.PostOffice.BinLocation_BinLocationToDisplayWhenBLFormOpened = binLocationName;
                    App.ActivateMenuItem("1611"/*Lagerplatzstämme*/);
                }
            }
        }
        #endregion
    }
}
