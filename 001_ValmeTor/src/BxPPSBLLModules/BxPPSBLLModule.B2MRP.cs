// MRP scenarios of the client (OMRP, its warehouses MRP1 and restricted documents MRP4), MTO
// scenarios, and the numbers and states of order recommendations.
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
        /// <summary>Writes the add-on's "use BX MRP" flag of the scenario (the client's form does not keep it when it saves).</summary>
        public void MRPScenario_Update(BxDBConnectionParams dbParams, string scenarioCode, bool useBXMRP)
        {
            BxPPSDataSet.MRPScenarioDataTable t = new BxPPSDataSet.MRPScenarioDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(t) + " SET " + Q(t.BXMRPColumn) + " = @1 WHERE " + Q(t.MRPScenarioCodeSBOColumn) + " = @0", scenarioCode, useBXMRP));
        }

        /// <summary>True when the scenario (by absolute entry) plans up to the items' minimum inventory level.</summary>
        public bool MRPScenarioIsMinimumInventoryLevel882(BxDBConnectionParams dbParams, int absoluteEntry)
        {
            BxPPSDataSet.MRPScenarioDataTable t = new BxPPSDataSet.MRPScenarioDataTable();
            return Convert.ToString(Scalar(dbParams, "SELECT " + Q(t.MinimumStockLevelSBOColumn) + " FROM " + Q(t) + " WHERE " + Q(t.AbsoluteEntrySBOColumn) + " = @0", absoluteEntry)) == "Y";
        }

        /// <summary>The items the scenario plans: those from..to of its item group and item property, as the scenario sets them.</summary>
        public List<string> MRPScenarioItemsQuery882(BxDBConnectionParams dbParams, int absoluteEntry)
        {
            BxPPSDataSet.MRPScenarioDataTable scenarios = new BxPPSDataSet.MRPScenarioDataTable();
            BxPPSDataSet.MRPScenarioRow scenario = First<BxPPSDataSet.MRPScenarioRow>(Fill(dbParams, scenarios, Q(scenarios.AbsoluteEntrySBOColumn) + " = @0", null, absoluteEntry));
            if (scenario == null)
                return new List<string>();
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            string from = scenario.IsItemsCodesFromSBONull() ? "" : scenario.ItemsCodesFromSBO, to = scenario.IsItemsCodesToSBONull() ? "" : scenario.ItemsCodesToSBO;
            int group = scenario.IsItemsGroupsSBONull() ? 0 : Convert.ToInt32(scenario.ItemsGroupsSBO);
            // the client keeps the property filter as a string of flags (MRPParameters reads it); empty or not a number, no property here
            int property;
            if (scenario.IsItmQryGrpSBONull() || !int.TryParse(scenario.ItmQryGrpSBO, out property))
                property = 0;
            Fill(dbParams, items, And(from.Length == 0 ? null : Q(items.ItemCodeSBOColumn) + " >= @0", to.Length == 0 ? null : Q(items.ItemCodeSBOColumn) + " <= @1",
                group > 0 ? Q(items.ItemsGroupCodeSBOColumn) + " = @2" : null, property > 0 && property <= 64 ? "\"QryGroup" + property + "\" = 'Y'" : null), Q(items.ItemCodeSBOColumn), from, to, group);
            return items.Cast<BxPPSDataSet.ItemsRow>().Select(i => i.ItemCodeSBO).ToList();
        }

        /// <summary>Puts the scenario's warehouses (MRP1) into the dictionaries of existing stock, demand and supply; the number of warehouses.</summary>
        public int MRPScenarioWarehousesQuery882(BxDBConnectionParams dbParams, int absoluteEntry, Dictionary<string, string> existing, Dictionary<string, string> demand, Dictionary<string, string> supply)
        {
            int count = 0;
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                foreach (DataRow row in tx.Query("SELECT \"WhsCode\" FROM \"MRP1\" WHERE \"AbsEntry\" = @a", "@a", absoluteEntry).Rows)
                {
                    string warehouse = Convert.ToString(row[0]);
                    existing[warehouse] = demand[warehouse] = supply[warehouse] = warehouse;
                    count++;
                }
                tx.Commit();
            }
            return count;
        }

        /// <summary>The documents the scenario is restricted to (MRP4), by object type (17 sales orders, 202 production orders...); none when the company has no such table.</summary>
        public BxDictionary<int, List<int>> RestrictedDocumentsForMRPScenarioFrom882(int scenarioID)
        {
            BxDictionary<int, List<int>> result = new BxDictionary<int, List<int>>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, DBConnectionParams))
            {
                if (Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'MRP4'")) > 0)
                    foreach (DataRow row in tx.Query("SELECT \"ObjType\", \"DocEntry\" FROM \"MRP4\" WHERE \"AbsEntry\" = @a", "@a", scenarioID).Rows)
                    {
                        int type = Convert.ToInt32(row[0]);
                        if (!result.ContainsKey(type))
                            result[type] = new List<int>();
                        result[type].Add(Convert.ToInt32(row[1]));
                    }
                tx.Commit();
            }
            return result;
        }

        /// <summary>The MTO scenarios of the order references matching both WHERE texts (as given), once each, in order.</summary>
        public DataTable MTOScenariosQueryForCode(BxDBConnectionParams dbParams, string where, string where2)
        {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable t = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            Fill(dbParams, t, And(where, where2, Q(t.MTOScenarioColumn) + " IS NOT NULL"), Q(t.MTOScenarioColumn));
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable scenarios = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in t.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().GroupBy(r => r.MTOScenario).Select(g => g.First()))
                scenarios.ImportRow(row);
            return scenarios;
        }

        /// <summary>The MTO scenarios ordered by the earliest due date of their production orders (scenarios without orders last, in the given order).</summary>
        public List<string> OrderScenariosByDueDate(BxDBConnectionParams dbParams, List<string> scenarios)
        {
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            Dictionary<string, DateTime> due = new Dictionary<string, DateTime>();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                string sql = Bind("SELECT " + Q(orders.MTOScenarioColumn) + ", MIN(" + Q(orders.DueDateSBOColumn) + ") FROM " + Q(orders) + " WHERE " + Q(orders.MTOScenarioColumn) + " IN (@0) GROUP BY "
                    + Q(orders.MTOScenarioColumn), new object[] { scenarios }, values);
                foreach (DataRow row in tx.Query(sql, Pairs(values)).Rows)
                    if (!row.IsNull(1))
                        due[Convert.ToString(row[0])] = Convert.ToDateTime(row[1]);
                tx.Commit();
            }
            return scenarios.Select((s, i) => new { s, i }).OrderBy(x => due.ContainsKey(x.s) ? due[x.s] : DateTime.MaxValue).ThenBy(x => x.i).Select(x => x.s).ToList();
        }

        /// <summary>Marks the order recommendations (by document entry) as done ("D") once their documents were created.</summary>
        public void OrderRecommendationUpdateStatusToDelete(BxDBConnectionParams dbParams, List<int> docEntries)
        {
            if (docEntries.Count == 0)
                return;
            BxPPSDataSet.OrderRecommendationDataTable t = new BxPPSDataSet.OrderRecommendationDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(t) + " SET " + Q(t.StatusSBOColumn) + " = 'D' WHERE " + Q(t.DocEntrySBOColumn) + " IN (@0)", docEntries));
        }

        /// <summary>Reserves a block of document entries for <paramref name="count"/> order recommendations: the first free entry and the block size.</summary>
        public void GetNextSBOSequenceNumberBlockForOrderRecommendations(BxDBConnectionParams dbParams, int count, out int startDocEntry, out int blockSize)
        {
            BxPPSDataSet.OrderRecommendationDataTable t = new BxPPSDataSet.OrderRecommendationDataTable();
            BxPPSDataSet.BXConfigDataTable c = new BxPPSDataSet.BXConfigDataTable();
            int start = 0;
            InTransaction(dbParams, tx =>
            {
                string key = "BXPORCMSEQ";
                object stored = Scalar(tx, "SELECT " + Q(c.ValueColumn) + " FROM " + Q(c) + " WHERE " + Q(c.CodeColumn) + " = @0 FOR UPDATE", key);
                int next = Math.Max(stored == null ? 1 : Convert.ToInt32(stored), Convert.ToInt32(Scalar(tx, "SELECT COALESCE(MAX(" + Q(t.DocEntrySBOColumn) + "), 0) + 1 FROM " + Q(t))));
                if (stored == null)
                    Execute(tx, "INSERT INTO " + Q(c) + " (" + Q(c.CodeColumn) + ", " + Q(c.NameColumn) + ", " + Q(c.ValueColumn) + ") VALUES (@0, @0, @1)", key, (next + count).ToString());
                else
                    Execute(tx, "UPDATE " + Q(c) + " SET " + Q(c.ValueColumn) + " = @1 WHERE " + Q(c.CodeColumn) + " = @0", key, (next + count).ToString());
                start = next;
            });
            startDocEntry = start;
            blockSize = count;
        }
    }
}
