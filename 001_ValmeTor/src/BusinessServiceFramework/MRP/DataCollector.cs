/*
 * Gathers the input for an MRP run from SAP Business One data. It first decides which items to
 * plan and how they depend on each other, then collects the demand and supply records for those
 * items. CollectItemList, or one of the special item-list collectors, fills a sorted item list, a
 * feature list and a DependencyGraph by walking bills of materials through the IMRPItemDBCache
 * and, when asked, the product-to-line links of planned or released production orders. It stores
 * the final list on mrpParameter.InitialItemListCollected. CollectResourcePlan then takes that
 * item list and, according to the MRPParameters flags, adds records from sales documents,
 * forecasts, production orders, purchase documents, stock and special top orders to one
 * MRPResourcePlanManager. CollectResourcePlan_ProductionOrders reads InitialItemListCollected and
 * adds production order line items to the item list it is given, so items must be collected before
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SAPbobsCOM;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSBLLModules.QueryParamClasses;
using BxPPSBLLModules.ApplicationClasses;
using BxPPSBLLModules.ApplicationClasses.MRP;
using BxPPSDataSets.DataObjects;
using BxPPS_BLL;
using BxDALforADONET;
using BxPPSLocalization;
using BxDALforADONET.TDBAdapters;
using ValmeTor.Configuration;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Holds only static collectors and constants. The public constructor sets nothing, so an
    /// instance carries no state; every method works only on what its caller passes in and on the
    /// item cache.
    /// </summary>
    public class DataCollector
    {
        /// <summary>
        /// Joins item codes in the recursion path built by
        /// CollectItemList_ExpandWithComponentsRecursive. The padded separator makes the path tests
        /// match whole codes only: a path " | AB" neither ends with " | A" nor contains " | A | ",
        /// so item A is not mistaken for AB.
        /// </summary>
        protected const string RECURSE_SEPARATOR = " | ";
        protected const bool SUPPORTNEGATIVESTOCK = true;
        /// <summary>
        /// Limit for the IN clause in CollectResourcePlan_Stock. With fewer listed items than this,
        /// only their warehouse rows are queried. At this count or more, all warehouse rows are
        /// read and filtered in memory against the item list.
        /// </summary>
        protected const int ITEMNO_MAXINCLAUSE_ITEMS = 1000;

        public DataCollector()
        {}

        /// <summary>
        /// Decides whether a cached item takes part in the run. A non-null ItemList decides alone:
        /// the item is included exactly when its code is listed, and no other test runs. Otherwise
        /// the item must use the MRP planning system. It must then pass, in this order, the code
        /// range, the optional Items check, the item group and the property filter. The first
        /// failed test returns false; an item passing all of them returns true.
        /// </summary>
        protected static bool CheckItemIncludable(MRPParameters mrpParameter, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item, bool checkAllItems)
        {
            string currentItemCode = item.ItemCodeSBO;

            if (mrpParameter.ItemList != null)
            {
                if (mrpParameter.ItemList.Contains(currentItemCode))
                    return true;
                else
                    return false;
            }
            else if (item.PlanningSystemSBO != BxPPSDataSet.VVPlanningSystemEnum.MRP)
            {
                return false;
            }

            // The range is checked only when both ends are set; with either end null, every code
            // passes this step. The comparison ignores case and uses the invariant culture. With
            // FromItem "A100" and ToItem "A200", the code "a150" passes. The code "B1" fails,
            // because "A200" compares below it.
            if (mrpParameter.FromItem != null && mrpParameter.ToItem != null)
            {
                if ((String.Compare(mrpParameter.FromItem, currentItemCode, true, System.Globalization.CultureInfo.InvariantCulture) > 0)
                    || (String.Compare(mrpParameter.ToItem, currentItemCode, true, System.Globalization.CultureInfo.InvariantCulture) < 0))
                {
                    return false;
                }

                // Items is consulted only inside a given range. With checkAllItems true, an item
                // within the range that is absent from Items is still excluded.
                if (checkAllItems)
                {
                    if (!mrpParameter.Items.Contains(currentItemCode))
                        return false;
                }
            }

            // A group of zero means no group filter. Any other value must equal the item's group
            // code exactly.
            if (mrpParameter.ItemGroup != 0)
            {
                int itemGroupCode = item.ItemsGroupCodeSBO;
                if (itemGroupCode != mrpParameter.ItemGroup)
                    return false;
            }

            // A null PropertyFilter skips this test. Otherwise the filter's own CheckItem decides
            // the last step.
            if (mrpParameter.PropertyFilter != null)
            {
                if (!mrpParameter.PropertyFilter.CheckItem(item))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the BOMs that directly contain itemCode to materialCodes, one level up only,
        /// keeping the flag value the cache returns for each. The cache's product-tree lookup by
        /// line item is cleared before the query. SortedList.Add is used, so a code already in
        /// materialCodes raises ArgumentException. When called from
        /// CollectItemList_ForOnlyMaterialAccount, the list holds only the start item at that
        /// point.
        /// </summary>
        private static void GetBOMParentsForItemOneLevel(string itemCode, SortedList<string, bool> materialCodes, IMRPItemDBCache dcache)
        {
            dcache.ClearProductTreeCodesByLineItemCodesCache();

            SortedList<string, bool> parentCodes = dcache.BOMsContainingItemCode(itemCode);

            foreach (KeyValuePair<string, bool> parentCode in parentCodes)
                materialCodes.Add(parentCode.Key, parentCode.Value);
        }

        /// <summary>
        /// Walks the BOM of itemcode depth first. For each component that counts as MRP-planned, it
        /// adds the component to materialCodes and adds an edge itemcode → component to the graph.
        /// An item without a BOM ends the walk. Only Material lines recurse; MaterialSelfIssue
        /// components are recorded, but their own BOMs are not opened here. A component is expanded
        /// only when it first enters materialCodes, which also ends cycles. For A → B → A, the
        /// caller has already listed A, so B's line back to A adds the edge but makes no further
        /// call. Operation lines add their resource-requirement features to featureList.
        /// </summary>
        private static void ProcessItemBOMRecursive(string itemcode, SortedList<string, bool> materialCodes, SortedList<string, string> featureList, DependencyGraph dependencyGraph, IMRPItemDBCache dcache, bool treatMTOFlagAsMRP)
        {
            if (!dcache.ItemHasBOM(itemcode))
                return;

            // The lines are copied into an array before the loop. Resource lines are skipped; the
            // switch ignores row types other than the three it names.
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow[] bomItems = dcache.GetBOMTreeWithExtendedData(itemcode).ProductTrees_Lines.ToArray();

            foreach (var line in bomItems)
            {
                if (line.TypeSBO == BxPPSDataSet.VVBOMItemTypeEnum.Resource)
                    continue; // a resource line (ITT1.Type 290) is no item to plan
                switch (line.RowType)
                {
                    case BxPPSDataSet.VVBOMRowTypeEnum.MaterialSelfIssue:
                        {
                            // The dependency edge is added even when the component was collected
                            // earlier. As a result, every parent that uses an item gets its own
                            // edge; only the materialCodes entry is guarded against duplicates.
                            if (CheckItemMRPInclude(line.ItemCodeSBO, dcache, treatMTOFlagAsMRP))
                            {
                                dependencyGraph.AddNodeDependency(itemcode, line.ItemCodeSBO);

                                if (!materialCodes.ContainsKey(line.ItemCodeSBO))
                                {
                                    materialCodes.Add(line.ItemCodeSBO, true);
                                }
                            }
                        }
                        break;

                    case BxPPSDataSet.VVBOMRowTypeEnum.Material:
                        {
                            if (CheckItemMRPInclude(line.ItemCodeSBO, dcache, treatMTOFlagAsMRP))
                            {
                                // Same edge rule as for self-issued material: the edge is added
                                // for every parent, whether or not the component was seen before.
                                dependencyGraph.AddNodeDependency(itemcode, line.ItemCodeSBO);

                                // This guard is what limits the recursion. A component reached
                                // through several BOMs is expanded only on its first visit, so its
                                // subtree is walked once per CollectItemList call.
                                if (!materialCodes.ContainsKey(line.ItemCodeSBO))
                                {
                                    materialCodes.Add(line.ItemCodeSBO, true);

                                    // we are processing a material, so look deeper into the offspring...
                                    ProcessItemBOMRecursive(line.ItemCodeSBO, materialCodes, featureList, dependencyGraph, dcache, treatMTOFlagAsMRP);
                                }
                            }
                        }
                        break;

                    case BxPPSDataSet.VVBOMRowTypeEnum.Operation:
                        // Operation lines contribute no items. They only contribute the features
                        // named in the operation's resource requirements.
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow feature in line.Operation.ResourceRequirements)
                        {
                            // Empty features are skipped, and each feature name is stored once,
                            // keyed and valued by itself. A second operation naming the same
                            // feature therefore changes nothing.
                            if (!BxCoreUtility.IsEmpty(feature.Feature) && !featureList.ContainsKey(feature.Feature))
                                featureList.Add(feature.Feature, feature.Feature);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Tells ProcessItemBOMRecursive whether a BOM component counts as MRP-planned. With
        /// treatMTOFlagAsMRP set, an item flagged for MTO planning counts whatever its planning
        /// system is. Otherwise, and for items without that flag, only a planning system of MRP
        /// makes it count.
        /// </summary>
        private static bool CheckItemMRPInclude(string itemcode, IMRPItemDBCache dcache, bool treatMTOFlagAsMRP)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow cached_item = dcache.GetItemRow(itemcode);

            if (treatMTOFlagAsMRP && cached_item.MTOPlanning)
                return true;

            return (cached_item.PlanningSystemSBO == BxPPSDataSets.BxPPSDataSet.VVPlanningSystemEnum.MRP);
        }

        /// <summary>
        /// Item list for a material account. It holds FromItem itself plus the BOMs that directly
        /// contain it, with no deeper expansion, no features and no dependency graph. The app
        /// parameter is not read here. FromItem must be set, because SortedList rejects a null key.
        /// </summary>
        public static void CollectItemList_ForOnlyMaterialAccount(BxIDIApplication app, MRPParameters mrpParameter, out SortedList<string, bool> materialCodes, IMRPItemDBCache dcache)
        {
            materialCodes = new SortedList<string, bool>();
            string itemCode = mrpParameter.FromItem;
            materialCodes.Add(itemCode, true);
            GetBOMParentsForItemOneLevel(itemCode, materialCodes, dcache);
        }

        /// <summary>
        /// Extends materialCodes and dgraph with the components that production orders actually
        /// use; these may differ from the current BOMs. The caller must set at least one of the two
        /// order flags, as CollectItemList does, because the status clause is placed inside
        /// parentheses in the WHERE. The query returns distinct pairs of order product (MainItem)
        /// and item-type order line (LineItem). These pairs become a map from parent to children,
        /// which the recursive walk then follows.
        /// </summary>
        public static void CollectItemList_ExpandWithComponents(BxIDIApplication app, SortedList<string, bool> materialCodes, DependencyGraph dgraph, IMRPItemDBCache dcache, MRPParameters mrpParameter)
        {
            string clausePO = "";

            // The planned flag adds a test for status "P" and the released flag a test for status
            // "R". With both flags set, the two tests are joined by OR, so orders in either status
            // match.
            if (mrpParameter.UseProductionOrderPlanned)
                clausePO += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, "P");

            if (mrpParameter.UseProductionOrderReleased)
            {
                if (clausePO.Length > 0)
                    clausePO += " OR ";

                clausePO += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, "R");
            }

            // Maps each order product to the distinct line items used by any matching order. A
            // product whose only line is itself still gets an entry, with an empty list.
            BxDictionary<string, List<string>> mainChildLinks = new BxDictionary<string, List<string>>();

            string querystringALL =
                "SELECT DISTINCT " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.ItemNoSBOColumn) + " as LineItem" +
                ", " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn) + " as MainItem " +
                " FROM " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + ", " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders_Lines) +
                " WHERE (" + clausePO + ")" +
                " AND " +
                BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders_Lines.DocumentAbsoluteEntrySBOColumn, BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn) +
                " AND " +
                BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders_Lines.ItemTypeSBOColumn, BxPPSDataSet.VVBOMItemType.ToInt(BxPPSDataSet.VVBOMItemTypeEnum.Item));

            // The join condition ties each line to its order through the document entry. Only
            // lines of the item type are returned, so resource and text lines never become
            // children.
            using (var recordset = new BxSQLRecordset(app, querystringALL))
            {
                while (!recordset.EoF)
                {
                    string parentCode = recordset.GetFieldString("MainItem");
                    string childCode = recordset.GetFieldString("LineItem");

                    if (!mainChildLinks.ContainsKey(parentCode))
                        mainChildLinks.Add(parentCode, new List<string>());
                    // Self-references are dropped, so a product listed as its own line does not
                    // trip the recursion check. Contains keeps each child only once per parent,
                    // even when many orders repeat it.
                    if (childCode != parentCode && !mainChildLinks[parentCode].Contains(childCode))
                        mainChildLinks[parentCode].Add(childCode);

                    recordset.MoveNext();
                }
            }

            // The keys are copied first because the walk adds new codes to materialCodes. Changing
            // a SortedList while enumerating its Keys throws InvalidOperationException. A null
            // parent and an empty path mark the top level, so no edge is added for these roots.
            List<string> materialsRun = new List<string>(materialCodes.Keys);
            CollectItemList_ExpandWithComponentsRecursive(null, materialsRun, "", dgraph, materialCodes, mainChildLinks, dcache);
        }

        /// <summary>
        /// Depth-first walk over the production-order links. For each code, it rejects a cycle and
        /// loads the item. If the item is not a resource and uses MRP planning, it adds the item to
        /// materialCodes and the graph, links it to its parent, and descends into its children with
        /// the path extended. Resources and non-MRP items are neither added nor descended into.
        /// Codes already in materialCodes are still descended into, so a shared component is walked
        /// once per distinct parent path.
        /// </summary>
        public static void CollectItemList_ExpandWithComponentsRecursive(string parentCode, List<string> materialsRun, string recursePath, DependencyGraph dependencyGraph, SortedList<string, bool> materialCodes, BxDictionary<string, List<string>> mainChildLinks, IMRPItemDBCache dcache)
        {
            foreach (string materialCode in materialsRun)
            {
                // Cycle test on the path string. With recursePath " | A | B", child B matches the
                // EndsWith test (" | B") and child A matches the Contains test (" | A | "). Either
                // match throws, with the whole path in the message.
                string recursePathSearchPre = RECURSE_SEPARATOR + materialCode + RECURSE_SEPARATOR;
                string recursePathSearchPost = RECURSE_SEPARATOR + materialCode;

                if (recursePath.EndsWith(recursePathSearchPost)
                    || recursePath.Contains(recursePathSearchPre))
                {
                    throw new Exception("Recursion in Item Dependencies (Production Order): " + recursePath);
                }

                // A code that the cache cannot supply ends the whole collection with an exception;
                // it is not skipped.
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow material = dcache.GetItemRow(materialCode);

                if (material == null)
                    throw new Exception(L.CannotFindOrLoadItemFormat(materialCode));

                if (material.ItemRole != BxPPSDataSet.VVItemRoleEnum.Resource)
                {
                    if (material.PlanningSystemSBO == BxPPSDataSet.VVPlanningSystemEnum.MRP)
                    {
                        if (!materialCodes.ContainsKey(materialCode))
                        {
                            materialCodes.Add(materialCode, true);
                        }

                        // Nodes are created on demand, so items found only through production
                        // orders still get a node before edges refer to them.
                        if (!dependencyGraph.Contains(materialCode))
                            dependencyGraph.AddNode(materialCode);

                        // eventuell noch nicht vorhandene item-abhängigkeiten verarbeiten
                        if (parentCode != null)
                            dependencyGraph.AddNodeDependency(parentCode, materialCode);


                        // in diesem material BOMs auftauchen?
                        if (mainChildLinks.ContainsKey(materialCode))
                        {
                            // The path grows by one code per level. From path " | A", descending
                            // into B gives " | A | B", which the test above then searches for B's
                            // children.
                            string newrecursePath = recursePath + RECURSE_SEPARATOR + materialCode;

                            CollectItemList_ExpandWithComponentsRecursive(materialCode, mainChildLinks[materialCode], newrecursePath, dependencyGraph, materialCodes, mainChildLinks, dcache);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the item list for a normal or a special-top-order run. Candidates are either
        /// mrpParameter.ItemList (special top order) or every non-resource item in the cache. Each
        /// candidate that passes CheckItemIncludable is added with a graph node, and its BOM is
        /// expanded. In normal runs using planned or released production orders, the
        /// production-order links are added next. Finally, the sorted codes are copied into
        /// mrpParameter.InitialItemListCollected, leaving out MTO items when SkipMTOFromNormalMRP
        /// is set on a normal run. All three out values are created here.
        /// </summary>
        public static void CollectItemList(BxIDIApplication app, MRPParameters mrpParameter, out SortedList<string, bool> materialCodes, out SortedList<string, string> featureList, out DependencyGraph dependencyGraph, IMRPItemDBCache dcache, bool treatMTOFlagAsMRP)
        {

            SortedList<string, bool> allItemCodes = new SortedList<string, bool>();
            if (mrpParameter.RunningMRPForSpecialTopOrder)
            {
                // SortedList.Add throws ArgumentException if ItemList repeats a code.
                foreach (string itemCode in mrpParameter.ItemList)
                    allItemCodes.Add(itemCode, true);
            }
            else
            {
                // get all items
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow cachedItem in dcache.GetItemRowCache().Values)
                {
                    // Resources are excluded here, and the ContainsKey check lets the cache hold
                    // an item code only once in the candidate list.
                    if (cachedItem.ItemRole != BxPPSDataSet.VVItemRoleEnum.Resource)
                    {
                        if (!allItemCodes.ContainsKey(cachedItem.ItemCodeSBO))
                        {
                            allItemCodes.Add(cachedItem.ItemCodeSBO, true);
                        }
                    }
                }
            }

            materialCodes = new SortedList<string, bool>();
            featureList = new SortedList<string, string>();
            dependencyGraph = new DependencyGraph();
            foreach (string itemCode in new List<String>(allItemCodes.Keys).ToArray())
            {
                // From database version 8.8 on, checkAllItems is true, so a ranged run also
                // requires the code in mrpParameter.Items. In special-top-order runs ItemList is
                // set, so CheckItemIncludable only tests list membership, which every candidate
                // from that list passes.
                if (!CheckItemIncludable(mrpParameter, dcache.GetItemRow(itemCode), app.DBConnectionParams.SBOVersion >= BxESBOVersion.v8_8))
                {
                    continue;
                }

                if (!materialCodes.ContainsKey(itemCode))
                    materialCodes.Add(itemCode, true);

                if (!dependencyGraph.Contains(itemCode))
                    dependencyGraph.AddNode(itemCode);

                // This runs for every included item, even one that an earlier BOM walk already
                // added. Each top-level item therefore contributes its own edges and features.
                ProcessItemBOMRecursive(itemCode, materialCodes, featureList, dependencyGraph, dcache, treatMTOFlagAsMRP);
            }

            // The production-order expansion is skipped for special top orders. It needs at least
            // one of the two order flags, which also keeps its status clause non-empty.
            if (!mrpParameter.RunningMRPForSpecialTopOrder && (mrpParameter.UseProductionOrderPlanned || mrpParameter.UseProductionOrderReleased))
            {
                CollectItemList_ExpandWithComponents(app, materialCodes, dependencyGraph, dcache, mrpParameter);
            }
			
            // this will later become the received itemslist in mrp-pool-runner
            mrpParameter.InitialItemListCollected = new string[materialCodes.Count];

            // count items...
            int counter = 0;
            // Keys come in SortedList order, so InitialItemListCollected is sorted by item code.
            // For example, five collected codes, two of them MTO items with SkipMTOFromNormalMRP
            // set on a normal run, leave counter at 3.
            for (int i = 0; i < materialCodes.Keys.Count; i++)
            {
                string itemCode = materialCodes.Keys[i];

                // we dont need to run over those items as the complete production order will not be planned when some of its lines cant be planned
                // they will be processed as different items but on the level where the MTO Flag is set
                if (!mrpParameter.RunningMRPForSpecialTopOrder && mrpParameter.SkipMTOFromNormalMRP && dcache.GetItemRow(itemCode).MTOPlanning)
                {
                    continue;
                }

                mrpParameter.InitialItemListCollected[counter++] = itemCode;
            }

            // copy all materials with code in it
            string[] temp = new string[counter];
            // Trims to the filled part. With counter 3, the first three slots are copied into a
            // new array of length 3, which replaces the oversized one.
            Array.Copy(mrpParameter.InitialItemListCollected, temp, counter);
            mrpParameter.InitialItemListCollected = temp;
        }

        // relative to scrap means - with all quanties
        public static void CollectResourcePlan_ARReserveInvoices(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            // Passes isSalesOrders false, so the shared reader uses the invoice header and line
            // tables and keeps only invoices flagged as reserve invoices.
            CollectResourcePlan_SalesOrdersOrARReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache, false);
        }
        public static void CollectResourcePlan_SalesOrders(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            // Passes isSalesOrders true, so the shared reader selects the order tables and, when
            // the configuration says so, only confirmed orders.
            CollectResourcePlan_SalesOrdersOrARReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache, true);
        }
        public static void CollectResourcePlan_SalesOrdersOrARReserveInvoices(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache, bool isSalesOrders)
        {
            // Fixes the purchase side off (isPurchaseOrders false, isPuO_OR_APInv false). The
            // combined reader therefore produces sales-side records of type
            // SResPlanSalesOrderLine.
            CollectResourcePlan_PurchaseOrdersOrAPReserveInvoices_OR_SalesOrdersOrARReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache, false, isSalesOrders, false);
        }

        /// <summary>
        /// Adds one SalesForecast record per row of the forecast chosen by SalesForecastAbsId, for
        /// listed items whose date lies in the run window. A value of zero means no forecast and
        /// returns before any query. Each record uses the item's default warehouse and sales unit,
        /// midnight as its time, MRPState 1 and the forecast's code.
        /// </summary>
        public static void CollectResourcePlan_SalesForecasts(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            if (mrpParameter.SalesForecastAbsId == 0)
                return;

            // Header and row tables are joined on AbsID. The chosen id is written into the SQL as
            // a quoted literal.
            string querystring =
                "SELECT " +
                "fcrow.ItemCode, " +
                "fcrow.Date, " +
                "fcrow.Quantity, " +
                "fcrow.LineID, " +
                "fcheader.AbsID, " +
				"fcheader.Code AS FCASTCODE " +
                " FROM " +
                "OFCT fcheader," +
                "FCT1 fcrow" +
                " WHERE " +
                "fcheader.AbsID = '" + mrpParameter.SalesForecastAbsId + "'" +
                " AND " +
                " fcheader.AbsID = fcrow.AbsID";

            BxSQLRecordset recordset = new BxSQLRecordset(app, querystring);

            while (!recordset.EoF)
            {
                string sitemcode = recordset.GetFieldString("ItemCode");

                // Rows for items outside the run's list are passed over without reading their
                // other fields.
                if (itemlist.ContainsKey(sitemcode))
                {
                    DateTime dateSO = recordset.GetFieldDate("Date");

                    // A row is kept when FromDate ≤ date ≤ ToDate and the date is no earlier than
                    // DateNow minus ConsumeDaysForward days. With DateNow on day 10 and
                    // ConsumeDaysForward 3, day 7 and later pass and day 6 is dropped, even when
                    // FromDate is earlier.
                    if (mrpParameter.FromDate <= dateSO && dateSO <= mrpParameter.ToDate && dateSO >= mrpParameter.DateNow.AddDays(-mrpParameter.ConsumeDaysForward))
                    {
                        decimal quantity = BxCoreUtility.DoubleToDecimal(recordset.GetFieldDouble("Quantity"));
                        int lineid = recordset.GetFieldInt("LineID");
                        int AbsID = recordset.GetFieldInt("AbsID");
						string forecastCode = recordset.GetFieldString("FCASTCODE");

                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow itemrow = dcache.GetItemRow(sitemcode);
                        string whsCode = itemrow.DefaultWarehouseSBO;

                        SResPlanSalesForecast resourceplan = new SResPlanSalesForecast();
                        string uomCode = itemrow.SalesUnitSBO;
                        // The true argument is the base-unit flag that the other collectors pass
                        // as false or read from the line. The quantity is the forecast row's
                        // quantity converted from double to decimal.
                        resourceplan.Initialize(sitemcode, BxPPSDataSet.VVMRPResourceTypeEnum.SalesForecast, AbsID, lineid, quantity, true, whsCode, uomCode, dateSO, new BxTime(0, 0), BxPPSDataSet.VVOrderOriginEnum.SalesForecast);
                        resourceplan.MRPState = 1;
						resourceplan.ForecastCode = forecastCode;
                        resPlanArray.Add(resourceplan);
                    }
                }

                recordset.MoveNext();
            }

            // The recordset is closed explicitly once all rows have been read.
            recordset.Close();
        }

        public static List<int> ExpandItemList_PlannedAndReleasedProductionOrdersContainingItems(BxIDIApplication app, string[] itemList, bool isRunningForMTO)
        {
            // Doc entries of planned or released production orders with at least one line item in
            // itemList.
            return ExpandItemList_XStateProductionOrdersContainingItems(app, true, true, itemList, isRunningForMTO);
        }
        public static List<int> ExpandItemList_ReleasedProductionOrdersContainingItems(BxIDIApplication app, string[] itemList, bool isRunningForMTO)
        {
            // The same lookup, restricted to released production orders.
            return ExpandItemList_XStateProductionOrdersContainingItems(app, false, true, itemList, isRunningForMTO);
        }
        /// <summary>
        /// Builds a status clause from the two flags (released "R", planned "P", joined by OR) and
        /// joins orders with their lines. With isRunningForMTO set, it keeps only orders whose
        /// manual planning column is "Y". Each order entry appears once in the result, even when
        /// several of its lines match. At least one flag must be true, as both wrappers ensure,
        /// because the clause sits inside parentheses.
        /// </summary>
        public static List<int> ExpandItemList_XStateProductionOrdersContainingItems(BxIDIApplication app, bool planned, bool released, string[] itemList, bool isRunningForMTO)
        {
            string clausePO = "";
            if (released)
                clausePO += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, "R");
            if (planned)
            {
                if (clausePO.Length > 0)
                    clausePO += " OR ";

                clausePO += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn, "P");
            }

            List<int> result = new List<int>();

            string querystring =
                "SELECT " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn) +
                ", " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.ItemNoSBOColumn) + " as LineItem" +
                ", " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn) + " as MainItem " +
                " FROM " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders) + ", " +
                BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders_Lines) +
                " WHERE " +
                BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders_Lines.DocumentAbsoluteEntrySBOColumn, BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn) +
                " AND (" + clausePO + ")";

            if (isRunningForMTO)
                querystring += " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrders.ManualPlanningColumn, "Y");

            BxSQLRecordset recordset = new BxSQLRecordset(app, querystring);

            // itemList is copied into a List for Contains. Each lookup is a linear scan, so the
            // cost grows with the number of rows times the number of items.
            List<string> itemListLinkedList = new List<string>(itemList);
            while (!recordset.EoF)
            {
                string lineItem = recordset.GetFieldString("LineItem");
                int docEntry = recordset.GetFieldInt("DocEntry");

                if (itemListLinkedList.Contains(lineItem))
                    if (!result.Contains(docEntry))
                        result.Add(docEntry);

                recordset.MoveNext();
            }

            recordset.Close();

            return result;
        }

        /// <summary>
        /// Adds production-order records for a non-special run. It loads orders due up to ToDate
        /// (planned ones only for material accounts) and keeps those whose product is relevant or
        /// that were found by line item through InitialItemListCollected. It loads their
        /// operations, requirements, suppliers and business partners once into lookup maps. Then,
        /// for each kept order, it records the product as supply and each material line as demand,
        /// or as created material for negative or disassembly lines. Line items are added to
        /// itemlist, so the caller's list grows. In a special-top-order run no orders load and the
        /// method returns early.
        /// </summary>
        public static void CollectResourcePlan_ProductionOrders(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache, BxPPSMRPStatistics mrpStats)
        {
            BxPPSDataObjectSet.ProductionOrdersObjectList productionOrdersObjectList = null;

            List<int> poClosingBalanceItemsDocEntryList = new List<int>();
            // The by-line-item lookup uses InitialItemListCollected from CollectItemList; when
            // that is null or empty, the list stays empty and only the product-based selection
            // applies. Material accounts search planned and released orders; other runs search
            // released ones only.
            if (mrpParameter.InitialItemListCollected != null && mrpParameter.InitialItemListCollected.Length > 0)
            {
                if (mrpParameter.IsForMaterialAccount)
                {
                    poClosingBalanceItemsDocEntryList = ExpandItemList_PlannedAndReleasedProductionOrdersContainingItems(app, mrpParameter.InitialItemListCollected, mrpParameter.RunningMRPForSpecialTopOrder);
                }
                else
                {
                    poClosingBalanceItemsDocEntryList = ExpandItemList_ReleasedProductionOrdersContainingItems(app, mrpParameter.InitialItemListCollected, mrpParameter.RunningMRPForSpecialTopOrder);
                }
            }

            BxPPSDataObjectSet.ProductionOrdersObjectList docs_table = null;
            string whereClauseEU = null;

            if (mrpParameter.RunningMRPForSpecialTopOrder)
            {
            }
            else
            {
                List<string> specialTopOrdersItemCodeList = new List<string>();
                // An order's product qualifies when it has a BOM or, for a material account,
                // whenever it is listed.
                foreach (string itemCode in itemlist.Keys)
                {
                    if (dcache.ItemHasBOM(itemCode) || mrpParameter.IsForMaterialAccount)
                        specialTopOrdersItemCodeList.Add(itemCode);
                }

                List<int> restricted;
                // The production-order restriction from restrictedDocuments is used when present;
                // otherwise an empty list is passed as DocEntriesFilter.
                if (mrpParameter.restrictedDocuments != null && mrpParameter.restrictedDocuments.TryGetValue((int)BoObjectTypes.oProductionOrders, out restricted))
                { }
                else
                    restricted = new List<int>();

                // Planned orders load only for material accounts, and released ones always.
                // Cancelled and closed orders follow the run's flags, and each order comes with
                // its lines.
                ProdOrderParams prodOrderParams = new ProdOrderParams()
                {
                    DateTo = mrpParameter.ToDate,
                    WithLines = true,
                    IsPlanned = mrpParameter.IsForMaterialAccount,
                    IsReleased = true,
                    IsCancelled = mrpParameter.LoadCancelledProductionOrders,
                    IsClosed = mrpParameter.LoadClosedProductionOrders,
                    DocEntriesFilter = restricted
                };

                docs_table = BxPPS_BLLModulesManager.Get(app.DBConnectionParams).GetProdOrderBLLModule().ProdOrdersQueryFilterWithLines(app.DBConnectionParams, prodOrderParams);
                productionOrdersObjectList = new BxPPSDataObjectSet.ProductionOrdersObjectList();

                // An order is kept when its product is in the qualifying list or its entry was
                // found by line item. With both lists empty, nothing is kept and the method
                // returns below.
                if ((specialTopOrdersItemCodeList != null && specialTopOrdersItemCodeList.Count > 0) || poClosingBalanceItemsDocEntryList.Count > 0)
                {
                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow docrow in docs_table)
                    {
                        if (specialTopOrdersItemCodeList.Contains(docrow.ItemNoSBO)
                            || poClosingBalanceItemsDocEntryList.Contains(docrow.AbsoluteEntrySBO))
                        {
                            // The source row's lines are assigned to the newly added row, so the
                            // line loop further down sees each order's lines.
                            productionOrdersObjectList.Add(docrow);
                            ((BxPPSDataObjectSet.ProductionOrdersObjectRow)productionOrdersObjectList[productionOrdersObjectList.Count - 1]).ProductionOrders_Lines = docrow.ProductionOrders_Lines;
                        }
                    }
                }
            }

            // This is reached with a null list in special-top-order runs, and with an empty one
            // when no order qualified. Both return before any further query.
            if (productionOrdersObjectList == null || productionOrdersObjectList.Count == 0)
                return;

            // Position of the current order among the kept ones. It is passed with the total to
            // the status callback, and it also counts orders the loop later skips.
            int le_rdoc = 0;

            // for quickly finding resource requirements features for an operation later...
            BxPPSDataObjectSet.ProductionOrderOperationObjectList docRowOperations = BxPPS_BLLModulesManager.Get(app.DBConnectionParams).GetProdOrderBLLModule().ProdOrderOperationsGetByProductionOrders(app.DBConnectionParams, productionOrdersObjectList);

            var productionOrderOperationsByMainE = new BxDictionary<string, List<BxPPSDataObjectSet.ProductionOrderOperationObjectRow>>(BxCoreUtility.DictionaryEqualityComparer);
            var docRowOperations_IDs = new List<string>();
            foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation in docRowOperations)
            {
                docRowOperations_IDs.Add(operation.Code);

                List<BxPPSDataObjectSet.ProductionOrderOperationObjectRow> operations;

                if (!productionOrderOperationsByMainE.TryGetValue(operation.MainProductCode, out operations))
                {
                    operations = new List<BxPPSDataObjectSet.ProductionOrderOperationObjectRow>();
                    productionOrderOperationsByMainE.Add(operation.MainProductCode, operations);
                }

                operations.Add(operation);
            }

            // Once grouped, the loaded list is emptied and released; from here on, only the
            // dictionary and the code list are used.
            docRowOperations.Clear();
            docRowOperations = null;

            // With no operations, the clause is null instead of an empty IN list.
            whereClauseEU = docRowOperations_IDs == null || docRowOperations_IDs.Count <= 0 ? null : BxCoreUtility.ClauseIN(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.ProductionOrderOperationIDColumn, docRowOperations_IDs);


            BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList docRowOperationResourceRequirements = BxPPS_BLLModulesManager.Get(app.DBConnectionParams).GetProdOrderBLLModule().ProdOrderOperationResourceRequirementsQuery(app.DBConnectionParams, whereClauseEU);
            whereClauseEU = null;

            // Requirements are grouped by operation code, with every row of an operation kept in
            // its list.
            var dictProductionOrderOperationResourceRequirementsByOperationID = new BxDictionary<string, List<BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow>>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow feature in docRowOperationResourceRequirements)
            {
                List<BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow> fa;

                if (!dictProductionOrderOperationResourceRequirementsByOperationID.TryGetValue(feature.ProductionOrderOperationID, out fa))
                {
                    fa = new List<BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow>();
                    dictProductionOrderOperationResourceRequirementsByOperationID.Add(feature.ProductionOrderOperationID, fa);
                }
                fa.Add(feature);
            }
            docRowOperationResourceRequirements.Clear();
            docRowOperationResourceRequirements = null; // we will need fewer memory, so free up those refs, that might be useless anyway

            // The supplier query uses the same operation codes as the requirements query, with a
            // null clause when there are none.
            whereClauseEU = docRowOperations_IDs == null || docRowOperations_IDs.Count <= 0 ? null : BxCoreUtility.ClauseIN(BxPPSDataSet.Me.ProductionOrderOperationSuppliers.ProductionOrderOperationIDColumn, docRowOperations_IDs);

            var docRowOperationSuppliers = BxPPS_BLLModulesManager.Get(app.DBConnectionParams).GetProdOrderBLLModule().ProdOrderOperationSuppliersQuery(app.DBConnectionParams, whereClauseEU);
            whereClauseEU = null;
            
            // Suppliers are grouped by operation code in the same way as requirements.
            var dictProductionOrderOperationSuppliersByOperationID = new BxDictionary<string, List<BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow>>(BxCoreUtility.DictionaryEqualityComparer);

            foreach (BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier in docRowOperationSuppliers)
            {
                List<BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow> suppliers;

                if (!dictProductionOrderOperationSuppliersByOperationID.TryGetValue(supplier.ProductionOrderOperationID, out suppliers))
                {
                    suppliers = new List<BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow>();
                    dictProductionOrderOperationSuppliersByOperationID.Add(supplier.ProductionOrderOperationID, suppliers);
                }
                suppliers.Add(supplier);
            }

            docRowOperationSuppliers.Clear();
            docRowOperationSuppliers = null;

            whereClauseEU = null; 

            // Business partners are read once, with a null clause, and grouped by card code, so
            // the per-order supplier lookups below make no further queries.
            var dictAllBPsByCardCode = new BxDictionary<string, List<BxPPSDataSet.BusinessPartnersRow>>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (BxPPSDataSet.BusinessPartnersRow businessPartnerRow in BxPPS_BLLModulesManager.Get(app.DBConnectionParams).GetMasterDataBLLModule().BusinessPartnersQuery(app.DBConnectionParams, whereClauseEU))
            {
                List<BxPPSDataSet.BusinessPartnersRow> bprowsAdd;

                if (!dictAllBPsByCardCode.TryGetValue(businessPartnerRow.CardCodeSBO, out bprowsAdd))
                {
                    bprowsAdd = new List<BxPPSDataSet.BusinessPartnersRow>();
                    dictAllBPsByCardCode.Add(businessPartnerRow.CardCodeSBO, bprowsAdd);
                }
                bprowsAdd.Add(businessPartnerRow);
            }

            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow docrow in productionOrdersObjectList)
            {

                le_rdoc++;

                // Orders loaded by product can still fail this test when their product is outside
                // itemlist and their entry was not found by line item.
                if (
                     // on special mto run only the BOM belonging to the requirement will come in here and it will come in here several times (like several subline items created by this order...)
                     itemlist.ContainsKey(docrow.ItemNoSBO) || poClosingBalanceItemsDocEntryList.Contains(docrow.AbsoluteEntrySBO))
                {

                    // A missing due time defaults to midnight on the row itself, before it becomes
                    // the product record's obligation time.
                    if (docrow.DueTime.IsNull())
                        docrow.DueTime = new BxTime(0, 0);

                    // Outside material accounts, an order due after ToDate is skipped as a whole,
                    // lines included. Material accounts keep such orders and filter their lines by
                    // date instead.
                    if (!mrpParameter.IsForMaterialAccount)
                    {
                        if (docrow.DueDateSBO > mrpParameter.ToDate)
                        {
                            continue;
                        }
                    }

                    // Open product quantity: planned 100, completed 60 and rejected 5 give 35. In
                    // a scenario run, an order whose warehouse is not a supply warehouse gets 0,
                    // but its lines are still processed.
                    decimal quantityAmount = docrow.PlannedQuantitySBO - docrow.CompletedQuantitySBO - docrow.RejectedQuantitySBO;

                    if (mrpParameter.RunningForScenario && !mrpParameter.WarehousesSupply.ContainsKey(docrow.WarehouseSBO))
                        quantityAmount = 0;

                    // A negative open quantity, where more was completed and rejected than
                    // planned, skips the product record and all of the order's lines.
                    if (quantityAmount >= 0)
                    {
                        if (mrpStats.StatusUpdateCallback != null)
                            mrpStats.StatusUpdateCallback.Invoke(BxPPSBLLModule.BxPPSStatusDisplayMessageType.SubStatus, L.CollectingProductionOrdersFormat(le_rdoc, productionOrdersObjectList.Count), 0);

                        int lineId = 0;
                        // Disassembly orders take their product at their start date; other
                        // types supply it at their due date.
                        bool IsFromPlannedOrder = (docrow.ProductionOrderTypeSBO == BxPPSDataSet.VVProductionOrderTypeEnum.Disassembly);

                        SResPlan resourceplan = new SResPlan();

                        // A disassembly header becomes a MaterialSelfIssue record at the order's
                        // begin date and time. Other order types give a ProductionOrderProduct
                        // record at the due date and time.
                        if (IsFromPlannedOrder)
                        {
                            resourceplan.Initialize(docrow.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.MaterialSelfIssue, docrow.AbsoluteEntrySBO, lineId, quantityAmount, false, docrow.WarehouseSBO, docrow.InventoryUOMSBO, docrow.BeginDate, docrow.BeginTime, BxPPSDataSet.VVOrderOriginEnum.FromOrder);
                        }
                        else
                        {
                            resourceplan.Initialize(docrow.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrderProduct, docrow.AbsoluteEntrySBO, lineId, quantityAmount, false, docrow.WarehouseSBO, docrow.InventoryUOMSBO, docrow.DueDateSBO, docrow.DueTime, BxPPSDataSet.VVOrderOriginEnum.FromOrder);
                        }

                        resourceplan.DocNumber = docrow.DocumentNumberSBO;
                        resourceplan.ProjectCodeExit = docrow.ProjectCodeSBO;
                        // Initialize sets the origin to FromOrder; it is replaced by Manual here
                        // for the product record.
                        resourceplan.OrderOrigin = BxPPSDataSet.VVOrderOriginEnum.Manual;
                        resourceplan.MRPState = 1;
                        // With SkipMTOFromNormalMRP set, orders marked for manual planning add no
                        // product record, but the line loop below still runs for them.
                        if (!docrow.ManualPlanning || !mrpParameter.SkipMTOFromNormalMRP)
                        {
                            resPlanArray.Add(resourceplan);
                        }

                        // ItemcodeInOrderOperations maps an operation line's BxID to its row, and
                        // resPlanForOrdersLines maps each collected material line to its record.
                        // Both serve only the chaining step after the line loop.
                        BxDictionary<string, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> ItemcodeInOrderOperations = new BxDictionary<string, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>();
                        BxDictionary<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow, SResPlanProductionOrderLine> resPlanForOrdersLines = new BxDictionary<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow, SResPlanProductionOrderLine>();

                        BxPPSDataObjectSet.ProductionOrderOperationObjectList currentItemOperations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
                        List<BxPPSDataObjectSet.ProductionOrderOperationObjectRow> currentItemOperationsArr;
                        // Operations are looked up by the order's product code in the map built
                        // above. A product without operations leaves the list empty, and the later
                        // steps then receive empty collections.
                        if (productionOrderOperationsByMainE.TryGetValue(docrow.ItemNoSBO, out currentItemOperationsArr))
                        {
                            currentItemOperations.AddRange(currentItemOperationsArr.ToArray());
                        }

                        // Add operation features to new collection
                        BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList operationResourceRequirements = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
                        BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList operationSuppliers = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();

                        BxPPSDataSet.BusinessPartnersDataTable businessPartners = BxPPSDataSet.Me.NewBusinessPartnersDataTable();
                        BxDictionary<string, BxPPSDataSet.BusinessPartnersRow> cardCodeMemory = new BxDictionary<string, BxPPSDataSet.BusinessPartnersRow>(BxCoreUtility.DictionaryEqualityComparer);

                        // For each operation, its requirements are copied over and its suppliers
                        // added. Each supplier's business partner is cloned into this order's
                        // table once per card code, tracked by cardCodeMemory. A code used by
                        // several operations, or present on several partner rows, therefore yields
                        // one row.
                        foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow po in currentItemOperations)
                        {
                            List<BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow> currentOperationResourceRequirements;
                            if (dictProductionOrderOperationResourceRequirementsByOperationID.TryGetValue(po.Code, out currentOperationResourceRequirements))
                            {
                                operationResourceRequirements.AddRange(currentOperationResourceRequirements.ToArray());
                            }

                            List<BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow> orderSuppliers;
                            if (dictProductionOrderOperationSuppliersByOperationID.TryGetValue(po.Code, out orderSuppliers))
                            {
                                foreach (BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier in orderSuppliers)
                                {
                                    List<BxPPSDataSet.BusinessPartnersRow> poSupplier;
                                    if (dictAllBPsByCardCode.TryGetValue(supplier.SupplierCode, out poSupplier))
                                    {
                                        foreach (BxPPSDataSet.BusinessPartnersRow ook in poSupplier)
                                        {
                                            if (!cardCodeMemory.ContainsKey(supplier.SupplierCode))
                                            {
                                                BxPPSDataSet.BusinessPartnersRow cacheRow = businessPartners.NewBusinessPartnersRow();
                                                businessPartners.AddBusinessPartnersRow(BxCoreUtility.CloneRowTyped(ook, cacheRow));
                                                cardCodeMemory.Add(supplier.SupplierCode, cacheRow);
                                            }
                                        }
                                    }
                                    // The supplier row is added whether or not a matching business
                                    // partner was found.
                                    operationSuppliers.Add(supplier);
                                }
                            }
                        }

                        // Passes the order's operations, requirements, suppliers and partners,
                        // together with its lines, to the operation loader. The chaining step
                        // below throws if a referenced operation line still has no
                        // ProductionOrdersOperation.
                        BxPPSBSMRP.LoadOperationDataForListOfPOLines(currentItemOperations, operationResourceRequirements, operationSuppliers, businessPartners, docrow.ProductionOrders_Lines, app.DBConnectionParams);

                        currentItemOperations.Clear();
                        currentItemOperations = null;

                        // The line index j is used as the line id of each record. Operation lines
                        // are only remembered by BxID for chaining. Material lines add their item
                        // to itemlist; because CollectResourcePlan calls purchase documents and
                        // stock after this, those collectors also cover the added line items.
                        for (int j = 0; j < docrow.ProductionOrders_Lines.Count; j++)
                        {
                            BxPPSDataObjectSet.ProductionOrders_LinesObjectRow childrow = docrow.ProductionOrders_Lines[j];

                            // For a material account only lines of the chosen item within the run
                            // window are kept; the missing parts report chooses no item and keeps all.
                            if (mrpParameter.IsForMaterialAccount && !BxCoreUtility.IsEmpty(mrpParameter.FromItem) && childrow.ItemNoSBO != mrpParameter.FromItem)
                                continue;

                            // A material account also drops lines due after ToDate, even though
                            // the order itself was kept.
                            if (mrpParameter.IsForMaterialAccount && childrow.DueDate > mrpParameter.ToDate)
                                continue;

                            if (childrow.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                            {
                                if (!ItemcodeInOrderOperations.ContainsKey(childrow.BxID))
                                    ItemcodeInOrderOperations.Add(childrow.BxID, childrow);
                            }
                            else if (childrow.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Material || childrow.RowType == BxPPSDataSet.VVBOMRowTypeEnum.MaterialSelfIssue)
                            {
                                // this will later become the received itemslist
                                // these items will be running the same MRP-Run from top
                                // to compute the resource-lists (called closed item pool)
                                if (!itemlist.ContainsKey(childrow.ItemNoSBO))
                                    itemlist.Add(childrow.ItemNoSBO, true);

                                // Open line quantity is planned minus issued and does not pass zero:
                                // a demand line stays at or above it, a negative line at or below it.
                                decimal itemquantity = childrow.PlannedQuantitySBO - childrow.IssuedQuantitySBO;

                                // Worked cases: planned 10 and issued 12 give -2, which becomes 0.
                                // Planned -5 and issued -7 give 2, which becomes 0. Planned -5 and
                                // issued -3 give -2, which stays.
                                if (childrow.PlannedQuantitySBO >= 0 ? itemquantity < 0 : itemquantity > 0)
                                    itemquantity = 0;

                                // In a scenario run, a line whose warehouse is not a demand
                                // warehouse still gets a record, with quantity 0.
                                if (mrpParameter.RunningForScenario && !mrpParameter.WarehousesDemand.ContainsKey(childrow.WarehouseSBO))
                                    itemquantity = 0;

                                SResPlanProductionOrderLine resourceplan2 = new SResPlanProductionOrderLine();
								
								// A line without a due date takes the order's due date, and the
								// row itself is changed, so later readers of the row see that
								// date.
								if ( BxCoreUtility.IsNullDate( childrow.DueDate ) )
                                {
									app.DebugWriteLine("null date in ProdOrder line, working around (for now)");
									childrow.DueDate = docrow.DueDateSBO;
                                }

                                BxPPSDataObjectSet.ItemsObjectRow item = dcache.GetItemRow(childrow.ItemNoSBO);
                                string uomCode = item.InventoryUOMSBO;

                                // Negative planned quantities and all lines of disassembly
                                // orders are booked as created child material at the order due
                                // date, using the absolute quantity; the rest is demand at the
                                // line due date.
                                if (IsFromPlannedOrder || childrow.PlannedQuantitySBO < 0)
                                {
                                    // The sign is dropped, so a -2 line becomes 2 units of created
                                    // material at the order's due date and time. Line j keeps its
                                    // index as the record's line id.
                                    itemquantity = Math.Abs(itemquantity);
                                    resourceplan2.Initialize(childrow.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.MaterialCreateChild, docrow.AbsoluteEntrySBO, j, itemquantity, false, childrow.WarehouseSBO, uomCode, docrow.DueDateSBO, docrow.DueTime, BxPPSDataSet.VVOrderOriginEnum.FromOrder);
                                }
                                else
                                {
                                    // Ordinary lines become demand at the line's own due date and
                                    // time.
                                    resourceplan2.Initialize(childrow.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.MaterialSelfIssue, docrow.AbsoluteEntrySBO, j, itemquantity, false, childrow.WarehouseSBO, uomCode, childrow.DueDate, childrow.DueTime, BxPPSDataSet.VVOrderOriginEnum.FromOrder);
                                }

                                // MainProductCode ties the line record to the order's product. The
                                // origin set by Initialize is replaced by Manual, as for the
                                // product record.
                                resourceplan2.MainProductCode = docrow.ItemNoSBO;
                                resourceplan2.OrderOrigin = BxPPSDataSet.VVOrderOriginEnum.Manual;
                                resourceplan2.MRPState = 1;
                                resourceplan2.DocNumber = docrow.DocumentNumberSBO;

                                resPlanArray.Add(resourceplan2);

                                // Keyed by the line row, so the chaining step can find the record
                                // that belongs to each line.
                                resPlanForOrdersLines.Add(childrow, resourceplan2);
                            }
                        }

                        // after enumerating must associate all ordersRows with their owner operation rows

                        if (mrpParameter.ChainCollectedProdOrderMaterialsToLines)
                        {
                            // For each collected line whose operation reference matches a
                            // remembered operation line's BxID, the record receives that operation
                            // line's item code. References that match no operation line are left
                            // as they are.
                            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow orderRow in resPlanForOrdersLines.Keys)
                            {
                                if (!BxCoreUtility.IsEmpty(orderRow.OperationReference))
                                {
                                    if (ItemcodeInOrderOperations.ContainsKey(orderRow.OperationReference))
                                    {
                                        // hier muss die Operation für die referece de Ord. gefunden werden, und dann soll dort materialCode und matLineID (aus dem Array) eingetragen werden
                                        BxPPSDataObjectSet.ProductionOrders_LinesObjectRow orderOperation = ItemcodeInOrderOperations[orderRow.OperationReference];
                                        // Throws when the operation loader did not attach
                                        // operation data to the referenced operation line.
                                        if (orderOperation.ProductionOrdersOperation == null)
                                            throw new Exception("Cannot load line operation data");

                                        SResPlanProductionOrderLine resForLine = resPlanForOrdersLines[orderRow];
                                        resForLine.ReferredOperationItemCode = orderOperation.ItemNoSBO;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public static void CollectResourcePlan_PurchaseOrders(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            // Purchase orders: the purchase side with isPurchaseOrders true selects the purchase
            // order tables.
            CollectResourcePlan_PurchaseOrdersOrAPReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache, true);
        }
        public static void CollectResourcePlan_APReserveInvoices(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            // AP reserve invoices: the purchase side with isPurchaseOrders false selects the
            // purchase invoice tables and the reserve-invoice filter.
            CollectResourcePlan_PurchaseOrdersOrAPReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache, false);
        }
        public static void CollectResourcePlan_PurchaseOrdersOrAPReserveInvoices(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache, bool isPurchaseOrders)
        {
            // Fixes isSalesOrders false and isPuO_OR_APInv true, so the combined reader builds
            // plain supply records with a default time of 23:59.
            CollectResourcePlan_PurchaseOrdersOrAPReserveInvoices_OR_SalesOrdersOrARReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache, isPurchaseOrders, false, true);
        }

        /// <summary>
        /// Reads open document lines of one of four kinds and adds one record per relevant line.
        /// isPuO_OR_APInv chooses the purchase side (purchase order or AP reserve invoice, by
        /// isPurchaseOrders) or the sales side (sales order or AR reserve invoice, by
        /// isSalesOrders). Column names come from the sales order line metadata and are used for
        /// all four line tables. Sales-side records are SResPlanSalesOrderLine and carry tree type
        /// and forecast consumption; purchase-side records are plain SResPlan.
        /// </summary>
        public static void CollectResourcePlan_PurchaseOrdersOrAPReserveInvoices_OR_SalesOrdersOrARReserveInvoices(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache, bool isPurchaseOrders, bool isSalesOrders, bool isPuO_OR_APInv)
        {
            BxPPSDataSet.SalesOrders_LinesDataTable soMetaLinesTable = BxPPSDataSet.Me.SalesOrders_Lines;
            string querystring =
                " SELECT " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.OpenQuantitySBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.DocEntrySBOColumn) +
                ", " +
                " dochead." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.DocDueDateSBOColumn) +
                ", " +
                " dochead." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.DocNumSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.LineNumSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.WarehouseCodeSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.TreeTypeSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.QuantitySBOColumn) +
                ", " +
                " docrow.UseBaseUn, " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.ItemCodeSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.RowDeliveryDateSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.ManualPlanningColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.DeliveryTimeColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.ReadyForDeliveryColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.ReadyForDeliveryTimeColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.ConsumeSalesForecastSBOColumn) +
                ", " +
                " docrow." + BxCoreUtility.DBColumnName(soMetaLinesTable.ProjectCodeSBOColumn);

            // rqClause stays null and restricted stays empty unless restrictedDocuments holds an
            // entry for this document's object type.
            string rqClause = null;
            List<int> restricted = new List<int>();
            BoObjectTypes ot;

            // Each branch picks the header and line table pair and the BoObjectTypes value used
            // below to look up restricted documents.
            if(!isPuO_OR_APInv)
            {
                if(isSalesOrders)
                {
                    querystring +=
                    " FROM " +
                    " ORDR dochead, RDR1 docrow ";

                    ot = BoObjectTypes.oOrders;
                }
                else
                {
                    querystring +=
                    " FROM " +
                    " OINV dochead, INV1 docrow ";

                    ot = BoObjectTypes.oInvoices;
                }
            }
            else
            {
                if(isPurchaseOrders)
                {
                    querystring +=
                    " FROM " +
                    " OPOR dochead, POR1 docrow ";

                    ot = BoObjectTypes.oPurchaseOrders;
                }
                else
                {
                    querystring +=
                    " FROM " +
                    " OPCH dochead, PCH1 docrow ";

                    ot = BoObjectTypes.oPurchaseInvoices;
                }
            }
			
            // Common filters: the header is not cancelled and is open, the line has a positive
            // open quantity, and its ship date is no later than ToDate.
            querystring +=
                " WHERE " +
                " docrow.DocEntry = dochead.DocEntry " +
                " AND dochead.CANCELED = 'N' " +
                " AND dochead.DocStatus = 'O' " +
                " AND OpenQty > 0" +
                " AND docrow.ShipDate <= " + BxCoreUtility.DateToSQLString(mrpParameter.ToDate);
            // Orders on either side can be limited to confirmed ones through the configuration.
            // Invoices on either side must be flagged as reserve invoices (isIns 'Y').
            if (isSalesOrders || isPurchaseOrders)
            {
                 querystring +=
                 ((BxPPSConfigService)app.ServiceManager.ConfigService).MRP_IgnoreNonApprovedOrders ? " AND dochead.Confirmed = 'Y'" : "";
            }
            else /* an invoice */
            {
                querystring +=
                " AND dochead.isIns = 'Y'";
            }

            // Restricted documents of this object type narrow the query with a DocEntry IN list.
            // TryGetValue replaces the empty default list when an entry exists.
            if (mrpParameter.restrictedDocuments != null && mrpParameter.restrictedDocuments.TryGetValue((int)ot, out restricted))
            {
                rqClause = BxCoreUtility.ClauseIN<int>(" docrow.DocEntry", restricted);
                querystring += " AND " + rqClause;
            }
           

            using (var recordset = new BxSQLRecordset(app, querystring))
            {
                while (!recordset.EoF)
                {
					string itemcode = recordset.GetFieldString(BxCoreUtility.DBColumnName(soMetaLinesTable.ItemCodeSBOColumn));
                    bool manualplanning = recordset.GetFieldBool(BxCoreUtility.DBColumnName(soMetaLinesTable.ManualPlanningColumn));

                    // Lines of unlisted items, and manually planned lines when
                    // SkipMTOFromNormalMRP is set, are skipped before the remaining fields are
                    // read.
                    if (itemlist.ContainsKey(itemcode) && (!manualplanning || !mrpParameter.SkipMTOFromNormalMRP)) // if false then dont query other tables (line master and addresses)
                    {
                        int docEntry = recordset.GetFieldInt(BxCoreUtility.DBColumnName(soMetaLinesTable.DocEntrySBOColumn));
                        int docNumber = recordset.GetFieldInt(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.DocNumSBOColumn));
						int linenum = recordset.GetFieldInt(BxCoreUtility.DBColumnName(soMetaLinesTable.LineNumSBOColumn));
                        // The default obligation time is 23:59 for purchase documents and midnight
                        // for sales documents.
                        BxTime obligationTime = isPuO_OR_APInv ? new BxTime(23, 59) : new BxTime(0, 0);

                        decimal openquantity = BxCoreUtility.DoubleToDecimal(recordset.GetFieldDouble(BxCoreUtility.DBColumnName(soMetaLinesTable.OpenQuantitySBOColumn)));
                        string warehousecode = recordset.GetFieldString(BxCoreUtility.DBColumnName(soMetaLinesTable.WarehouseCodeSBOColumn));

                        // Scenario runs check the demand warehouses for sales lines and the supply
                        // warehouses for purchase lines. A line outside its list still gets a
                        // record, with quantity 0.
                        if (!isPuO_OR_APInv)
                        {
                            if (mrpParameter.RunningForScenario && !mrpParameter.WarehousesDemand.ContainsKey(warehousecode))
                                openquantity = 0;
                        }
                        else
                        {
                            if (mrpParameter.RunningForScenario && !mrpParameter.WarehousesSupply.ContainsKey(warehousecode))
                                openquantity = 0;
                        }

                        bool useedbaseunit = recordset.GetFieldBool("UseBaseUn");
                        DateTime rowdeliverydate = recordset.GetFieldDate(BxCoreUtility.DBColumnName(soMetaLinesTable.RowDeliveryDateSBOColumn));
                        BxTime rowdeliverytime = recordset.GetFieldTime(BxCoreUtility.DBColumnName(soMetaLinesTable.DeliveryTimeColumn));
                        DateTime docduedate = recordset.GetFieldDate(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.DocDueDateSBOColumn));
                        bool consumeSalesForecast = recordset.GetFieldBool(BxCoreUtility.DBColumnName(soMetaLinesTable.ConsumeSalesForecastSBOColumn));
                        BxPPSDataSet.VVTreeTypesEnum treeType = BxPPSDataSet.VVTreeTypes.ToEnum(recordset.GetFieldString(BxCoreUtility.DBColumnName(soMetaLinesTable.TreeTypeSBOColumn)));

                        if (!isPuO_OR_APInv)
                        {
                            // A sales line whose document is due today gets an obligation time one
                            // minute after now; DateNow at 14:30 gives 14:31. Later date overrides
                            // below may replace this time.
                            if (docduedate.Date == mrpParameter.DateNow.Date) // if today then set it to next minute if Sales Order
                            {
                                obligationTime = new BxTime(mrpParameter.DateNow.AddMinutes(1).Hour, mrpParameter.DateNow.AddMinutes(1).Minute);
                            }
                        }

                        DateTime readyfordelivery = recordset.GetFieldDate(BxCoreUtility.DBColumnName(soMetaLinesTable.ReadyForDeliveryColumn));
                        BxTime readyfordeliverytime = recordset.GetFieldTime(BxCoreUtility.DBColumnName(soMetaLinesTable.ReadyForDeliveryTimeColumn));

                        // bei Auftrag und Lieferung und Rechnung.
                        if (!BxCoreUtility.IsNullDate(rowdeliverydate))
                        {
                            // Date precedence: document due date, replaced by the row delivery
                            // date, and then, on the sales side, by the ready-for-delivery date. A
                            // time replaces the current one only when it is non-zero. Example: row
                            // delivery at 10:00 and ready-for-delivery with time zero give the
                            // ready-for-delivery date with 10:00.
                            docduedate = rowdeliverydate;
                            if (!rowdeliverytime.IsNull() && rowdeliverytime.SBOInternalFormatInteger != 0)
                                obligationTime = rowdeliverytime;
                        }
                        if (!isPuO_OR_APInv)
                        {
                            if (!BxCoreUtility.IsNullDate(readyfordelivery)) // if filled, let be the latest date as preferred
                            {
                                docduedate = readyfordelivery;
                                if (!readyfordeliverytime.IsNull() && readyfordeliverytime.SBOInternalFormatInteger != 0)
                                    obligationTime = readyfordeliverytime;
                            }
                        }

                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow itemrow = dcache.GetItemRow(itemcode);
                        string originaluomcode;

                        // The item's sales unit is used as the unit for all four document kinds,
                        // purchase documents included.
                        originaluomcode = itemrow.SalesUnitSBO;


                        // The sales side creates SResPlanSalesOrderLine, so the cast when setting
                        // TreeType below succeeds.
                        SResPlan resourceplan = !isPuO_OR_APInv ? new SResPlanSalesOrderLine() : new SResPlan();

                        BxPPSDataSet.VVMRPResourceTypeEnum vvMRPResType;
                        // Sales orders map to SalesOrderProduct, AR invoices to
                        // SalesInvoiceProduct, purchase orders to PurchaseOrderProduct and AP
                        // invoices to PurchaseInvoiceProduct.
                        if (!isPuO_OR_APInv)
                            vvMRPResType = isSalesOrders ? BxPPSDataSet.VVMRPResourceTypeEnum.SalesOrderProduct : BxPPSDataSet.VVMRPResourceTypeEnum.SalesInvoiceProduct;
                        else
                            vvMRPResType = isPurchaseOrders ? BxPPSDataSet.VVMRPResourceTypeEnum.PurchaseOrderProduct : BxPPSDataSet.VVMRPResourceTypeEnum.PurchaseInvoiceProduct;
                        resourceplan.Initialize(itemcode, vvMRPResType, docEntry, linenum, openquantity, useedbaseunit, warehousecode, originaluomcode, docduedate, obligationTime, BxPPSDataSet.VVOrderOriginEnum.FromOrder);

                        resourceplan.DocNumber = docNumber;
                        resourceplan.MRPState = 1;
                        resourceplan.ProjectCodeExit = recordset.GetFieldString(BxCoreUtility.DBColumnName(soMetaLinesTable.ProjectCodeSBOColumn));

                        // Forecast consumption and tree type are set only on the sales side;
                        // purchase records keep their defaults.
                        if (!isPuO_OR_APInv)
                        {
                            resourceplan.ConsumeSalesForecast = consumeSalesForecast;
                            ((SResPlanSalesOrderLine)resourceplan).TreeType = treeType;
                        }

                        resPlanArray.Add(resourceplan);
                    }

                    recordset.MoveNext();
                }
            }
        }

        /// <summary>
        /// Adds current-stock and minimal-stock records from the item warehouse rows. With fewer
        /// than ITEMNO_MAXINCLAUSE_ITEMS items the query is limited by an IN clause; otherwise all
        /// rows are read and filtered against itemlist. In a scenario run, only warehouses in
        /// WarehousesExisting count. Items found in stock but absent from the cache are loaded into
        /// it before any GetItemRow call. Minimal stock of items not managed by warehouse is added
        /// afterwards from the item master.
        /// </summary>
        public static void CollectResourcePlan_Stock(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            string querystring =
                "SELECT " +
                "ItemCode, WhsCode, OnHand, MinStock " +
                "FROM " +
                "OITW ";

            // wenn wenige Artikel in der Liste, dann nur diese Artikel laden, ansonsten alle laden
            if (itemlist.Count < ITEMNO_MAXINCLAUSE_ITEMS)
            {
                List<String> inclusionList = new List<String>(itemlist.Keys);
                querystring += " WHERE " + BxCoreUtility.ClauseIN(BxPPSDataSet.Me.ItemWarehouseInfo.ItemCodeSBOColumn, inclusionList);
            }

            // An empty itemlist returns before any query is run.
            if (itemlist.Count == 0)
                return;

            BxSQLRecordset recordset = new BxSQLRecordset(app, querystring);

            // Rows are buffered as object arrays (code, warehouse, on hand, minimum stock), and
            // the recordset is closed before the cache is topped up.
            List<object[]> oitwTempList = new List<object[]>();
            while (!recordset.EoF)
            {
                string sitemcode = recordset.GetFieldString("ItemCode");

                if (itemlist.ContainsKey(sitemcode))
                {
                    oitwTempList.Add(new object[] { sitemcode, recordset.GetFieldString("WhsCode"), recordset.GetFieldDouble("OnHand"), recordset.GetFieldDouble("MinStock") });
                }

                recordset.MoveNext();
            }

            recordset.Close();
            recordset = null;

            object[][] oitwArr = oitwTempList.ToArray();
            oitwTempList.Clear();
            oitwTempList = null;

            // look for missing items and add them to the item cache
            List<string> missingItemCodes = new List<string>();
            foreach (object[] oitwFromList in oitwArr)
            {
                string sitemcode = (string)oitwFromList[0];
                string whscode = (string)oitwFromList[1];
                // Missing items are gathered with the same warehouse test as the record loop, so
                // only rows that will produce records cause loading.
                if (!mrpParameter.RunningForScenario || mrpParameter.WarehousesExisting.ContainsKey(whscode))
                {
                    if (!dcache.GetItemRowCache().ContainsKey(sitemcode))
                        missingItemCodes.Add(sitemcode);
                }
            }

            // All missing items are fetched in one query and added to the cache, so GetItemRow in
            // the next loop finds them.
            BxPPSDataSet.ItemsDataTable missingItems = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(((BxPPSIDICore)app).DBConnectionParams, missingItemCodes);
            dcache.ItemsAddToCache(missingItems);

            foreach (object[] item in oitwArr)
            {
                DateTime date = mrpParameter.DateNow;
                SResPlan resourceplan = null;

                string sitemcode = (string)item[0];
                string whscode = (string)item[1];

                if (!mrpParameter.RunningForScenario || mrpParameter.WarehousesExisting.ContainsKey(whscode))
                {
                    decimal currentItemInStock = BxCoreUtility.DoubleToDecimal((double)item[2]);
                    decimal minstock = BxCoreUtility.DoubleToDecimal((double)item[3]);

                    BxPPSDataObjectSet.ItemsObjectRow itemrow = dcache.GetItemRow(sitemcode);
                    string originaluomcode = itemrow.InventoryUOMSBO;
                    bool manageStockByWarehouse = itemrow.ManageStockByWarehouseSBO;

                    // Minimalbestand wird IMMER statisch eingetragen und auch nur einmal, wenn es einen Bedarf dafür gibt
                    date = mrpParameter.DateNow;
                    resourceplan = null;

                    // Negative stock first gets a record with the negative amount at one minute
                    // after DateNow. The static record then starts from 0. Example: on hand -4
                    // gives -4 at DateNow plus one minute, and 0 at DateNow.
                    if (currentItemInStock < 0)
                    {
                        resourceplan = new SResPlan();
                        DateTime onemintebefore = date.AddMinutes(1);
                        resourceplan.Initialize(sitemcode, BxPPSDataSet.VVMRPResourceTypeEnum.StockCurrent, 0, 0, currentItemInStock, false, whscode, originaluomcode, onemintebefore.SplitDateTimeIntoDatePart(), onemintebefore.SplitDateTimeIntoTimePart(), BxPPSDataSet.VVOrderOriginEnum.Stock);
                        resourceplan.MRPState = 0;
                        resPlanArray.Add(resourceplan);

                        // aber nur wenn der vorher niedrig vom Plus zum Minus springt (am Anfang immer Minus, Anfangsbestand fixieren)
                        currentItemInStock = 0.0m;
                    }

                    // erstmal immer den statischen anfügen
                    resourceplan = new SResPlan();
                    // Every qualifying warehouse row gets a StockCurrent record at DateNow, zero
                    // amounts included.
                    resourceplan.Initialize(sitemcode, BxPPSDataSet.VVMRPResourceTypeEnum.StockCurrent, 0, 0, currentItemInStock, false, whscode, originaluomcode, date.SplitDateTimeIntoDatePart(), date.SplitDateTimeIntoTimePart(), BxPPSDataSet.VVOrderOriginEnum.Stock);
                    resourceplan.MRPState = 0;
                    resPlanArray.Add(resourceplan);

                    // Per-warehouse minimum stock is added only for items managed by warehouse,
                    // with a positive minimum, and with UseMinimalStock set.
                    if (mrpParameter.UseMinimalStock & manageStockByWarehouse && minstock > 0)
                    {
                        resourceplan = new SResPlan();
                        resourceplan.Initialize(sitemcode, BxPPSDataSet.VVMRPResourceTypeEnum.StockMinimal, 0, 0, minstock, false, whscode, originaluomcode, date.SplitDateTimeIntoDatePart(), date.SplitDateTimeIntoTimePart(), BxPPSDataSet.VVOrderOriginEnum.StockMinimal);
                        resourceplan.MRPState = 0;
                        resPlanArray.Add(resourceplan);
                    }
                }
            }

            oitwArr = null;

            // Items not managed by warehouse take their minimum stock from the item master, at
            // their default warehouse, marked IsForward. This loop covers every cached item,
            // including those loaded just above, and not only the items in itemlist.
            if (mrpParameter.UseMinimalStock)
            {
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item in dcache.GetItemRowCache().Values)
                {
                    decimal d_minstock = item.MinInventorySBO;
                    if (!item.ManageStockByWarehouseSBO)
                    {
                        string useBaseUnit = item.InventoryUOMSBO;
                        DateTime date = mrpParameter.DateNow;
                        if (d_minstock > 0)
                        {
                            SResPlan resourceplan = new SResPlan();
                            resourceplan.Initialize(item.ItemCodeSBO, BxPPSDataSet.VVMRPResourceTypeEnum.StockMinimal, 0, 0, d_minstock, false, item.DefaultWarehouseSBO, useBaseUnit, date.SplitDateTimeIntoDatePart(), date.SplitDateTimeIntoTimePart(), BxPPSDataSet.VVOrderOriginEnum.StockMinimal);
                            resourceplan.MRPState = 0;
                            resourceplan.IsForward = true;
                            resPlanArray.Add(resourceplan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one demand record per entry in MTOSpecialTopOrders: sales order lines, quotation
        /// lines and production order lines. Each gets MRPState 1, no forecast consumption and an
        /// MTOOrigin naming its kind. Any other order type throws. Document and line are reloaded
        /// through the BLL module for every reference.
        /// </summary>
        private static void CollectResourcePlan_SpecialTopOrder(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, ref MRPResourcePlanManager resPlanArray, IMRPItemDBCache dcache)
        {
            foreach (BxOrderReference orderRef in mrpParameter.MTOSpecialTopOrders)
            {
                switch (orderRef.OrderType)
                {
                    case BxPPSDataSet.VVOrderTypeEnum.SO_SalesOrder:
                        {
                            BxPPSDataSet.SalesOrdersRow so_head = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().SalesOrdersGetByDocEntry(((BxPPSIDICore)app).DBConnectionParams, orderRef.DocEntry);
                            BxPPSDataSet.SalesOrders_LinesRow so_line = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().SalesOrdersLinesQueryForDocEntryAndLine(((BxPPSIDICore)app).DBConnectionParams, orderRef.DocEntry, orderRef.Line);

                            // Sales orders use the row delivery date, replaced by
                            // ready-for-delivery when that is set. Each time replaces the current
                            // one only when it is non-zero.
                            DateTime docDeliveryDate = so_line.RowDeliveryDateSBO;
                            BxTime obligationTime = new BxTime(0, 0);

                            if (!so_line.DeliveryTime.IsNull() && so_line.DeliveryTime.SBOInternalFormatInteger != 0)
                                obligationTime = so_line.DeliveryTime;

                            if (!BxCoreUtility.IsNullDate(so_line.ReadyForDelivery))
                            {
                                docDeliveryDate = so_line.ReadyForDelivery;
                                if (!so_line.ReadyForDeliveryTime.IsNull() && so_line.ReadyForDeliveryTime.SBOInternalFormatInteger != 0)
                                    obligationTime = so_line.ReadyForDeliveryTime;
                            }

                            SResPlan resourceplan = new SResPlan();
                            BxPPSDataObjectSet.ItemsObjectRow item = dcache.GetItemRow(so_line.ItemCodeSBO);

                            resourceplan.Initialize(
                                so_line.ItemCodeSBO,
                                BxPPSDataSet.VVMRPResourceTypeEnum.SalesOrderProduct,
                                so_line.DocEntrySBO,
                                so_line.LineNumSBO,
                                so_line.OpenQuantitySBO,
                                false,
                                so_line.WarehouseCodeSBO,
                                item.SalesUnitSBO,
                                docDeliveryDate,
                                obligationTime,
                                BxPPSDataSet.VVOrderOriginEnum.FromOrder);

                            resourceplan.DocNumber = so_head.DocNumSBO;
                            resourceplan.ProjectCodeExit = so_line.ProjectCodeSBO;
                            resourceplan.ConsumeSalesForecast = false;
                            resourceplan.MRPState = 1;
                            resourceplan.MTOOrigin = BxPPSDataSet.VVOrderTypeEnum.SO_SalesOrder;
                            resPlanArray.Add(resourceplan);
                        }
                        break;
                    case BxPPSDataSet.VVOrderTypeEnum.Offer:
                        {
                            BxPPSDataSet.SalesQuotationsRow so_head = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().SalesQuotationsGetByDocEntry(((BxPPSIDICore)app).DBConnectionParams, orderRef.DocEntry);
                            BxPPSDataSet.SalesQuotations_LinesRow so_line = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().SalesQuotationsLinesQueryForDocEntryAndLine(((BxPPSIDICore)app).DBConnectionParams, orderRef.DocEntry, orderRef.Line);

                            // Quotations prefer ready-for-delivery, then the row delivery date.
                            // With neither set, the record starts at FromDate and is marked
                            // IsForward.
                            DateTime docDeliveryDate = BxCoreUtility.NULL_Date;
                            BxTime obligationTime = new BxTime(0, 0);

                            bool run_forward = false;

                            if (!BxCoreUtility.IsNullDate(so_line.ReadyForDelivery))
                            {
                                // if filled, let be the latest date as preferred
                                docDeliveryDate = so_line.ReadyForDelivery;
                                if (!so_line.ReadyForDeliveryTime.IsNull() && so_line.ReadyForDeliveryTime.SBOInternalFormatInteger != 0)
                                    obligationTime = so_line.ReadyForDeliveryTime;
                            }
                            else
                            {
                                if (!BxCoreUtility.IsNullDate(so_line.RowDeliveryDateSBO))
                                {
                                    docDeliveryDate = so_line.RowDeliveryDateSBO;
                                    if (!so_line.DeliveryTime.IsNull() && so_line.DeliveryTime.SBOInternalFormatInteger != 0)
                                        obligationTime = so_line.DeliveryTime;
                                }
                                else
                                {
                                    docDeliveryDate = mrpParameter.FromDate;
                                    run_forward = true;
                                }
                            }

                            SResPlan resourceplan = new SResPlan();
                            BxPPSDataObjectSet.ItemsObjectRow item = dcache.GetItemRow(so_line.ItemCodeSBO);

                            resourceplan.Initialize(
                                so_line.ItemCodeSBO,
                                BxPPSDataSet.VVMRPResourceTypeEnum.SalesOrderProduct,
                                so_line.DocEntrySBO,
                                so_line.LineNumSBO,
                                so_line.OpenQuantitySBO,
                                false,
                                so_line.WarehouseCodeSBO,
                                item.SalesUnitSBO,
                                docDeliveryDate,
                                obligationTime,
                                BxPPSDataSet.VVOrderOriginEnum.FromOrder);

                            resourceplan.DocNumber = so_head.DocNumSBO;
                            resourceplan.ProjectCodeExit = so_line.ProjectCodeSBO;
                            resourceplan.ConsumeSalesForecast = false;
                            resourceplan.MRPState = 1;
                            resourceplan.MTOOrigin = BxPPSDataSet.VVOrderTypeEnum.Offer;
                            resourceplan.IsForward = run_forward;
                            resPlanArray.Add(resourceplan);
                        }
                        break;
                    case BxPPSDataSet.VVOrderTypeEnum.PO_ProductionOrder:
                        {
                            BxPPSDataObjectSet.ProductionOrdersObjectRow po_head = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntry(((BxPPSIDICore)app).DBConnectionParams, orderRef.DocEntry );
                            BxPPSDataSet.ProductionOrders_LinesRow po_line = ((BxPPSIDICore)app).BLLModulesManager.GetBLLModule().ProdOrderLineGetByDocEntryAndDocLine(((BxPPSIDICore)app).DBConnectionParams, orderRef.DocEntry, orderRef.Line);

                            DateTime docDeliveryDate = po_line.DueDate;
                            BxTime obligationTime = po_line.DueTime;
                            SResPlan resourceplan = new SResPlan();
                            BxPPSDataObjectSet.ItemsObjectRow item = dcache.GetItemRow(po_line.ItemNoSBO);
                            // The open line quantity is clamped at zero (0.0); planned 8 and
                            // issued 10 give 0. The production unit of the item is used.
                            decimal quantityAmount = (po_line.PlannedQuantitySBO - po_line.IssuedQuantitySBO);
                            if (quantityAmount < new decimal(0, 0, 0, false, 1))
                                quantityAmount = new decimal(0, 0, 0, false, 1);
                            resourceplan.Initialize(
                                po_line.ItemNoSBO,
                                BxPPSDataSet.VVMRPResourceTypeEnum.MaterialSelfIssue,
                                po_line.DocumentAbsoluteEntrySBO,
                                po_line.LineNumberSBO,
                                quantityAmount,
                                false,
                                po_line.WarehouseSBO,
                                item.ProductionUoM,
                                docDeliveryDate,
                                obligationTime,
                                BxPPSDataSet.VVOrderOriginEnum.FromOrder);

                            resourceplan.DocNumber = po_head.DocumentNumberSBO;
                            resourceplan.ProjectCodeExit = po_head.ProjectCodeSBO;
                            resourceplan.ConsumeSalesForecast = false;
                            resourceplan.MRPState = 1;
                            resourceplan.MTOOrigin = BxPPSDataSet.VVOrderTypeEnum.PO_ProductionOrder;
                            resPlanArray.Add(resourceplan);
                        }
                        break;
                    default:
                        // Reached for any order type other than sales order, quotation and
                        // production order, and it stops the whole collection.
                        throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
                }
            }
        }

        /// <summary>
        /// Creates one MRPResourcePlanManager and fills it in a fixed order: sales documents and
        /// forecasts first, then production orders, then purchase documents and stock, then special
        /// top orders. Production orders run before purchase documents and stock because they add
        /// line items to itemlist, which those later collectors then cover.
        /// </summary>
        public static MRPResourcePlanManager CollectResourcePlan(BxIDIApplication app, MRPParameters mrpParameter, SortedList<string, bool> itemlist, IMRPItemDBCache dcache, BxPPSMRPStatistics mrpStats)
        {
            MRPResourcePlanManager resPlanArray = new MRPResourcePlanManager();

            // first - collecting the demand side

            // besser erst alle ORDR-Wifo lesen, dann suchen ob es eine Belegung im Lagerort gibt

            if (mrpParameter.UseSalesOrder)
            {
                CollectResourcePlan_SalesOrders(app, mrpParameter, itemlist, ref resPlanArray, dcache);
                CollectResourcePlan_ARReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache);
            }

            // Forecasts are read only for a chosen forecast id; the method itself also returns on
            // zero.
            if (mrpParameter.SalesForecastAbsId != 0)
                CollectResourcePlan_SalesForecasts(app, mrpParameter, itemlist, ref resPlanArray, dcache);

            // Production orders are read when released orders are in use or for a material
            // account, even if no other source is enabled.
            if (mrpParameter.UseProductionOrderReleased || mrpParameter.IsForMaterialAccount)
                CollectResourcePlan_ProductionOrders(app, mrpParameter, itemlist, ref resPlanArray, dcache, mrpStats);

            // second - collecting the supply side

            if (mrpParameter.UsePurchaseOrder)
            {
                // besser erst alle OPOR-Wifo lesen, dann suchen ob es eine Belegung im Lagerort gibt
                CollectResourcePlan_PurchaseOrders(app, mrpParameter, itemlist, ref resPlanArray, dcache);
                CollectResourcePlan_APReserveInvoices(app, mrpParameter, itemlist, ref resPlanArray, dcache);
            }

            // Stock runs after production orders, so it covers the line items they added to
            // itemlist.
            if (mrpParameter.UseStock)
                CollectResourcePlan_Stock(app, mrpParameter, itemlist, ref resPlanArray, dcache);

            // Special top order demands are added last, and only in special-top-order runs.
            if (mrpParameter.RunningMRPForSpecialTopOrder)
                CollectResourcePlan_SpecialTopOrder(app, mrpParameter, itemlist, ref resPlanArray, dcache);
            
            return resPlanArray;
        }

        /// <summary>
        /// Item list for the missing parts report: every non-phantom item on open sales order lines
        /// and on production order lines, plus the BOMs that directly contain any of them.
        /// primaryItems receives the directly used items before the BOM codes are added.
        /// </summary>
        public static void CollectItemList_ForMissingPartsReport(BxIDIApplication app, MRPParameters mrpParameter, out SortedList<string, bool> materialCodes, out List<string> primaryItems, IMRPItemDBCache dcache)
        {
            List<string> itemCodesFromSalesOrders = ((BxPPSDICore)app).BLLModulesManager.GetMasterDataBLLModule().GetItemCodeListFromOpenSalesOrderLinesSkipPhantoms(app.DBConnectionParams);
            List<string> itemCodesFromProductionOrders = ((BxPPSDICore)app).BLLModulesManager.GetMasterDataBLLModule().GetItemCodeListFromProductionOrderLinesSkipPhantoms(app.DBConnectionParams);

            materialCodes = new SortedList<string, bool>();
            // Assignment through the indexer is used instead of Add, so a code found in both lists
            // is stored once and never throws.
            foreach (string itemCode in itemCodesFromSalesOrders) 
                materialCodes[itemCode] = true;

            foreach (String itemCode in itemCodesFromProductionOrders)
                materialCodes[itemCode] = true;

            // Snapshot of the directly used items in sorted order, taken before any BOM code is
            // merged in.
            primaryItems = new List<string>();
            foreach (string itemCode in materialCodes.Keys) 
                primaryItems.Add(itemCode);

            SortedList<string, bool> allBOMs = new SortedList<string, bool>();

            // The cache's BOM-by-line-item lookup is cleared before the parent lookups and again
            // after them.
            dcache.ClearProductTreeCodesByLineItemCodesCache();
            
            foreach (string itemCode in materialCodes.Keys)
            {
                var itemPartOfBOMCodes = dcache.BOMsContainingItemCode(itemCode);
                foreach (var itemPartOfBOMCode in itemPartOfBOMCodes)
                    allBOMs[itemPartOfBOMCode.Key] = itemPartOfBOMCode.Value;
            }

            dcache.ClearProductTreeCodesByLineItemCodesCache();

            // Each parent BOM code is merged with the cache's flag value. A code already present
            // as a primary item gets its value overwritten, but it stays in primaryItems.
            foreach (KeyValuePair<string, bool> BOMCode in allBOMs)
            {
                materialCodes[BOMCode.Key] = BOMCode.Value;
            }
        }

    }
}
