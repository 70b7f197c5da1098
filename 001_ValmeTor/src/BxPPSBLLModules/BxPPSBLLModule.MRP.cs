// MRP scenarios and the results of a run: order recommendations and the references from the
// recommendations and orders to the top (sales or production) order lines they serve.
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
        /// <summary>The MRP scenarios matching the WHERE text (all when none).</summary>
        public BxPPSDataSet.MRPScenarioDataTable MRPScenarioQuery(BxDBConnectionParams dbParams, string where = null)
        {
            BxPPSDataSet.MRPScenarioDataTable table = new BxPPSDataSet.MRPScenarioDataTable();
            return Fill(dbParams, table, where, Q(table.MRPScenarioCodeSBOColumn));
        }

        /// <summary>Removes the scenario's recommendations that are still open (not turned into documents).</summary>
        public void DeleteOpenRecommendations(BxDBConnectionParams dbParams, int scenarioID)
        {
            BxPPSDataSet.OrderRecommendationDataTable table = new BxPPSDataSet.OrderRecommendationDataTable();
            InTransaction(dbParams, tx => Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.ObjAbsSBOColumn) + " = @0 AND " + Q(table.StatusSBOColumn) + " = @1", scenarioID, "O"));
        }

        /// <summary>Adds the recommendation rows, <paramref name="rowsPerTransaction"/> rows to a transaction.</summary>
        public void OrderRecommendationTableInsertByIntervalN(BxDBConnectionParams dbParams, BxPPSDataSet.OrderRecommendationDataTable recommendations, int rowsPerTransaction)
        {
            List<DataRow> rows = recommendations.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList();
            int size = Math.Max(1, rowsPerTransaction);
            for (int start = 0; start < rows.Count; start += size)
            {
                BxPPSDataSet.OrderRecommendationDataTable batch = new BxPPSDataSet.OrderRecommendationDataTable();
                foreach (DataRow row in rows.Skip(start).Take(size))
                {
                    batch.ImportRow(row);
                    DataRow added = batch.Rows[batch.Rows.Count - 1];
                    added.AcceptChanges();
                    added.SetAdded();
                }
                InTransaction(dbParams, tx => Save(tx, batch));
            }
        }
    }
}

namespace ValmeTor.BusinessServiceFramework
{
    using BxPPSBLLModules;

    /// <summary>The add-on's business transactions on MRP scenarios, recommendations and top order references.</summary>
    public partial class BxPPSBusinessTransactions
    {
        private static BxPPSBLLModule Module(BxDBConnectionParams dbParams)
        {
            return BxPPS_BLL.BxPPS_BLLModulesManager.Get(dbParams).GetBLLModule();
        }

        public BxPPSDataSet.MRPScenarioRow MRPScenario_GetByScenarioCode(BxDBConnectionParams dbParams, string scenarioCode)
        {
            BxPPSDataSet.MRPScenarioDataTable table = Module(dbParams).MRPScenarioQuery(dbParams, BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn, scenarioCode));
            return table.Count == 0 ? null : table[0];
        }

        public BxPPSDataSet.MRPScenarioRow MRPScenario_GetByAbsoluteEntry(BxDBConnectionParams dbParams, int absoluteEntry)
        {
            BxPPSDataSet.MRPScenarioDataTable table = Module(dbParams).MRPScenarioQuery(dbParams, BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.AbsoluteEntrySBOColumn, absoluteEntry));
            return table.Count == 0 ? null : table[0];
        }

        /// <summary>The scenario's recommendations; closed ones (turned into documents) only with <paramref name="includeClosed"/>.</summary>
        public BxPPSDataSet.OrderRecommendationDataTable OrderRecommendations_QueryByScenario(BxDBConnectionParams dbParams, int scenarioAbsoluteEntry, bool includeClosed)
        {
            BxPPSDataSet.OrderRecommendationDataTable table = new BxPPSDataSet.OrderRecommendationDataTable();
            string where = BxCoreUtility.QDBColumnName(table.ObjAbsSBOColumn) + " = @0" + (includeClosed ? "" : " AND " + BxCoreUtility.QDBColumnName(table.StatusSBOColumn) + " = @1");
            return Module(dbParams).FillWhere(dbParams, table, where, BxCoreUtility.QDBColumnName(table.DocEntrySBOColumn), scenarioAbsoluteEntry, "O");
        }

        /// <summary>The top order line references of the MTO scenario.</summary>
        public BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable SOLReferences_QueryByMRPScenario(BxDBConnectionParams dbParams, string scenarioCode)
        {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            return WithMTOOrderTypes(Module(dbParams).FillWhere(dbParams, table, BxCoreUtility.QDBColumnName(table.MTOScenarioColumn) + " = @0", BxCoreUtility.QDBColumnName(table.CodeColumn), scenarioCode));
        }

        /// <summary>True when top order line references were made for the scenario (it is an MTO scenario).</summary>
        public bool SOLReferences_ExistsForScenario(BxDBConnectionParams dbParams, int scenarioAbsoluteEntry)
        {
            BxPPSDataSet.MRPScenarioRow scenario = MRPScenario_GetByAbsoluteEntry(dbParams, scenarioAbsoluteEntry);
            return scenario != null && SOLReferences_QueryByMRPScenario(dbParams, scenario.MRPScenarioCodeSBO).Count > 0;
        }

        /// <summary>Stores the new top order line references (rows read and changed, as the rework order's copies, are stored as new ones).</summary>
        public void SOLReferences_Create(BxDBConnectionParams dbParams, BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references)
        {
            foreach (DataRow copy in references.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Modified).ToList())
            {
                copy.AcceptChanges();
                copy.SetAdded();
                copy["Code"] = copy["Name"] = BxPPSBLLModule.TEMP_CODE;
            }
            Module(dbParams).SaveAll(dbParams, references);
        }
    }
}
