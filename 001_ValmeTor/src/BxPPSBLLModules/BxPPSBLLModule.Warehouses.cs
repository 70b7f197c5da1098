// Warehouses of the company and the business partner data read with them (linked customer of
// an outsourcing vendor).
using System;
using System.Data;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        public bool WarehousesExists(BxDBConnectionParams dbParams, string warehouseCode)
        {
            if (string.IsNullOrEmpty(warehouseCode))
                return false;
            BxPPSDataSet.WarehousesDataTable table = new BxPPSDataSet.WarehousesDataTable();
            return Convert.ToInt32(Scalar(dbParams, "SELECT COUNT(*) FROM " + Q(table) + " WHERE " + Q(table.WarehouseCodeSBOColumn) + " = @0", warehouseCode)) > 0;
        }

        /// <summary>The warehouses matching the WHERE text (all when empty), by code unless ordered otherwise.</summary>
        public BxPPSDataSet.WarehousesDataTable WarehousesQuery(BxDBConnectionParams dbParams, string where = null, string orderBy = null)
        {
            BxPPSDataSet.WarehousesDataTable table = new BxPPSDataSet.WarehousesDataTable();
            return Fill(dbParams, table, where, string.IsNullOrEmpty(orderBy) ? Q(table.WarehouseCodeSBOColumn) : orderBy);
        }

        /// <summary>The warehouses kept at the outsourcing partner (vendor).</summary>
        public BxPPSDataSet.WarehousesDataTable WarehousesQueryByOutsourcingPartnerCode(BxDBConnectionParams dbParams, string supplierCode)
        {
            BxPPSDataSet.WarehousesDataTable table = new BxPPSDataSet.WarehousesDataTable();
            return Fill(dbParams, table, Q(table.OutsourcingPartnerCodeColumn) + " = @0", Q(table.WarehouseCodeSBOColumn), supplierCode);
        }

        /// <summary>The warehouses whose stock counts in MRP (nettable; the drop-ship warehouses are not).</summary>
        public BxPPSDataSet.WarehousesDataTable WarehousesQueryNettableMRP(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.WarehousesDataTable table = new BxPPSDataSet.WarehousesDataTable();
            return Fill(dbParams, table, "COALESCE(" + Q(table.DropShipSBOColumn) + ", 'N') <> 'Y'", Q(table.WarehouseCodeSBOColumn));
        }

        /// <summary>The customer linked to the vendor (where the vendor's stock is sent), null when none.</summary>
        public string SupplierGetLinkedCustomerForVendor(BxDBConnectionParams dbParams, string supplierCode)
        {
            BxPPSDataSet.BusinessPartnersDataTable table = new BxPPSDataSet.BusinessPartnersDataTable();
            object value = Scalar(dbParams, "SELECT " + Q(table.LinkedCustomerColumn) + " FROM " + Q(table) + " WHERE " + Q(table.CardCodeSBOColumn) + " = @0", supplierCode);
            return value == null || value.ToString().Length == 0 ? null : value.ToString();
        }
    }
}
