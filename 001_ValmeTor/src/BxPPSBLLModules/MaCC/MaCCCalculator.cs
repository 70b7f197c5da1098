// Costing (MaCC): the calculator. It works out the cost of products from their bill of
// materials (or of production orders from their lines): the materials at their price-list price
// (or, for made components, at their own calculated cost), the operations from their times and
// the cost amounts of the operation, work center, resource features and profit center priced by
// cost type. The cost schema turns a structure line's costs into results (some kept as
// intermediate costs); the price schema turns those into prices for the price lists.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using VVCalcType = BxPPSDataSets.BxPPSDataSet.VVProductionOrderCalculationTypeEnum;

namespace BxPPSBLLModules.MaCC
{
    /// <summary>
    /// Works out the cost and new prices of products from their bill of materials, or of production
    /// orders from their lines. AddProductTree and AddProductionOrder settle the schemas and queue
    /// a job with its result row. CalculateOne then takes the first unfinished job and builds a
    /// header line and one structure line per material or operation, recursing into made components
    /// as further jobs. It sums the lines into the header and runs the cost schema on every line
    /// and the price schema on the header. The caches of trees, items, schemas and cost types are
    /// shared by all jobs until Dispose, and myPath holds the items being calculated so cycles are
    /// caught.
    /// </summary>
    public class MaCCCalculator : IDisposable
    {
        /// <summary>What is to be calculated for one calculated object.</summary>
        private class Job
        {
            /// <summary>
            /// The row that receives this object's lines, schema lines and first error; NewJob also
            /// puts it in CalculatedObjects, so callers see it before it is calculated.
            /// </summary>
            public BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow Result;
            public BxPPSDataObjectSet.ProductTreesObjectRow Tree;
            /// <summary>
            /// When set, Calculate works from the order's lines and ignores Tree; when null, Tree
            /// must be set, as AddProductTree and standard orders do.
            /// </summary>
            public BxPPSDataObjectSet.ProductionOrdersObjectRow Order;
            /// <summary>
            /// Set in Calculate's finally block, so a job that throws is not picked again by
            /// CalculateOne, and a sub-job already worked out for one parent is reused as is by the
            /// next.
            /// </summary>
            public bool Done;
            /// <summary>The cost of the calculation base quantity (last cost schema line of the header, else the total cost).</summary>
            public decimal Cost;
        }

        private readonly BxPPSBLLModule myBll;
        private readonly BxDBConnectionParams myDB;
        private readonly BxUnitConversionModule myUnits;
        /// <summary>
        /// The make list prices made components that are not calculated from their own bill
        /// (recursion off, a cycle, or a sub-job that could not be added); when it is null they
        /// fall back to the buy list.
        /// </summary>
        private readonly BxPPSDataSet.PriceListRow myBuyPriceList, myMakePriceList;
        /// <summary>
        /// When true, ClearLastCalculatedObjectLines keeps the structure lines of finished objects.
        /// </summary>
        private readonly bool myCollectDetails;
        /// <summary>
        /// Jobs in the order they were added; sub-jobs for made components are appended during a
        /// calculation and come back already done.
        /// </summary>
        private readonly List<Job> myJobs = new List<Job>();
        /// <summary>
        /// Codes registered with CalcExpressionDebugger by Trace, kept so ClearCalculatedObjects
        /// can make the debugger forget them.
        /// </summary>
        private readonly List<string> myDebugCodes = new List<string>();
        private readonly Dictionary<string, BxPPSDataObjectSet.MaCCCostSchemaObjectRow> myCostSchemas = new Dictionary<string, BxPPSDataObjectSet.MaCCCostSchemaObjectRow>();
        private readonly Dictionary<string, BxPPSDataObjectSet.MaCCPriceSchemaObjectRow> myPriceSchemas = new Dictionary<string, BxPPSDataObjectSet.MaCCPriceSchemaObjectRow>();
        /// <summary>
        /// Keyed by item code and also filled by AddProductTree with the caller's row, so Tree and
        /// SubJob find that same row; a code without a bill of materials is cached as null.
        /// </summary>
        private readonly Dictionary<string, BxPPSDataObjectSet.ProductTreesObjectRow> myTrees = new Dictionary<string, BxPPSDataObjectSet.ProductTreesObjectRow>();
        private readonly Dictionary<string, BxPPSDataSet.ItemsRow> myItems = new Dictionary<string, BxPPSDataSet.ItemsRow>();
        /// <summary>
        /// Item codes of the jobs now on the recursion stack; a component found here contains
        /// itself through its own bill of materials.
        /// </summary>
        private readonly HashSet<string> myPath = new HashSet<string>();
        private Dictionary<string, BxPPSDataObjectSet.MaCCCostTypeObjectRow> myCostTypes;
        private BxValidValues myPriceListVV;
        private string myLocalCurrency;
        /// <summary>
        /// One counter for results, lines, cost type rows and schema lines, so every code a
        /// calculator hands out is distinct.
        /// </summary>
        private int myNextCode;

        /// <summary>
        /// unitConversion may be null; time prices then count per hour and operation lines get an
        /// empty time unit.
        /// </summary>
        internal MaCCCalculator(BxPPSBLLModule bll, BxDBConnectionParams dbParams, BxUnitConversionModule unitConversion,
            BxPPSDataSet.PriceListRow buyPriceList, BxPPSDataSet.PriceListRow makePriceList, bool collectCalculationDetails)
        {
            myBll = bll;
            myDB = dbParams;
            myUnits = unitConversion;
            myBuyPriceList = buyPriceList;
            myMakePriceList = makePriceList;
            myCollectDetails = collectCalculationDetails;
            CalculationDate = DateTime.Today;
            // Recursion is on by default, so made components are costed from their own bill of
            // materials unless the caller turns it off.
            Recursively = true;
        }

        /// <summary>Made components are calculated from their own bill of materials (else priced from the price list).</summary>
        public bool Recursively { get; set; }
        /// <summary>Made components are calculated with the schemas of the product, not with their own.</summary>
        public bool RecurseSameSchema { get; set; }
        public DateTime CalculationDate { get; set; }
        public VVCalcType CalculationType { get; set; }
        /// <summary>Keeps how each schema line's value was worked out (for the trace window).</summary>
        public bool DebugCalcResult { get; set; }

        /// <summary>
        /// One row per job in the order added, including the sub-jobs created for made components.
        /// </summary>
        public BxPPSDataObjectSet.MaCCCalculatedObjectObjectList CalculatedObjects { get; } = new BxPPSDataObjectSet.MaCCCalculatedObjectObjectList();
        /// <summary>
        /// Counts every finished job, sub-jobs included, so one CalculateOne can raise it by more
        /// than one.
        /// </summary>
        public int ReadyCount { get { return myJobs.Count(j => j.Done); } }
        public MaCCErrorList ErrorList { get; } = new MaCCErrorList();
        public int ErrorCount { get { return ErrorList.ErrorCount; } }

        /// <summary>The company's price lists (number and name), for the result grids.</summary>
        public BxValidValues PriceListVV
        {
            // Read once on first use; PurchasePrice finds a price list's number here by matching
            // its name.
            get { return myPriceListVV ?? (myPriceListVV = myBll.PriceListsQueryAsValidValues(myDB, true)); }
        }

        #region Adding what is to be calculated

        /// <summary>
        /// Adds the bill of materials; empty schemas are taken from the product. False (with the
        /// reason) when the product has no cost schema or a schema does not exist.
        /// </summary>
        public bool AddProductTree(BxPPSDataObjectSet.ProductTreesObjectRow productTree, string priceSchema, string costSchema, out string errorText)
        {
            errorText = "";
            // On success NewJob has already queued the job and its result row.
            Job job = NewJob(productTree.TreeCodeSBO, priceSchema, costSchema, ref errorText);
            if (job == null)
                return false;
            job.Tree = productTree;
            // Storing the row under its code lets SubJob, which compares trees by reference, reuse
            // this job for the same component.
            myTrees[productTree.TreeCodeSBO] = productTree;
            // The base quantity is the calculation base quantity, else the tree quantity, else 1;
            // for example 0 and 5 give 5, and 0 and 0 give 1.
            decimal baseQuantity = productTree.CalculationBaseQuantity > 0 ? productTree.CalculationBaseQuantity : (productTree.QuantitySBO > 0 ? productTree.QuantitySBO : 1m);
            // Calculate scales material quantities and operation times to this quantity, and the
            // cost schema's last line is the cost of it.
            job.Result.CalculationBaseQuantity = job.Result.QuantityProduced = baseQuantity;
            return true;
        }

        /// <summary>
        /// Adds the production order: calculated from its own lines (pull from routing) or from the
        /// product's bill of materials (standard), for its planned quantity.
        /// </summary>
        public bool AddProductionOrder(BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrder, string priceSchema, string costSchema,
            VVCalcType calculationType, bool usePerpetualInventory, ref string errorMessage)
        {
            // errorMessage is written only on failure; on success the caller's text is left as it
            // was.
            string error = "";
            Job job = NewJob(productionOrder.ItemNoSBO, priceSchema, costSchema, ref error);
            if (job == null)
            {
                errorMessage = error;
                return false;
            }
            if (calculationType == VVCalcType.cltStandard)
            {
                // Standard orders are costed from the product's current bill of materials, at the
                // order's planned quantity.
                job.Tree = Tree(productionOrder.ItemNoSBO);
                if (job.Tree == null)
                {
                    // NewJob already queued the job, so it is taken out of both lists again to
                    // leave no empty result behind; the code it used is not handed back.
                    myJobs.Remove(job);
                    CalculatedObjects.Remove(job.Result);
                    errorMessage = "Item " + productionOrder.ItemNoSBO + " has no bill of materials";
                    return false;
                }
            }
            else // the parameters form reads the order without its lines
                job.Order = productionOrder.ProductionOrders_Lines.Count > 0 ? productionOrder : myBll.ProdOrderGetByDocEntryWithProdOrderLine(myDB, productionOrder.AbsoluteEntrySBO);
            job.Result.ProductionOrderTrans = productionOrder.DocumentNumberSBO.ToString();
            // A planned quantity of zero or less is costed as 1.
            job.Result.CalculationBaseQuantity = job.Result.QuantityProduced = productionOrder.PlannedQuantitySBO > 0 ? productionOrder.PlannedQuantitySBO : 1m;
            return true;
        }

        /// <summary>
        /// Settles the schemas before anything is queued: the cost schema (given or the item's
        /// default) must exist, while the price schema may be empty. Returns null with the reason
        /// in error, leaving the lists untouched.
        /// </summary>
        private Job NewJob(string itemCode, string priceSchema, string costSchema, ref string error)
        {
            string reason;
            // reason carries the lookup's explanation of why the item has no default cost schema.
            if (string.IsNullOrEmpty(costSchema))
                costSchema = myBll.MaCCCostSchemaGetDefaultForItem(myDB, itemCode, out reason);
            else
                reason = "";
            if (string.IsNullOrEmpty(costSchema))
            {
                error = reason;
                return null;
            }
            // CostSchema reads and caches the schema; a missing one is cached as null, so later
            // checks of that code do not read again.
            if (CostSchema(costSchema) == null)
            {
                error = "Cost schema " + costSchema + " does not exist";
                return null;
            }
            // No price schema after the default lookup is allowed; ApplyPriceSchema then adds no
            // price lines.
            if (string.IsNullOrEmpty(priceSchema))
                priceSchema = myBll.MaCCPriceSchemaGetDefaultForItem(myDB, itemCode, ref reason);
            // Only a named price schema is checked; an empty name means no price schema.
            if (!string.IsNullOrEmpty(priceSchema) && PriceSchema(priceSchema) == null)
            {
                error = "Price schema " + priceSchema + " does not exist";
                return null;
            }
            // A missing item is not an error here; the result just shows an empty name.
            BxPPSDataSet.ItemsRow item = Item(itemCode);
            Job job = new Job { Result = new BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow() };
            // Code and Name take the same next code, for example "MaCC1" for the first object.
            job.Result.Code = job.Result.Name = NextCode();
            job.Result.ItemCodeTrans = itemCode;
            job.Result.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
            job.Result.CostSchema = costSchema;
            job.Result.PriceSchema = priceSchema ?? "";
            job.Result.Error = "";
            // Queued and published at the same time; FilterErrors and ClearCalculatedObjects also
            // take both out together.
            myJobs.Add(job);
            CalculatedObjects.Add(job.Result);
            return job;
        }

        #endregion

        #region Calculating

        /// <summary>Calculates the next object that is not calculated yet; false when none is left.</summary>
        public bool CalculateOne()
        {
            // Jobs are taken in list order, so sub-jobs appended by earlier calculations are
            // usually done and skipped.
            Job job = myJobs.FirstOrDefault(j => !j.Done);
            if (job == null)
                return false;
            // May calculate and append sub-jobs for made components before returning.
            Calculate(job);
            return true;
        }

        private void Calculate(Job job)
        {
            BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result = job.Result;
            // Every quantity and time below is for this base quantity.
            decimal quantity = result.CalculationBaseQuantity;
            // Added before the lines are built so AddMaterialLine sees this item on the path; the
            // finally block removes it again.
            myPath.Add(result.ItemCodeTrans);
            try
            {
                // The header has hierarchy "0" and always comes first in Lines; the lines below
                // are numbered "0.1", "0.2" and so on.
                BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow header = NewLine(result.ItemCodeTrans, "0", result.CostSchema);
                header.IsHeaderTrans = true;
                header.RowType = BxPPSDataSet.VVBOMRowTypeEnum.Product;
                header.QuantityProduced = quantity;
                result.Lines.Clear();
                result.Lines.Add(header);
                // n counts every source line, skipped ones included, so the hierarchy numbers can
                // have gaps.
                int n = 0;
                if (job.Order != null)
                {
                    foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in job.Order.ProductionOrders_Lines)
                    {
                        string hierarchy = "0." + (++n);
                        // The operation is read once and stored back on the order line.
                        if (line.ProductionOrdersOperation == null && line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation) // lines are read without their operations
                            line.ProductionOrdersOperation = myBll.ProdOrderOperationGetByCode(myDB, line.BxID, true);
                        // Job time is scaled from time base to quantity: 60 s per 10 pieces at 100
                        // pieces gives 600 s, and a time base below 1 counts as 1. The cost
                        // amounts are tagged as order amounts, so AddOperationLine passes no
                        // operation code on.
                        if (line.ProductionOrdersOperation != null)
                            AddOperationLine(result, hierarchy, line.ProductionOrdersOperation.Code, line.ProductionOrdersOperation.OperationCode,
                                line.ProductionOrdersOperation.SetupTimeInSeconds, line.ProductionOrdersOperation.JobTimeInSeconds * quantity / Math.Max(1, line.ProductionOrdersOperation.TimeBase),
                                line.ProductionOrdersOperation.TeardownTimeInSeconds, Cycles(quantity, line.ProductionOrdersOperation.OperationQuantity), quantity,
                                line.ProductionOrdersOperation.ResourceRequirements.FindRowByResourceTypeWorkCenter()?.PreferredWorkCenter,
                                line.ProfitCenter, line.ProductionOrdersOperation.CostAmounts, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder, line.ProductionOrdersOperation.IsOutsourced,
                                line.ProductionOrdersOperation.ResourceRequirements.Select(r => r.Feature).Where(f => !string.IsNullOrEmpty(f)));
                        else if (line.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                            AddMaterialLine(result, hierarchy, line.ItemNoSBO, line.PlannedQuantitySBO, line.RowType, job);
                    }
                    // The order's own cost amounts go on the header with zero times, one cycle and
                    // the base quantity, so only their cycle, quantity and fix amounts add cost.
                    AddCostAmounts(header, null, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder, Convert.ToString(job.Order.AbsoluteEntrySBO), 0, 0, 0, 1, quantity);
                }
                else
                {
                    // factor rescales component quantities from the tree quantity: a tree for 2
                    // pieces costed for 10 gives a factor of 5, so 3 units of a component become
                    // 15.
                    decimal factor = quantity / (job.Tree.QuantitySBO > 0 ? job.Tree.QuantitySBO : 1m);
                    foreach (BxPPSDataObjectSet.ProductTrees_LinesObjectRow line in job.Tree.ProductTrees_Lines)
                    {
                        string hierarchy = "0." + (++n);
                        // A line counts as an operation by its row type or by an operation already
                        // attached to it.
                        if (line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation || line.Operation != null)
                        {
                            BxPPSDataObjectSet.ProductTreeOperationObjectRow operation = line.Operation
                                ?? myBll.ProductTreeOperationGetByCode(myDB, line.BxID.ToString(), true, false);
                            if (operation == null)
                            {
                                // The error goes on the header and the result, and the line is
                                // skipped.
                                Error(result, header, "Operation of line " + line.LineNumberSBO + " of " + result.ItemCodeTrans + " not found");
                                continue;
                            }
                            BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow workCenter = operation.ResourceRequirements.FindRowByResourceTypeWorkCenter();
                            // Cost amounts already on the operation row are used; otherwise they
                            // are read by the operation's code.
                            BxPPSDataObjectSet.MaCCCostAmountObjectList amounts = operation.CostAmounts.Count > 0 ? operation.CostAmounts
                                : myBll.ProductTreeOperationCostAmountsQueryByObjEntry(myDB, operation.Code);
                            // Unlike materials, operation times use the base quantity directly,
                            // not factor; cycles for 100 pieces at 30 per cycle are ceiling(3.33)
                            // = 4.
                            AddOperationLine(result, hierarchy, operation.Code, operation.OperationCode, operation.SetupTimeInSeconds,
                                operation.JobTimeInSeconds * quantity / Math.Max(1m, operation.TimeBase), operation.TeardownTimeInSeconds,
                                Cycles(quantity, operation.OperationQuantity), quantity, workCenter == null ? null : workCenter.PreferredWorkCenter,
                                line.ProfitCenter, amounts, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProductTree, operation.IsOutsourced,
                                operation.ResourceRequirements.Select(r => r.Feature).Where(f => !string.IsNullOrEmpty(f)));
                        }
                        else
                            AddMaterialLine(result, hierarchy, line.ItemCodeSBO, line.QuantitySBO * factor, line.RowType, job);
                    }
                    // The tree's own cost amounts go on the header with zero times, one cycle and
                    // the base quantity.
                    AddCostAmounts(header, null, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProductTree, job.Tree.TreeCodeSBO, 0, 0, 0, 1, quantity);
                }
                // The header keeps its own amounts from above and adds each line's times and costs
                // on top; OperationCost, MaterialCost and TotalCost are left to Totals.
                foreach (BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line in result.Lines.Where(l => !l.IsHeaderTrans))
                {
                    foreach (PropertyInfo p in CostFields)
                        p.SetValue(header, (decimal)p.GetValue(header) + (decimal)p.GetValue(line));
                    // the header's costs by cost type are those of its lines too (source fields restricted to a cost type)
                    header.CostTypes.AddRange(line.CostTypes);
                }
                // Totals runs after the summing, so the header totals cover its own amounts and
                // all lines.
                foreach (BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line in result.Lines)
                    Totals(line);

                // Only the header shares this dictionary; each other line gets a new one, so
                // intermediate costs reach the price schema only from the header's cost schema.
                Dictionary<string, decimal> intermediate = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
                foreach (BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line in result.Lines)
                {
                    decimal last = ApplyCostSchema(result, line, line.IsHeaderTrans ? intermediate : new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase));
                    if (line.IsHeaderTrans)
                        job.Cost = last;
                }
                ApplyPriceSchema(result, header, intermediate, job.Cost);
            }
            finally
            {
                // Runs on success and on exception, so the item leaves the path and the job counts
                // as done; the exception still propagates to the caller.
                myPath.Remove(result.ItemCodeTrans);
                job.Done = true;
            }
        }

        /// <summary>
        /// With no per-cycle quantity every piece is a cycle; otherwise partial cycles round up, as
        /// 10 pieces at 4 per cycle give 3.
        /// </summary>
        private static decimal Cycles(decimal quantity, decimal perCycle)
        {
            return perCycle > 0 ? Math.Ceiling(quantity / perCycle) : quantity;
        }

        /// <summary>
        /// Operation lines pass a null item code, so no item is read and the code and name start
        /// empty.
        /// </summary>
        private BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow NewLine(string itemCode, string hierarchy, string costSchema)
        {
            BxPPSDataSet.ItemsRow item = itemCode == null ? null : Item(itemCode);
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line = new BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow();
            line.Code = line.Name = NextCode();
            line.Hierarchy = hierarchy;
            line.ItemCodeTrans = itemCode ?? "";
            line.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
            line.CostSchema = costSchema;
            line.Error = "";
            return line;
        }

        /// <summary>
        /// A material line is costed one of three ways: a by-product as a credit, a made component
        /// from its own calculation, or anything else from a price list.
        /// </summary>
        private void AddMaterialLine(BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result, string hierarchy, string itemCode, decimal quantity,
            BxPPSDataSet.VVBOMRowTypeEnum rowType, Job job)
        {
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line = NewLine(itemCode, hierarchy, result.CostSchema);
            line.RowType = rowType;
            result.Lines.Add(line);
            // By-products always use the buy price list, and their cost is negative so it lowers
            // material cost: 2 units at 5 give -10.
            if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.ByProduct)
            {
                line.ByProductQuantity = quantity;
                line.ByProductPrice = PurchasePrice(itemCode, job);
                line.ByProductCost = -quantity * line.ByProductPrice;
                return;
            }
            // The tree is read even with recursion off, because being made decides which price
            // list the fallback uses.
            BxPPSDataObjectSet.ProductTreesObjectRow tree = Tree(itemCode);
            bool made = tree != null;
            if (!Recursively)
                tree = null;
            // The item is being calculated further up the path, so recursing would not end; it is
            // flagged and priced from the make price list instead.
            if (tree != null && myPath.Contains(itemCode))
            {
                Error(result, line, "The bill of materials of " + itemCode + " contains itself");
                tree = null;
            }
            if (tree != null)
            {
                // Null means the component could not be queued; SubJob has already warned, and the
                // line falls through to the price list.
                Job sub = SubJob(tree, result);
                if (sub != null)
                {
                    // Calculated now, ahead of the parent's schemas, because the parent needs its
                    // cost; the sub-job stays queued as done.
                    if (!sub.Done)
                        Calculate(sub);
                    // The line takes the component's cost schema, so ApplyCostSchema runs that
                    // schema for this line.
                    line.CostSchema = sub.Result.CostSchema;
                    line.InhouseQuantity = quantity;
                    // Unit price is the component's cost over its base quantity, which is never
                    // zero: a cost of 50 for 10 gives 5, so 3 units cost 15.
                    line.InhousePrice = sub.Cost / sub.Result.CalculationBaseQuantity;
                    line.InhouseCost = quantity * line.InhousePrice;
                    // The component's error is shown on this line only; the parent's result error
                    // stays as it was, so FilterErrors still treats the parent as valid.
                    if (!string.IsNullOrEmpty(sub.Result.Error))
                        line.Error = sub.Result.Error;
                    return;
                }
            }
            // The price list fallback for bought items, for made items when recursion is off or a
            // cycle was found, and when no sub-job could be queued.
            line.PurchasedQuantity = quantity;
            line.PurchasingPrice = PurchasePrice(itemCode, job, made);
            line.PurchasingCost = quantity * line.PurchasingPrice;
        }

        /// <summary>The object that calculates a made component (the same one for every use of it).</summary>
        private Job SubJob(BxPPSDataObjectSet.ProductTreesObjectRow tree, BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow parent)
        {
            // With RecurseSameSchema the product's schemas are forced on the component; otherwise
            // null lets NewJob take the component's own defaults.
            string costSchema = RecurseSameSchema ? parent.CostSchema : null;
            string priceSchema = RecurseSameSchema ? parent.PriceSchema : null;
            // An existing job is reused if it is for the same tree row, is not an order job and,
            // when schemas are forced, has the same cost schema; a queued top-level job may be
            // picked and calculated now.
            Job sub = myJobs.FirstOrDefault(j => j.Tree == tree && j.Order == null && (costSchema == null || j.Result.CostSchema == costSchema));
            if (sub != null)
                return sub;
            string error;
            // A component without schemas of its own is calculated with the product's.
            if (!AddProductTree(tree, priceSchema, costSchema, out error) && (costSchema != null || !AddProductTree(tree, parent.PriceSchema, parent.CostSchema, out error)))
            {
                // The warning is filed under the parent's code, and the caller then prices the
                // component from the list.
                ErrorList.Add(new MaCCError(BxPPSDataSet.VVMRPErrorEntryTypeEnum.Warning, tree.TreeCodeSBO + ": " + error + "; priced from the price list", parent.Code));
                return null;
            }
            // A successful AddProductTree appended its job last, and a failed first try appended
            // nothing.
            return myJobs[myJobs.Count - 1];
        }

        /// <summary>The price of a component from the purchase price list (0 with a warning when it has none).</summary>
        private decimal PurchasePrice(string itemCode, Job job, bool made = false)
        {
            // A list is found by matching its name in PriceListVV and taking the key as a number.
            // If that gives nothing, the calculated product's tree price list is used, then list
            // 1.
            BxPPSDataSet.PriceListRow list = made && myMakePriceList != null ? myMakePriceList : myBuyPriceList;
            int priceList = 0;
            if (list != null)
                int.TryParse(PriceListVV.Where(v => v.Value == list.PriceListNameSBO).Select(v => v.Key).FirstOrDefault(), out priceList);
            if (priceList == 0 && job.Tree != null)
                priceList = job.Tree.PriceListSBO;
            if (priceList == 0)
                priceList = 1;
            string currency;
            // A zero price counts as no price: a warning is filed under the job's code and the
            // line costs nothing.
            decimal price = myBll.MaCCItemPrice(myDB, itemCode, priceList, out currency);
            if (price == 0m)
                ErrorList.Add(new MaCCError(BxPPSDataSet.VVMRPErrorEntryTypeEnum.Warning, itemCode + ": no price in price list " + priceList, job.Result.Code));
            return price;
        }

        /// <summary>
        /// Operation lines show the manufacturing operation code as their item code, and their
        /// times are kept in seconds. Cost amounts are gathered from up to five sources: the
        /// operation's own amounts, the manufacturing operation, the work center, each resource
        /// feature and the profit center.
        /// </summary>
        private void AddOperationLine(BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result, string hierarchy, string operationCode, string manufacturingOperation,
            decimal setupSeconds, decimal jobSeconds, decimal teardownSeconds, decimal cycles, decimal quantity, string workCenter, string profitCenter,
            BxPPSDataObjectSet.MaCCCostAmountObjectList operationAmounts, BxPPSDataSet.MaCCCostAmountRow.ParentEnum treeOrOrder, bool outsourced,
            IEnumerable<string> features = null)
        {
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line = NewLine(null, hierarchy, result.CostSchema);
            line.RowType = BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            line.ItemCodeTrans = manufacturingOperation ?? "";
            line.WorkCenterCode = workCenter ?? "";
            line.SetupTime = setupSeconds;
            line.JobTime = jobSeconds;
            line.TeardownTime = teardownSeconds;
            line.CycleCount = cycles;
            line.QuantityProduced = quantity;
            // The seconds unit code labels the stored times; it is empty without a unit module.
            BxPPSDataSet.TimeUnitsRow seconds = myUnits == null ? null : myUnits.TimeUnits.GetSecondsUnit();
            line.TimeUnit = seconds == null ? "" : seconds.Code;
            // An outsourced operation records only its quantity here; no outsourcing cost is added
            // by this method.
            if (outsourced)
                line.OutsourcedQuantity = quantity;
            result.Lines.Add(line);
            foreach (BxPPSDataObjectSet.MaCCCostAmountObjectRow amount in operationAmounts)
                AddCostAmount(line, amount, treeOrOrder == BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProdOrder ? null : operationCode, setupSeconds, jobSeconds, teardownSeconds, cycles, quantity);
            if (!string.IsNullOrEmpty(manufacturingOperation))
                AddCostAmounts(line, null, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ManufacturingOperation, manufacturingOperation, setupSeconds, jobSeconds, teardownSeconds, cycles, quantity);
            if (!string.IsNullOrEmpty(workCenter))
                AddCostAmounts(line, null, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.WorkCenter, workCenter, setupSeconds, jobSeconds, teardownSeconds, cycles, quantity);
            // Each feature is queried once per resource requirement that names it.
            foreach (string feature in features ?? Enumerable.Empty<string>())
                AddCostAmounts(line, null, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ResourceFeature, feature, setupSeconds, jobSeconds, teardownSeconds, cycles, quantity);
            if (!string.IsNullOrEmpty(profitCenter))
                AddCostAmounts(line, null, BxPPSDataSet.MaCCCostAmountRow.ParentEnum.ProfitCenter, profitCenter, setupSeconds, jobSeconds, teardownSeconds, cycles, quantity);
        }

        /// <summary>
        /// Reads the cost amounts stored for one owner (parent kind and key) and prices each onto
        /// the line.
        /// </summary>
        private void AddCostAmounts(BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line, string operationCode, BxPPSDataSet.MaCCCostAmountRow.ParentEnum parent, string key,
            decimal setupSeconds, decimal jobSeconds, decimal teardownSeconds, decimal cycles, decimal quantity)
        {
            foreach (BxPPSDataObjectSet.MaCCCostAmountObjectRow amount in myBll.MaCCCostAmountQuery(myDB, parent, key))
                AddCostAmount(line, amount, operationCode, setupSeconds, jobSeconds, teardownSeconds, cycles, quantity);
        }

        /// <summary>
        /// Prices one cost amount by its cost type: the time amounts per time unit of the cost type
        /// (hours when it has none), cycles and quantity per piece, the fix amount once.
        /// </summary>
        private void AddCostAmount(BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line, BxPPSDataObjectSet.MaCCCostAmountObjectRow amount, string operationCode,
            decimal setupSeconds, decimal jobSeconds, decimal teardownSeconds, decimal cycles, decimal quantity)
        {
            BxPPSDataObjectSet.MaCCCostTypeObjectRow costType;
            // Amounts without a cost type, or with one not in the cost type table, are skipped
            // without a message.
            if (string.IsNullOrEmpty(amount.CostType) || !CostTypes.TryGetValue(amount.CostType, out costType))
                return;
            // Time amounts are priced per hour unless the cost type names a time unit with a
            // positive number of seconds.
            decimal unitSeconds = 3600m;
            BxPPSDataSet.TimeUnitsRow unit = myUnits == null || string.IsNullOrEmpty(costType.TimeUnit) ? null : myUnits.TimeUnits.Get(costType.TimeUnit);
            if (unit != null && BxTimeUnits.SecondsOf(unit) > 0)
                unitSeconds = BxTimeUnits.SecondsOf(unit);
            BxPPSDataObjectSet.MaCCCalculatedCostTypeOfObjectLineObjectRow cost = new BxPPSDataObjectSet.MaCCCalculatedCostTypeOfObjectLineObjectRow();
            cost.Code = cost.Name = NextCode();
            cost.CostType = costType.Code;
            cost.CostName = costType.Name;
            cost.Price = costType.Price;
            cost.PriceUoM = costType.TimeUnit;
            cost.SetupAmount = amount.SetupAmount;
            // Example: setup amount 1, price 60 per hour and 1800 s of setup give 1 × 60 × 1800 /
            // 3600 = 30.
            cost.SetupCost = amount.SetupAmount * costType.Price * setupSeconds / unitSeconds;
            cost.JobAmount = amount.JobAmount;
            cost.JobCost = amount.JobAmount * costType.Price * jobSeconds / unitSeconds;
            cost.TeardownAmount = amount.TeardownAmount;
            cost.TeardownCost = amount.TeardownAmount * costType.Price * teardownSeconds / unitSeconds;
            cost.CycleAmount = amount.CycleAmount;
            // Cycle, quantity and fix amounts ignore the time unit: cycle amount 2 at price 1.5
            // over 4 cycles gives 12.
            cost.CycleCost = amount.CycleAmount * costType.Price * cycles;
            cost.QuantityAmount = amount.QuantityAmount;
            cost.QuantityCost = amount.QuantityAmount * costType.Price * quantity;
            cost.FixAmount = amount.FixAmount;
            cost.FixCost = amount.FixAmount * costType.Price;
            cost.ProfitCenter = amount.ProfitCenter;
            cost.ResourceFeature = amount.ResourceFeature;
            cost.WorkCenter = amount.WorkCenter;
            cost.ManufacturingOperation = amount.ManufacturingOperation;
            cost.ProductTree = amount.ProductTree;
            // The amount's own product tree operation wins; otherwise the operation code passed
            // in, if any.
            cost.ProductTreeOperation = string.IsNullOrEmpty(amount.ProductTreeOperation) ? operationCode : amount.ProductTreeOperation;
            // The row is kept on the line for source fields restricted to a cost type and for
            // Trace, and its six costs are added to the line's cost fields.
            line.CostTypes.Add(cost);
            line.SetupCost += cost.SetupCost;
            line.JobCost += cost.JobCost;
            line.TeardownCost += cost.TeardownCost;
            line.CycleCost += cost.CycleCost;
            line.QuantityCosts += cost.QuantityCost;
            line.FixCost += cost.FixCost;
        }

        /// <summary>
        /// Fields added from each line into the header, times included; quantities and the three
        /// totals are left out, as Totals recomputes those.
        /// </summary>
        private static readonly string[] theSummedFields = { "SetupTime", "JobTime", "TeardownTime", "SetupCost", "JobCost", "TeardownCost", "CycleCost", "QuantityCosts",
            "FixCost", "PurchasingCost", "OutsourcingCost", "InhouseCost", "ByProductCost" };
        private static readonly PropertyInfo[] CostFields = theSummedFields.Select(f => typeof(BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow).GetProperty(f)).ToArray();

        /// <summary>
        /// Example: setup 30 and job 20 give operation cost 50; purchasing 15 and in-house 15 give
        /// material 30; total 80. A by-product's negative cost lowers material cost.
        /// </summary>
        private static void Totals(BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line)
        {
            line.OperationCost = line.SetupCost + line.JobCost + line.TeardownCost + line.CycleCost + line.QuantityCosts + line.FixCost;
            line.MaterialCost = line.PurchasingCost + line.OutsourcingCost + line.InhouseCost + line.ByProductCost;
            line.TotalCost = line.MaterialCost + line.OperationCost;
        }

        /// <summary>The structure line's value of a field (MaterialCost, JobCost...), restricted to a cost type when one is given.</summary>
        private static decimal? Field(BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line, string field, string costType)
        {
            // Null also comes back for a name that is not a decimal property; names match
            // case-insensitively.
            if (string.IsNullOrEmpty(field))
                return null;
            if (!string.IsNullOrEmpty(costType))
            {
                // The line's QuantityCosts is named QuantityCost on the cost type rows.
                string costField = string.Equals(field, "QuantityCosts", StringComparison.OrdinalIgnoreCase) ? "QuantityCost" : field;
                PropertyInfo p = typeof(BxPPSDataObjectSet.MaCCCalculatedCostTypeOfObjectLineObjectRow).GetProperty(costField, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p == null || p.PropertyType != typeof(decimal))
                    return null;
                // Sums that field over the line's rows of that cost type, for example JobCost 10
                // and 5 give 15; a cost type with no rows gives 0.
                return line.CostTypes.Where(c => string.Equals(c.CostType, costType, StringComparison.OrdinalIgnoreCase)).Sum(c => (decimal)p.GetValue(c));
            }
            PropertyInfo q = typeof(BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow).GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return q == null || q.PropertyType != typeof(decimal) ? (decimal?)null : (decimal)q.GetValue(line);
        }

        /// <summary>
        /// Works out the cost schema's lines for a structure line, in line order; a line without a
        /// formula is its value plus its source fields. A line with an intermediate cost stores its
        /// result there. The result of the last line.
        /// </summary>
        private decimal ApplyCostSchema(BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result, BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line, Dictionary<string, decimal> intermediate)
        {
            // Without a cost schema the line's total cost is the result and no schema lines are
            // added.
            BxPPSDataObjectSet.MaCCCostSchemaObjectRow schema = CostSchema(line.CostSchema);
            decimal last = line.TotalCost;
            if (schema == null)
                return last;
            Dictionary<string, decimal> lineResults = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            // Lines run by line number with a missing number as 0; ties keep their stored order.
            foreach (BxPPSDataSet.MaCCCostSchemaLineRow schemaLine in schema.Lines.OrderBy(l => l.IsNull("LineNo") ? 0 : l.LineNo))
            {
                BxPPSDataObjectSet.MaCCCalculatedCostSchemaLineObjectRow calculated = new BxPPSDataObjectSet.MaCCCalculatedCostSchemaLineObjectRow();
                calculated.Code = calculated.Name = NextCode();
                calculated.LineNo = schemaLine.IsNull("LineNo") ? 0 : schemaLine.LineNo;
                calculated.LineID = schemaLine.IsNull("LineID") ? 0 : schemaLine.LineID;
                calculated.Description = schemaLine.IsNull("Description") ? "" : schemaLine.Description;
                calculated.IntermadiateCost = schemaLine.IsNull("IntermediateCost") ? "" : schemaLine.IntermediateCost;
                decimal value = schemaLine.IsNull("Value") ? 0m : schemaLine.Value;
                // Up to ten sources, named S0 to S9, one for each filled source field; an unknown
                // field gives a null value.
                Dictionary<string, decimal?> sources = new Dictionary<string, decimal?>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < 10; i++)
                {
                    string field = schemaLine.IsNull("SourceField" + i) ? null : Convert.ToString(schemaLine["SourceField" + i]);
                    string costType = schemaLine.IsNull("CostType" + i) ? null : Convert.ToString(schemaLine["CostType" + i]);
                    if (!string.IsNullOrEmpty(field))
                        sources["S" + i] = Field(line, field, costType);
                }
                string formula = schemaLine.IsNull("Formula") ? "" : schemaLine.Formula.Trim();
                string error = null;
                decimal lineResult;
                // Example: value 10 plus S0 = MaterialCost 80 and S1 = JobCost 20 gives 110; null
                // sources count as 0.
                if (formula.Length == 0)
                    lineResult = value + sources.Values.Sum(v => v ?? 0m);
                else
                    lineResult = MaCCFormula.Evaluate(formula, name => Resolve(name, value, sources, lineResults, intermediate, line), out error);
                calculated.Result = lineResult;
                calculated.Error = error ?? "";
                // An evaluation error is filed on the line, the result and ErrorList, and the
                // line's result is still stored and used.
                if (error != null)
                    Error(result, line, error);
                // A line with a line ID can be named "L" plus its ID (as "L3") by the lines after
                // it; ID 0 cannot be named.
                if (calculated.LineID != 0)
                    lineResults["L" + calculated.LineID] = lineResult;
                // The value goes under its intermediate cost name for later lines; only the
                // header's dictionary outlives this call.
                if (calculated.IntermadiateCost.Length > 0)
                    intermediate[calculated.IntermadiateCost] = lineResult;
                if (DebugCalcResult && formula.Length > 0)
                    Trace(calculated.Code, formula, name => Resolve(name, value, sources, lineResults, intermediate, line), schemaLine, line);
                line.CostSchemaLines.Add(calculated);
                // The last line's result, the total cost when there are no lines, is what the
                // header's job cost becomes.
                last = lineResult;
            }
            return last;
        }

        /// <summary>
        /// Resolves a formula name in order: V for the line's value, then S sources (an unknown
        /// field gives 0), then line results by "L" ID, then intermediate costs, then any decimal
        /// field of the line by name; otherwise null.
        /// </summary>
        private static decimal? Resolve(string name, decimal value, Dictionary<string, decimal?> sources, Dictionary<string, decimal> lineResults,
            Dictionary<string, decimal> intermediate, BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line)
        {
            decimal found;
            decimal? source;
            if (string.Equals(name, "V", StringComparison.OrdinalIgnoreCase))
                return value;
            if (sources.TryGetValue(name, out source))
                return source ?? 0m;
            if (lineResults.TryGetValue(name, out found) || intermediate.TryGetValue(name, out found))
                return found;
            return line == null ? null : Field(line, name, null);
        }

        /// <summary>The price schema's lines for the product; a line with a price list gives the new price per unit for it.</summary>
        private void ApplyPriceSchema(BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result, BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow header,
            Dictionary<string, decimal> intermediate, decimal cost)
        {
            // Cleared first so the result holds only this run's lines; without a price schema it
            // stays empty.
            result.PriceSchemaLines.Clear();
            BxPPSDataObjectSet.MaCCPriceSchemaObjectRow schema = string.IsNullOrEmpty(result.PriceSchema) ? null : PriceSchema(result.PriceSchema);
            if (schema == null)
                return;
            // The local currency is read once and then used for every result.
            if (myLocalCurrency == null)
                myLocalCurrency = myBll.MaCCGetLocalCurrency(myDB);
            Dictionary<string, decimal> lineResults = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            // Formulas can name Cost, the header's cost schema result; price lines have no source
            // fields otherwise.
            Dictionary<string, decimal?> sources = new Dictionary<string, decimal?>(StringComparer.OrdinalIgnoreCase) { { "Cost", cost } };
            foreach (BxPPSDataSet.MaCCPriceSchemaLineRow schemaLine in schema.Lines.OrderBy(l => l.IsNull("LineNo") ? 0 : l.LineNo))
            {
                BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectRow calculated = new BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectRow();
                calculated.Code = calculated.Name = NextCode();
                calculated.LineNo = schemaLine.IsNull("LineNo") ? 0 : schemaLine.LineNo;
                calculated.LineID = schemaLine.IsNull("LineID") ? 0 : schemaLine.LineID;
                calculated.Description = schemaLine.IsNull("Description") ? "" : schemaLine.Description;
                calculated.IntermediateCost = schemaLine.IsNull("IntermediateCost") ? "" : schemaLine.IntermediateCost;
                calculated.PriceListTrans = schemaLine.IsNull("PriceList") ? 0 : schemaLine.PriceList;
                calculated.LocalCurrency = calculated.CurrencyTrans = myLocalCurrency;
                decimal value = schemaLine.IsNull("Value") ? 0m : schemaLine.Value;
                string formula = schemaLine.IsNull("Formula") ? "" : schemaLine.Formula.Trim();
                string error = null;
                decimal found;
                // Without a formula, a line naming an intermediate cost the header stored takes
                // that value, for example 120; else it takes its own value.
                if (formula.Length > 0)
                    calculated.Result = MaCCFormula.Evaluate(formula, name => Resolve(name, value, sources, lineResults, intermediate, header), out error);
                else if (calculated.IntermediateCost.Length > 0 && intermediate.TryGetValue(calculated.IntermediateCost, out found))
                    calculated.Result = found;
                else
                    calculated.Result = value;
                if (error != null)
                    Error(result, header, error);
                calculated.Error = error ?? "";
                // The per-unit result divides by the base quantity: 120 for 10 pieces gives 12.
                calculated.ResultPerUnit = result.CalculationBaseQuantity == 0 ? 0 : calculated.Result / result.CalculationBaseQuantity;
                // Only lines with a price list get prices: the old one read from that list and the
                // new one rounded to six decimals.
                if (calculated.PriceListTrans != 0)
                {
                    string currency;
                    calculated.OldPrice = myBll.MaCCItemPrice(myDB, result.ItemCodeTrans, calculated.PriceListTrans, out currency);
                    calculated.NewPrice = calculated.NewPricePerUnitTrans = Math.Round(calculated.ResultPerUnit, 6);
                }
                // Price lines can name earlier price lines as "L" plus ID but do not store
                // intermediate costs.
                if (calculated.LineID != 0)
                    lineResults["L" + calculated.LineID] = calculated.Result;
                // No schema line is passed, so the trace has no source-field breakdown.
                if (DebugCalcResult && formula.Length > 0)
                    Trace(calculated.Code, formula, name => Resolve(name, value, sources, lineResults, intermediate, header), null, header);
                result.PriceSchemaLines.Add(calculated);
            }
        }

        /// <summary>Keeps, under the result line's code, each name of the formula with its value and where it came from.</summary>
        private void Trace(string resultCode, string formula, Func<string, decimal?> resolve, BxPPSDataSet.MaCCCostSchemaLineRow schemaLine,
            BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line)
        {
            // Each name in the formula gets its value to six decimals, or "?" when it cannot be
            // resolved.
            CalcExpressionDebugger debugger = new CalcExpressionDebugger();
            foreach (string name in MaCCFormula.Names(formula))
            {
                decimal? value = resolve(name);
                CalcExpressionDebugLine entry = new CalcExpressionDebugLine { Field = name, Value = value == null ? "?" : value.Value.ToString("0.######"), Source = formula };
                int n;
                // Only S0 to S9 with a filled source field get a breakdown of the field by each
                // cost type on the line.
                if (schemaLine != null && name.Length == 2 && char.ToUpperInvariant(name[0]) == 'S' && int.TryParse(name.Substring(1), out n) && !schemaLine.IsNull("SourceField" + n))
                {
                    string field = Convert.ToString(schemaLine["SourceField" + n]);
                    string costType = schemaLine.IsNull("CostType" + n) ? "" : Convert.ToString(schemaLine["CostType" + n]);
                    // The label shows the restricting cost type, or every distinct cost type on
                    // the line when the field is not restricted.
                    entry.CostEntry = new CalcDebugEntry(field, entry.Value, costType.Length > 0 ? "(" + costType + ")" : string.Join("", line.CostTypes.Select(c => "(" + c.CostType + ")").Distinct()));
                    entry.CostDebugger = new CalcCostDebugger();
                    foreach (var byType in line.CostTypes.GroupBy(c => c.CostType))
                    {
                        decimal? part = Field(line, field, byType.Key);
                        entry.CostEntry.Parts.Add(new CalcDebugEntry(field, (part ?? 0m).ToString("0.######"), "(" + byType.Key + ")"));
                        // Each cost type's entry holds its total of all six cost parts, under the
                        // name of its first row, with one part per cost field.
                        CalcDebugEntry source = new CalcDebugEntry(byType.Key, byType.Sum(c => c.SetupCost + c.JobCost + c.TeardownCost + c.CycleCost + c.QuantityCost + c.FixCost).ToString("0.######"),
                            byType.First().CostName);
                        foreach (string costField in new[] { "SetupCost", "JobCost", "TeardownCost", "CycleCost", "QuantityCost", "FixCost" })
                            source.Parts.Add(new CalcDebugEntry(costField == "QuantityCost" ? "QuantityCosts" : costField, (Field(line, costField, byType.Key) ?? 0m).ToString("0.######"), byType.Key));
                        entry.CostDebugger.Sources[byType.Key] = source;
                    }
                }
                debugger.Lines.Add(entry);
            }
            // Registered under the schema line's code and remembered for ClearCalculatedObjects.
            debugger.Register(resultCode);
            myDebugCodes.Add(resultCode);
        }

        /// <summary>
        /// The line gathers every message joined by "; ", the result keeps only the first one, and
        /// each message is filed in ErrorList as an error.
        /// </summary>
        private void Error(BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result, BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line, string message)
        {
            line.Error = string.IsNullOrEmpty(line.Error) ? message : line.Error + "; " + message;
            if (string.IsNullOrEmpty(result.Error))
                result.Error = message;
            ErrorList.Add(new MaCCError(BxPPSDataSet.VVMRPErrorEntryTypeEnum.Error, result.ItemCodeTrans + ": " + message, result.Code));
        }

        #endregion

        #region Results

        /// <summary>
        /// The new prices of the calculated products for the price lists their price schema names,
        /// against the prices the lists hold now; a changed price is marked to be written.
        /// </summary>
        public BxPPSDataObjectSet.MaCCCalculatedPriceObjectList GetCalculatedPrices()
        {
            // Covers every calculated object's price lines that name a price list; codes run 1, 2,
            // 3 in output order.
            BxPPSDataObjectSet.MaCCCalculatedPriceObjectList prices = new BxPPSDataObjectSet.MaCCCalculatedPriceObjectList();
            foreach (BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result in CalculatedObjects)
                foreach (BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectRow line in result.PriceSchemaLines.Where(l => l.PriceListTrans != 0))
                {
                    BxPPSDataObjectSet.MaCCCalculatedPriceObjectRow price = new BxPPSDataObjectSet.MaCCCalculatedPriceObjectRow();
                    price.Code = price.Name = (prices.Count + 1).ToString();
                    price.ItemCodeTrans = result.ItemCodeTrans;
                    price.PriceListTrans = line.PriceListTrans;
                    price.OldPriceTrans = line.OldPrice;
                    price.NewPriceTrans = line.NewPrice;
                    price.DifferenceTrans = line.NewPrice - line.OldPrice;
                    price.CurrencyTrans = line.CurrencyTrans;
                    // Example: old 10 and new 12.5 give a difference of 2.5, so the price is
                    // marked for update; equal prices are not.
                    price.UpdateItTrans = price.DifferenceTrans != 0m;
                    prices.Add(price);
                }
            return prices;
        }

        /// <summary>Keeps only the calculated objects with an error (<paramref name="keepValid"/> false) or only those without.</summary>
        public void FilterErrors(bool keepValid)
        {
            // Loops over a copy because jobs are removed; only the result's own error counts, not
            // errors shown on lines alone.
            foreach (Job job in myJobs.ToList())
                if (string.IsNullOrEmpty(job.Result.Error) != keepValid)
                {
                    myJobs.Remove(job);
                    CalculatedObjects.Remove(job.Result);
                }
        }

        /// <summary>Lets go of the structure of the object calculated last (its prices stay), to keep long runs small.</summary>
        public void ClearLastCalculatedObjectLines()
        {
            // The last finished job in list order, which is the last sub-job when the calculation
            // appended any; the parent needs only sub-job costs, not their lines.
            Job last = myJobs.LastOrDefault(j => j.Done);
            if (last != null && !myCollectDetails)
                last.Result.Lines.Clear();
        }

        /// <summary>Drops everything calculated so far.</summary>
        public void ClearCalculatedObjects()
        {
            // The caches and code counter stay, so new objects keep reading from the caches and
            // their codes keep counting up.
            myJobs.Clear();
            CalculatedObjects.Clear();
            ErrorList.Clear();
            CalcExpressionDebugger.Forget(myDebugCodes);
            myDebugCodes.Clear();
        }

        /// <summary>Lets go of what was read for the calculation; the results stay.</summary>
        public void Dispose()
        {
            // Cost types, price list names and the local currency stay loaded; a later lookup of a
            // cleared code reads it again.
            myTrees.Clear();
            myItems.Clear();
            myCostSchemas.Clear();
            myPriceSchemas.Clear();
        }

        #endregion

        #region Reading

        private string NextCode()
        {
            // Yields "MaCC1", "MaCC2" and so on.
            return "MaCC" + (++myNextCode);
        }

        private Dictionary<string, BxPPSDataObjectSet.MaCCCostTypeObjectRow> CostTypes
        {
            get
            {
                if (myCostTypes == null)
                    myCostTypes = myBll.MaCCCostTypeQueryAll(myDB).ToDictionary(c => c.Code, StringComparer.OrdinalIgnoreCase);
                return myCostTypes;
            }
        }

        private BxPPSDataObjectSet.MaCCCostSchemaObjectRow CostSchema(string code)
        {
            BxPPSDataObjectSet.MaCCCostSchemaObjectRow schema;
            // An empty code gives null without being cached.
            if (string.IsNullOrEmpty(code))
                return null;
            if (!myCostSchemas.TryGetValue(code, out schema))
                myCostSchemas[code] = schema = myBll.MaCCCostSchemaGetByCode(myDB, code);
            return schema;
        }

        private BxPPSDataObjectSet.MaCCPriceSchemaObjectRow PriceSchema(string code)
        {
            BxPPSDataObjectSet.MaCCPriceSchemaObjectRow schema;
            // Callers pass only non-empty codes; a missing schema is cached as null.
            if (!myPriceSchemas.TryGetValue(code, out schema))
                myPriceSchemas[code] = schema = myBll.MaCCPriceSchemaGetByCode(myDB, code);
            return schema;
        }

        private BxPPSDataObjectSet.ProductTreesObjectRow Tree(string itemCode)
        {
            BxPPSDataObjectSet.ProductTreesObjectRow tree;
            // A missing bill of materials is cached as null, so the item is read only once.
            if (!myTrees.TryGetValue(itemCode, out tree))
                myTrees[itemCode] = tree = myBll.ProductTreeGetByProductCode(myDB, itemCode);
            return tree;
        }

        private BxPPSDataSet.ItemsRow Item(string itemCode)
        {
            BxPPSDataSet.ItemsRow item;
            if (!myItems.TryGetValue(itemCode, out item))
            {
                BxPPSDataSet.ItemsDataTable items = myBll.ItemsQueryByItemCodes(myDB, new[] { itemCode });
                // One item is read per code; an unknown code is cached as null.
                myItems[itemCode] = item = items.Count == 0 ? null : items[0];
            }
            return item;
        }

        #endregion
    }
}
