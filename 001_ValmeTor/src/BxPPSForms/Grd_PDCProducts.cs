/*
 * Shows the product quantities of a PDC booking in a read-only grid, with user-defined fields held
 * in the PDCProductQuantities table and keyed by its Code column. FillGrid clears the grid, adds
 * one row per input row, writes the values into the grid's data table, sets the product type valid
 * values, then loads each row's user-defined fields and resizes the columns. Link clicks on the
 * quantity columns open the serial/batch form for the booking selected in the parent form and the
 * clicked product line, while a bin location link stores the value in the PostOffice and activates
 * a menu item.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BxPPSForms
{
    public class Grd_PDCProducts : BxGridDA
    {
        public const string GRIDUID = "GRDPDCPROD";

        protected new ValmeTor App { get { return (ValmeTor)base.App; } }

        protected new Frm_PDCAdministration ContainerForm { get { return (Frm_PDCAdministration)base.ContainerForm; } }

        /// <summary>
        /// User-defined fields come from PDCProductQuantities rows matched by Code.
        /// </summary>
        protected override bool UseUDF { get { return true; } }
        protected override System.Data.DataTable UDFDataTable { get { return BxPPSDataSet.Me.PDCProductQuantities; } }
        protected override System.Data.DataColumn UDFPrimaryKeyDataColumn { get { return BxPPSDataSet.Me.PDCProductQuantities.CodeColumn; } }

        public Grd_PDCProducts(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }

        public override void InitializeComponent()
        {
            BxGridColumn codeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            codeColumn.Editable = false;
            codeColumn.Visible = false;

            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductionOrderProductLineIDColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductTypeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.CompletedQuantityColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.RejectedQuantityColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.BinLocationNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;

            Column(BxPPSDataSet.Me.PDCProductQuantities.ProductTypeColumn).ComboDisplayDescription = true;
            
            base.InitializeComponent();
        }

        public void DisableUDFColumns()
        {
            // Locks the user-defined columns kept by the base grid, so every column is read-only.
            foreach (BxGridColumn c in myUDFColumns)
                c.Editable = false;
        }

        public void FillGrid(BxPPSDataSet.PDCProductQuantitiesDataTable materials)
        {
            // Rows are cleared and then one is added per input row, so indexes 0 to Count-1 line
            // up with the enumeration below; an empty table leaves the grid empty.
            Empty();
            AppendRows(materials.Count);
            SBODataTableDA data = GetDataTableData();

            int count = 0;
            foreach (BxPPSDataSet.PDCProductQuantitiesRow r in materials)
            {
                data.SetValueString(count, BxPPSDataSet.Me.PDCProductQuantities.CodeColumn, r.Code);
                data.SetValueString(count, BxPPSDataSet.Me.PDCProductQuantities.ProductionOrderProductLineIDColumn, r.ProductionOrderProductLineID);
                data.SetValueString(count, BxPPSDataSet.Me.PDCProductQuantities.ProductCodeColumn, r.ProductCode);
                data.SetValueString(count, BxPPSDataSet.Me.PDCProductQuantities.ProductNameTransColumn, r.ProductNameTrans);
                // The product type enum is stored as an int so the combo can show its description.
                data.SetValueInt(count, BxPPSDataSet.Me.PDCProductQuantities.ProductTypeColumn, BxPPSDataSet.VVProductType.ToInt(r.ProductType));
                data.SetValueDecimal(count, BxPPSDataSet.Me.PDCProductQuantities.CompletedQuantityColumn, r.CompletedQuantity);
                data.SetValueDecimal(count, BxPPSDataSet.Me.PDCProductQuantities.RejectedQuantityColumn, r.RejectedQuantity);
                data.SetValueString(count, BxPPSDataSet.Me.PDCProductQuantities.BinLocationNameTransColumn, r.BinLocationNameTrans);

                count++;
            }

            Column(BxPPSDataSet.Me.PDCProductQuantities.ProductTypeColumn).ValidValues = BxPPSDataSet.VVProductType.Me; ;
            // User-defined values are loaded row by row once the data table is set, over the count
            // of rows written.
            SetDataTableData(data);
            for (int i = 0; i < count; i++)
                LoadUDFDataFromDatabase(i);

            AutoResizeColumnsAndSetRowHeadersWidth();
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

            // Only before-action clicks are handled; setting bubbleEvent to false stops the
            // default link behaviour for these columns.
            if (eventData.BeforeAction)
            {                
                if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCProductQuantities.CompletedQuantityColumn) ||
                    eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCProductQuantities.RejectedQuantityColumn))
                {
                    bubbleEvent.Value = false;
                    
                    string productCode = GetValueString(BxPPSDataSet.Me.PDCProductQuantities.ProductCodeColumn, eventData.Row);
                    
                    string ppoProductLine = GetValueString(BxPPSDataSet.Me.PDCProductQuantities.ProductionOrderProductLineIDColumn, eventData.Row);
                    BxPPSDataSet.ItemsRow itemsCtd = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, productCode);

                    // The serial/batch form gets the booking currently selected in the parent form
                    // and the clicked row's product line.
                    App.ServiceManager.UIFactory.NewFrm_PDCAdministrationSerialBatch(ContainerForm.GetSelectedBookingCode(), false, ppoProductLine);
                }
                else
                    if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCProductQuantities.BinLocationNameTransColumn))
                    {
                        bubbleEvent.Value = false;
                        string binLocationCode = GetValueString(BxPPSDataSet.Me.PDCProductQuantities.BinLocationNameTransColumn, eventData.Row);
                        // The clicked row's bin location value is stored in the shared PostOffice
                        // before the menu item is activated.
                        App.ServiceManager.PostOffice.BinLocation_BinLocationToDisplayWhenBLFormOpened = binLocationCode;
                        App.ActivateMenuItem("1611");
                    }
            }
        }
    }
}
