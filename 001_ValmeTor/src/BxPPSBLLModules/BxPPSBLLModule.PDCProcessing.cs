// Shop floor data collection: the serial and batch numbers and material quantities booked
// before, looked up while a new booking is entered.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The serial and batch number rows of the bookings for the item and batch number.</summary>
        public BxPPSDataSet.PDCSerialBatchDataTable PDCSerialBatchQueryForPDCBookingCodesAndItemCodeAndBatchNumber(BxDBConnectionParams dbParams, IEnumerable<string> bookingCodes, string itemCode, string batchNumber)
        {
            BxPPSDataSet.PDCSerialBatchDataTable table = new BxPPSDataSet.PDCSerialBatchDataTable();
            return Fill(dbParams, table, And(Q(table.BookingCodeColumn) + " IN (@0)", Q(table.ItemCodeColumn) + " = @1", Q(table.SerialBatchNoColumn) + " = @2"),
                Q(table.BookingCodeColumn) + ", " + Q(table.CodeColumn), bookingCodes.Distinct().ToList(), itemCode, batchNumber);
        }

        /// <summary>Every booked row of the serial or batch number of the item (all bookings).</summary>
        public BxPPSDataSet.PDCSerialBatchDataTable SerialBatchNumberGetAllUsage(BxDBConnectionParams dbParams, string serialBatchNumber, string itemCode)
        {
            BxPPSDataSet.PDCSerialBatchDataTable table = new BxPPSDataSet.PDCSerialBatchDataTable();
            return Fill(dbParams, table, And(Q(table.SerialBatchNoColumn) + " = @0", Q(table.ItemCodeColumn) + " = @1"), Q(table.CodeColumn), serialBatchNumber, itemCode);
        }

        /// <summary>
        /// The material quantities booked for the material line by the bookings of the work center
        /// on the operation; the bookings that were undone only with <paramref name="includeUndone"/>.
        /// </summary>
        public BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesQueryByMaterialBxIDAndWorkCenterAndOperationID(BxDBConnectionParams dbParams, string materialBxID, string workCenter, string operationID, bool includeUndone)
        {
            BxPPSDataSet.PDCMaterialQuantitiesDataTable table = new BxPPSDataSet.PDCMaterialQuantitiesDataTable();
            return Fill(dbParams, table, And(Q(table.ProductionOrderMaterialLineIDColumn) + " = @0", Q(table.BookingCodeColumn) + " IN (" + BookingCodesOf(includeUndone) + ")"),
                Q(table.CodeColumn), materialBxID, workCenter, operationID);
        }

        /// <summary>The product quantities booked for the product line by the bookings of the work center on the operation (see the material quantities).</summary>
        public BxPPSDataSet.PDCProductQuantitiesDataTable PDCProductQuantitiesQueryByProductBxIDAndWorkCenterAndOperationID(BxDBConnectionParams dbParams, string productBxID, string workCenter, string operationID, bool includeUndone)
        {
            BxPPSDataSet.PDCProductQuantitiesDataTable table = new BxPPSDataSet.PDCProductQuantitiesDataTable();
            return Fill(dbParams, table, And(Q(table.ProductionOrderProductLineIDColumn) + " = @0", Q(table.BookingCodeColumn) + " IN (" + BookingCodesOf(includeUndone) + ")"),
                Q(table.CodeColumn), productBxID, workCenter, operationID);
        }

        /// <summary>A sub-query of the codes of the bookings of work center @1 on operation @2.</summary>
        private static string BookingCodesOf(bool includeUndone)
        {
            BxPPSDataSet.PDCBookingDataTable bookings = new BxPPSDataSet.PDCBookingDataTable();
            return "SELECT " + Q(bookings.CodeColumn) + " FROM " + Q(bookings) + " WHERE "
                + And(Q(bookings.WorkCenterColumn) + " = @1", Q(bookings.ProductionOrderOperationIDColumn) + " = @2", includeUndone ? null : NotUndone(bookings));
        }

        /// <summary>Whether the booking's materials or products include an item managed by serial or batch numbers.</summary>
        public bool PDCBookingContainsSerBatItem(BxDBConnectionParams dbParams, string bookingCode)
        {
            return PDCBookingContainsSerBatItem(dbParams, PDCMaterialQuantitiesQueryByBookingCode(dbParams, bookingCode), PDCProductQuantitiesQueryByBookingCode(dbParams, bookingCode));
        }

        /// <summary>Whether the material or product quantities include an item managed by serial or batch numbers.</summary>
        public bool PDCBookingContainsSerBatItem(BxDBConnectionParams dbParams, BxPPSDataSet.PDCMaterialQuantitiesDataTable materials, BxPPSDataSet.PDCProductQuantitiesDataTable products)
        {
            List<string> itemCodes = new List<string>();
            if (materials != null)
                itemCodes.AddRange(materials.Cast<BxPPSDataSet.PDCMaterialQuantitiesRow>().Where(r => r.RowState != DataRowState.Deleted && !r.IsNull(materials.MaterialCodeColumn)).Select(r => r.MaterialCode));
            if (products != null)
                itemCodes.AddRange(products.Cast<BxPPSDataSet.PDCProductQuantitiesRow>().Where(r => r.RowState != DataRowState.Deleted && !r.IsNull(products.ProductCodeColumn)).Select(r => r.ProductCode));
            if (itemCodes.Count == 0)
                return false;
            BxPPSDataSet.ItemsDataTable items = ItemsQueryByItemCodes(dbParams, itemCodes.Distinct());
            return items.Cast<BxPPSDataSet.ItemsRow>().Any(i => (!i.IsNull(items.ManageBatchNumbersSBOColumn) && i.ManageBatchNumbersSBO)
                || (!i.IsNull(items.ManageSerialNumbersSBOColumn) && i.ManageSerialNumbersSBO));
        }
        /// <summary>Every problem reason code of the shop floor bookings (the reason codes), by code.</summary>
        public BxPPSDataSet.ReasonCodesDataTable PDCProblemCodesQuery(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ReasonCodesDataTable table = new BxPPSDataSet.ReasonCodesDataTable();
            return Fill(dbParams, table, null, Q(table.CodeColumn));
        }
    }
}
