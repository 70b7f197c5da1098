// Writing a production order back to the client's document through the DI API: its dates,
// quantity, warehouse and release, the add-on's fields of the order and of its lines.
using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>Sets the add-on's fields (U_...) of a document row from the object's values as the data set's row holds them.</summary>
        private static void SetUserFields(SAPbobsCOM.UserFields userFields, DataRow row)
        {
            SAPbobsCOM.Fields fields = userFields.Fields;
            for (int i = 0; i < fields.Count; i++)
            {
                SAPbobsCOM.Field field = fields.Item(i);
                DataColumn column = row.Table.Columns.Cast<DataColumn>().FirstOrDefault(c => !BxCoreUtility.IsTransientColumn(c) && string.Equals(c.DBColumnName(), field.Name, StringComparison.OrdinalIgnoreCase));
                if (column == null)
                    continue;
                object value = BxADONETTransaction.ToDB(column, row[column]);
                if (value != DBNull.Value)
                    field.Value = value;
            }
        }

        /// <summary>
        /// Writes the order (due and start date, planned quantity, warehouse, a release, the add-on's fields)
        /// and the add-on's fields of its lines through the DI API, then calls <paramref name="onUpdate"/>.
        /// An error of the DI API is thrown with its code and text.
        /// </summary>
        public void ProdOrderUpdateWithProdOrderLines(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool isDI, OnProductionOrderUpdate onUpdate, object userData)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            try
            {
                if (!document.GetByKey(prodOrder.AbsoluteEntrySBO))
                    throw new Exception("Production order " + prodOrder.AbsoluteEntrySBO + " not found");
                BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
                BxPPSDataSet.ProductionOrdersRow orderRow = orders.NewProductionOrdersRow();
                prodOrder.SaveToDataRow(orderRow);
                if (!BxCoreUtility.IsEmpty(prodOrder.DueDateSBO))
                    document.DueDate = prodOrder.DueDateSBO;
                if (!BxCoreUtility.IsEmpty(prodOrder.StartDateSBO))
                    document.StartDate = prodOrder.StartDateSBO;
                if (prodOrder.PlannedQuantitySBO > 0)
                    document.PlannedQuantity = (double)prodOrder.PlannedQuantitySBO;
                if (!string.IsNullOrEmpty(prodOrder.WarehouseSBO))
                    document.Warehouse = prodOrder.WarehouseSBO;
                if (prodOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                    document.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
                SetUserFields(document.UserFields, orderRow);
                if (prodOrder.ProductionOrders_Lines != null)
                {
                    BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
                    for (int i = 0; i < document.Lines.Count; i++)
                    {
                        document.Lines.SetCurrentLine(i);
                        BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = prodOrder.ProductionOrders_Lines.FirstOrDefault(l => l.LineNumberSBO == document.Lines.LineNumber);
                        if (line == null)
                            continue;
                        BxPPSDataSet.ProductionOrders_LinesRow lineRow = lines.NewProductionOrders_LinesRow();
                        line.SaveToDataRow(lineRow);
                        SetUserFields(document.Lines.UserFields, lineRow);
                    }
                }
                if (document.Update() != 0)
                {
                    int code;
                    string text;
                    company.GetLastError(out code, out text);
                    throw new Exception(code + " - " + text);
                }
            }
            finally
            {
                if (Marshal.IsComObject(document))
                    Marshal.FinalReleaseComObject(document);
            }
            if (onUpdate != null)
                onUpdate(prodOrder, isDI, userData);
        }
    }
}
