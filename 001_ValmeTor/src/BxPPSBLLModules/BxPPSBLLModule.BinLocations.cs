// Bin locations of the warehouses (the company's OBIN table).
using System.Data;
using BxDALInterfaces;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The bin location with the code, or null; system bins only when <paramref name="includeSystemBins"/>.</summary>
        public BxPPSDataSet.BinLocationsRow BinLocationGetByCode(BxDBConnectionParams dbParams, string binCode, bool includeSystemBins)
        {
            BxPPSDataSet.BinLocationsDataTable table = new BxPPSDataSet.BinLocationsDataTable();
            return First<BxPPSDataSet.BinLocationsRow>(Fill(dbParams, table, And(Q(table.BinLocationCodeSBOColumn) + " = @0", includeSystemBins ? null : Q(table.IsSystemBinSBOColumn) + " <> 'Y'"), null, binCode));
        }

        /// <summary>The bin location with the internal number, or null; system bins only when <paramref name="includeSystemBins"/>.</summary>
        public BxPPSDataSet.BinLocationsRow BinLocationGetByID(BxDBConnectionParams dbParams, int absEntry, bool includeSystemBins)
        {
            BxPPSDataSet.BinLocationsDataTable table = new BxPPSDataSet.BinLocationsDataTable();
            return First<BxPPSDataSet.BinLocationsRow>(Fill(dbParams, table, And(Q(table.InternalNumberSBOColumn) + " = @0", includeSystemBins ? null : Q(table.IsSystemBinSBOColumn) + " <> 'Y'"), null, absEntry));
        }

        /// <summary>The bin locations matching the WHERE text (all when none), by code.</summary>
        public DataTable BinLocationsQuery(BxDBConnectionParams dbParams, string where)
        {
            BxPPSDataSet.BinLocationsDataTable table = new BxPPSDataSet.BinLocationsDataTable();
            return Fill(dbParams, table, where, Q(table.BinLocationCodeSBOColumn));
        }
    }
}
