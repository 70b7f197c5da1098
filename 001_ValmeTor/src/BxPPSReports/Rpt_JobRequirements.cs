/*
 * Builds the data set behind the job requirements report in one of two modes, chosen by the
 * constructor used: a query over resource allocations, or a single production order operation.
 * GetData drives the work. It resolves requirements, operations, items, features and resources
 * through helper methods that fill lazy caches keyed by code, so a record reached again within a
 * run comes from the cache. The helpers depend on GetData having created the resource cache fields
 * first. Collected rows are enriched with names, converted times and pictures, optionally joined
 * by placeholder rows for outsourced operations, and expanded by a per-order print multiplier.
 * Everything is then moved into a second data set built from the model tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using BxLibCore;
using BxLib;
using BxPPSDataSets;
using BxPPSDataSetModel = BxPPSDataSets.BxPPSDataSetModel;
using ValmeTor.BxPPSReports;
using BxExtensionModules.BxReportModule;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSBLLModules;
using BxDALforSBODIAPI;
using BxPPSLocalization;


namespace ValmeTor.BxPPSReports
{
    /// <summary>
    /// Holds either the query parameters or a single operation code, plus four resource-name caches
    /// that GetData resets on each call and GetResourceName fills.
    /// </summary>
    public class Rpt_JobRequirements : BxPPSReportDocument
    {
        /// <summary>
        /// Returned by the ReportType property.
        /// </summary>
        public const string REPORTTYPE = "JobReq";

        #region Data members

        /// <summary>
        /// When not null, GetData queries allocations with these parameters; when null, it reports
        /// the single operation named in myOperationObjEntry.
        /// </summary>
        protected QueryParameters myParameters;
        /// <summary>
        /// Code of the production order operation used in single-operation mode; only the second
        /// constructor sets it, and it is read only when myParameters is null.
        /// </summary>
        protected string myOperationObjEntry;
        /// <summary>
        /// Work center cache by code for GetResourceName. It and the three caches below are created
        /// anew at the start of each GetData call, so calling GetResourceName before GetData
        /// dereferences a null field.
        /// </summary>
        protected BxDictionary<string, WorkCenterRow> wcs;
        protected BxDictionary<string, EmpResourceRow> empResources;
        protected BxDictionary<string, ToolRow> tools;
        protected BxDictionary<string, ConstraintRow> constraints;

        #endregion

        #region Constructors

        /// <summary>
        /// Query mode: myOperationObjEntry stays null, and the parameters go unchanged to
        /// ResourceAllocationsQueryForParams and to the operation-code range of the outsource
        /// filter.
        /// </summary>
        public Rpt_JobRequirements(ValmeTor app, QueryParameters parameters)
            : base(app)
        {
            myParameters = parameters;
        }

        /// <summary>
        /// Single-operation mode: the null parameters send GetData down its operation branch, which
        /// loads the operation whose code is operationObjEntry.
        /// </summary>
        public Rpt_JobRequirements(ValmeTor app, string operationObjEntry)
            : base(app)
        {
            myParameters = null;
            myOperationObjEntry = operationObjEntry;
        }

        #endregion

        #region BxReportModule.BxReportModule.IBxReportModule methods

        public override string ReportType
        {
            get { return REPORTTYPE; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the display name of a resource. It looks first in the cache for the resource's
        /// type and otherwise loads the record from master data and caches it, so each code is
        /// loaded once per GetData run. A code that cannot be found throws with a localized message
        /// instead of returning null, and any type outside the four handled ones throws as well.
        /// Being virtual, it can be replaced in a derived report.
        /// </summary>
        protected virtual string GetResourceName(string resourceCode, VVOperationResourceTypeEnum resourceType)
        {
            string retVal = null;

            switch (resourceType)
            {
                case VVOperationResourceTypeEnum.WorkCenter:

                    WorkCenterRow wcRow;

                    if (wcs.ContainsKey(resourceCode)) wcRow = wcs[resourceCode];
                    else
                    {
                        // Work centers have their own lookup; the other three types share
                        // ResourceGetByCode, which takes the resource type and whose result is
                        // cast to the matching row type.
                        wcRow = Application.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(Application.DBConnectionParams, resourceCode);
                        if (wcRow == null) throw new Exception(L.CannotFindWorkCenterForCodeFormat(resourceCode));
                        wcs.Add(resourceCode, wcRow);
                    }
                    // Only the name is returned, but the whole row stays cached, so a second
                    // request for the same code costs no lookup.
                    retVal = wcRow.Name;
                    break;

                case VVOperationResourceTypeEnum.EmpResource:

                    EmpResourceRow empResRow;
                    if (empResources.ContainsKey(resourceCode)) empResRow = empResources[resourceCode];
                    else
                    {
                        empResRow = (EmpResourceRow)Application.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(Application.DBConnectionParams, resourceCode, resourceType);
                        if (empResRow == null) throw new Exception(L.CannotFindEmployeeResourceForCodeFormat(resourceCode));
                        empResources.Add(resourceCode, empResRow);
                    }
                    retVal = empResRow.Name;
                    break;

                case VVOperationResourceTypeEnum.Tool:

                    ToolRow toolRow;
                    if (tools.ContainsKey(resourceCode)) toolRow = tools[resourceCode];
                    else
                    {
                        toolRow = (ToolRow)Application.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(Application.DBConnectionParams, resourceCode, resourceType);
                        if (toolRow == null) throw new Exception(L.CannotFindToolForCodeFormat(resourceCode));
                        tools.Add(resourceCode, toolRow);
                    }
                    retVal = toolRow.Name;
                    break;

                case VVOperationResourceTypeEnum.Constraint:

                    ConstraintRow consRow;
                    if (constraints.ContainsKey(resourceCode)) consRow = constraints[resourceCode];
                    else
                    {
                        consRow = (ConstraintRow)Application.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(Application.DBConnectionParams, resourceCode, resourceType);
                        if (consRow == null) throw new Exception(L.CannotFindConstraintForCodeFormat(resourceCode));
                        constraints.Add(resourceCode, consRow);
                    }
                    retVal = consRow.Name;
                    break;

                default:
                    // Reached for any enum value other than the four resource kinds; GetData
                    // relies on this throw for allocation rows with such a type.
                    throw new Exception(C.ExceptionUnhandledResourceType(resourceType.ToString()));
            }

            return retVal;
        }

        /// <summary>
        /// Returns the production order operation for an ID, loading and enriching it only on first
        /// use. On a cache hit it returns the cached row unchanged, so the feature and preferred
        /// work center fields keep the values of the first requirement that reached it. Enrichment
        /// fills the main product name, the order line number, and the operation name, text and
        /// picture, and it adds the operation's material and product lines to prodOrdLines. Every
        /// missing record throws with a localized message.
        /// </summary>
        private ProductionOrderOperationObjectRow GetProductionOrderOperationData(string productionOrderOperationID, BxDictionary<string, ItemsRow> items, BxDictionary<string, ProductionOrderOperationObjectRow> prodOps, BxDictionary<string, ProductionOrders_LinesObjectRow> prodOrdLines, ProductionOrderOperationResourceRequirementsObjectRow resReq)
        {
            ProductionOrderOperationObjectRow prodOp;
            if (prodOps.ContainsKey(productionOrderOperationID)) prodOp = prodOps[productionOrderOperationID];
            else
            {
                prodOp = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(Application.DBConnectionParams, productionOrderOperationID);
                if (prodOp == null) throw new Exception(L.CannotFindProductionOrderOperationForCodeFormat(productionOrderOperationID));
                prodOps.Add(productionOrderOperationID, prodOp);

                ItemsRow itemRow;
                if (items.ContainsKey(prodOp.MainProductCode)) itemRow = items[prodOp.MainProductCode];
                else
                {
                    itemRow = Application.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(Application.DBConnectionParams, prodOp.MainProductCode);
                    if (itemRow == null) throw new Exception(L.CannotFindItemForProductCodeFormat(prodOp.MainProductCode));
                    items.Add(prodOp.MainProductCode, itemRow);
                }

                // Runs once per operation, on first load only, because cached operations skip this
                // whole block.
                Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationCalculateConvertedTimeFields(Application.DBConnectionParams, prodOp);
                prodOp.MainProductNameTrans = itemRow.ItemNameSBO;

                //lade Zeile aus Prod Order Line mit predOps.Objentry 
                ProductionOrders_LinesObjectRow prodOrdLine;
                // The operation's own line is stored under the operation ID, while the material
                // and product lines below are stored under their BxID, so prodOrdLines mixes two
                // kinds of key.
                if (prodOrdLines.ContainsKey(productionOrderOperationID)) prodOrdLine = prodOrdLines[productionOrderOperationID];
                else
                {
                    // The line is looked up with the operation ID as its object entry. The data
                    // row is read into a new object row and then deleted, and a missing line
                    // throws.
                    ProductionOrders_LinesRow plRow = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(Application.DBConnectionParams, productionOrderOperationID);
                    prodOrdLine = null;
                    if (plRow != null)
                    {
                        prodOrdLine = new ProductionOrders_LinesObjectRow();
                        prodOrdLine.LoadFromDataRowWithAllProperties(plRow);
                        plRow.Delete();
                        plRow = null;
                    }
                    if (prodOrdLine == null) throw new Exception(L.CannotFindProductionOrderLineForObjEntryFormat(prodOp.Code));
                    prodOrdLines.Add(productionOrderOperationID, prodOrdLine);
                }
                prodOp.ProductionOrderDocLineTrans = prodOrdLine.LineNumberSBO;

                // Only material and product lines are kept. A line already stored under its BxID
                // is skipped entirely, so its name and quantity are set just once.
                ProductionOrders_LinesObjectList prodOrdMats = Application.BLLModulesManager.GetProdOrderBLLModule().MaterialsGetAllRequiredForProdOrderOperation(Application.DBConnectionParams, productionOrderOperationID);
                foreach (ProductionOrders_LinesObjectRow prodOrdMat in prodOrdMats)
                {
                    if (prodOrdMat.IsMaterial || prodOrdMat.IsProduct)
                    {
                        if (!prodOrdLines.ContainsKey(prodOrdMat.BxID))
                        {
                            ItemsRow itemRow2;
                            if (items.ContainsKey(prodOrdMat.ItemNoSBO)) itemRow2 = items[prodOrdMat.ItemNoSBO];
                            else
                            {
                                itemRow2 = Application.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(Application.DBConnectionParams, prodOrdMat.ItemNoSBO);
                                if (itemRow2 == null) throw new Exception(L.CannotFindItemForMaterialFormat(prodOrdMat.ItemNoSBO));
                                items.Add(prodOrdMat.ItemNoSBO, itemRow2);
                            }
                            prodOrdMat.ItemNameTrans = itemRow2.ItemNameSBO;
                            // Product lines have their planned quantity negated before they are
                            // stored; for example, a planned quantity of 5 becomes -5. Because
                            // stored lines are skipped above, each stored line is negated only
                            // once.
                            if (prodOrdMat.IsProduct) prodOrdMat.PlannedQuantitySBO = -prodOrdMat.PlannedQuantitySBO;
                            prodOrdLines.Add(prodOrdMat.BxID, prodOrdMat);
                        }
                    }
                }

                // The feature and preferred work center come from the requirement passed in.
                // GetProductionOrderOperationResourceRequirementsData has already set that
                // requirement's feature name and preferred resource name.
                prodOp.FeatureTrans = resReq.Feature;
                prodOp.FeatureNameTrans = resReq.FeatureNameTrans;
                prodOp.IsMandatoryWorkCenterTrans = resReq.IsMandatoryResource;
                prodOp.PreferredWorkCenterTrans = resReq.PreferredWorkCenter;
                prodOp.PreferredWorkCenterNameTrans = resReq.PreferredResourceNameTrans;

                // The operation code is itself looked up as an item, sharing the items cache with
                // product and material codes.
                ItemsRow itemRow3;
                if (items.ContainsKey(prodOp.OperationCode)) itemRow3 = items[prodOp.OperationCode];
                else
                {
                    itemRow3 = Application.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(Application.DBConnectionParams, prodOp.OperationCode);
                    if (itemRow3 == null) throw new Exception(L.CannotFindItemForOperationCodeFormat(prodOp.OperationCode));
                    items.Add(prodOp.OperationCode, itemRow3);
                }
                prodOp.OperationName = itemRow3.ItemNameSBO;

                // The operation text prefers the operation's own description and falls back to the
                // item's user text only when the description is empty.
                if (!BxCoreUtility.IsEmpty(prodOp.OperationDescription)) prodOp.OperationTextTrans = prodOp.OperationDescription;
                else prodOp.OperationTextTrans = itemRow3.User_TextSBO;

                prodOp.HasOperationPictureTrans = false;
                string pictureName = null;

                // The picture name follows the same order: the operation's picture first, then the
                // item's. With neither, no file is loaded and the flag stays false.
                if (!BxCoreUtility.IsEmpty(prodOp.PictureName)) pictureName = prodOp.PictureName;
                else if (!BxCoreUtility.IsEmpty(itemRow3.PictureSBO)) pictureName = itemRow3.PictureSBO;

                if (pictureName != null)
                {
                    prodOp.HasOperationPictureTrans = true;
                    // The picture bytes are read from the full image path built for the company
                    // and kept on the operation row for the report.
                    prodOp.OperationPictureTrans = BxApplication.LoadBinaryFile(BxUtility.PathGetFullSBOImagePath(Application.DICompany._DICompany, pictureName));
                }
            }

            //Werte in den Resource Requirements ist [[Time UoM]] vom PR04. Sollte aber die [[Time User UoM]] sein, die Arbeitsplatz bzw. Material zugewiesen ist
            resReq.TimeUoMTrans = prodOp.TimeUoMTrans;

            return prodOp;
        }

        /// <summary>
        /// Returns a resource requirement by code, loading and enriching it only on first use. On
        /// first load it sets the feature name from a cached feature lookup. When a preferred work
        /// center is set, it also fills the preferred resource name through GetResourceName. It
        /// then loads the owning operation. After any successful call the operation is therefore in
        /// prodOps, and GetData relies on this when it indexes prodOps directly.
        /// </summary>
        private ProductionOrderOperationResourceRequirementsObjectRow GetProductionOrderOperationResourceRequirementsData(string productionOrderOperationResourceRequirementsID, BxDictionary<string, ProductionOrderOperationResourceRequirementsObjectRow> resReqs, BxDictionary<string, ResourceFeatureRow> features, BxDictionary<string, ItemsRow> items, BxDictionary<string, ProductionOrderOperationObjectRow> prodOps, BxDictionary<string, ProductionOrders_LinesObjectRow> prodOrdLines)
        {
            ProductionOrderOperationResourceRequirementsObjectRow resReq;
            if (resReqs.ContainsKey(productionOrderOperationResourceRequirementsID)) resReq = resReqs[productionOrderOperationResourceRequirementsID];
            else
            {
                resReq = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationResourceRequirementsGetByCode(Application.DBConnectionParams, productionOrderOperationResourceRequirementsID);
                // The requirement is cached before its feature and operation are resolved; a
                // missing feature or operation throws out of the run.
                if (resReq == null) throw new Exception(L.CannotFindProductionOrderOperationResourceRequirementsForCodeFormat(productionOrderOperationResourceRequirementsID));
                resReqs.Add(productionOrderOperationResourceRequirementsID, resReq);

                ResourceFeatureRow feature;
                if (features.ContainsKey(resReq.Feature)) feature = features[resReq.Feature];
                else
                {
                    feature = Application.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(Application.DBConnectionParams, resReq.Feature);
                    if (feature == null) throw new Exception(L.CannotFindFeatureForCodeFormat(resReq.Feature));
                    features.Add(resReq.Feature, feature);
                }
                resReq.FeatureNameTrans = feature.Name;

                // The preferred work center is resolved with the requirement's own resource type,
                // so the code may name a work center, employee resource, tool or constraint.
                if (!BxCoreUtility.IsEmpty(resReq.PreferredWorkCenter))
                {
                    resReq.PreferredResourceNameTrans = GetResourceName(resReq.PreferredWorkCenter, resReq.ResourceType);
                }

                // Called for its effect on prodOps, prodOrdLines and items; the returned operation
                // is not used here.
                GetProductionOrderOperationData(resReq.ProductionOrderOperationID, items, prodOps, prodOrdLines, resReq);
            }
            return resReq;
        }
        #endregion

        #region BxReportModule.BxReportModule.IBxReportModule methods

        /// <summary>
        /// Builds the report data in stages. It collects allocations and operations for the chosen
        /// mode and optionally adds placeholders for outsourced operations. It then copies
        /// operations and lines into new lists, sets report times, and expands print copies per
        /// production order. Finally it loads the referenced production orders and moves everything
        /// into the model data set. Missing master records throw, so GetData returns only after
        /// every stage has succeeded.
        /// </summary>
        public override DataSet GetData()
        {
            BxReportModule.DumpXSDFiles = true;

            DataSet dataSet = new DataSet("BXPPSJobRequirements");

            // In query mode this table is replaced by the query result; in operation mode this
            // empty table receives the placeholder row.
            ResourceAllocationDataTable resAllocs = BxPPSDataSet.Me.NewResourceAllocationDataTable();
            BxDictionary<string, ProductionOrderOperationObjectRow> prodOps = new BxDictionary<string, ProductionOrderOperationObjectRow>();
            BxDictionary<string, ProductionOrders_LinesObjectRow> prodOrdLines = new BxDictionary<string, ProductionOrders_LinesObjectRow>();
            BxDictionary<string, ProductionOrderOperationResourceRequirementsObjectRow> resReqs = new BxDictionary<string, ProductionOrderOperationResourceRequirementsObjectRow>();
            BxDictionary<string, ItemsRow> items = new BxDictionary<string, ItemsRow>();
            BxDictionary<string, ResourceFeatureRow> features = new BxDictionary<string, ResourceFeatureRow>();
            // Distinct, non-null production order document entries. They drive the outsource
            // filter and the print multiplier rows.
            List<int> prodOrdDocEntries = new List<int>();

            // Inits
            wcs = new BxDictionary<string, WorkCenterRow>();
            empResources = new BxDictionary<string, EmpResourceRow>();
            tools = new BxDictionary<string, ToolRow>();
            constraints = new BxDictionary<string, ConstraintRow>();

            if (myParameters != null)
            {
                resAllocs = Application.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationsQueryForParams(Application.DBConnectionParams, myParameters);

                // Each allocation row is enriched in place, and the same table is later added to
                // the data set.
                foreach (ResourceAllocationRow resAllRow in resAllocs)
                {
                    string resourceRequirementCode = resAllRow.RequirementCode;

                    // Only the four requirement-based allocation types are enriched. Other rows
                    // are skipped here but remain in resAllocs and reach the report without names
                    // or converted times.
                    if (resAllRow.AllocationType != VVAllocationTypeEnum.ResourceRequirements
                        && resAllRow.AllocationType != VVAllocationTypeEnum.IntraOperationSequences
                        && resAllRow.AllocationType != VVAllocationTypeEnum.SubsequentSupplierSourcingResources
                        && resAllRow.AllocationType != VVAllocationTypeEnum.RelatedSupplierSourcingResources)
                    {
                        continue;
                    }

                    ProductionOrderOperationResourceRequirementsObjectRow resReq = GetProductionOrderOperationResourceRequirementsData(resourceRequirementCode, resReqs, features, items, prodOps, prodOrdLines);
                    // Indexed directly because the call above leaves the requirement's operation
                    // in prodOps.
                    ProductionOrderOperationObjectRow prodOp = prodOps[resReq.ProductionOrderOperationID];

                    // Unhandled resource types already throw inside GetResourceName, before the
                    // switch below is reached.
                    string resourceName = GetResourceName(resAllRow.ResourceCodeTrans, resAllRow.ResourceType);

                    switch (resAllRow.ResourceType)
                    {
                        case VVOperationResourceTypeEnum.WorkCenter:
                            resAllRow.WorkCenterNameTrans = resourceName;
                            break;
                        case VVOperationResourceTypeEnum.EmpResource:
                            resAllRow.EmpResourceNameTrans = resourceName;
                            break;
                        case VVOperationResourceTypeEnum.Tool:
                            resAllRow.ToolNameTrans = resourceName;
                            break;
                        case VVOperationResourceTypeEnum.Constraint:
                            resAllRow.ConstraintNameTrans = resourceName;
                            break;
                        default:
                            throw new Exception(C.ExceptionUnhandledResourceType(resAllRow.ResourceType.ToString()));
                    }

                    // All allocation times below are converted into the operation's time unit, not
                    // the allocation's.
                    resAllRow.TimeUoMTrans = prodOp.OperationTimeUoM;

                    BxUnitConversionModule uc = Application.BLLModulesManager.GetUnitConversionModule();
                    resAllRow.ConvertedBookedSetupTrans = uc.ConvertFromBaseTime(resAllRow.BookedSetup, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedBookedJobTrans = uc.ConvertFromBaseTime(resAllRow.BookedJob, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedBookedTeardownTrans = uc.ConvertFromBaseTime(resAllRow.BookedTeardown, resAllRow.TimeUoMTrans);
                    // Open time is planned minus booked. For example, a planned setup of 3600 and
                    // a booked setup of 1200 in base time give an open setup of 2400 before
                    // conversion.
                    resAllRow.ConvertedOpenSetupTrans = uc.ConvertFromBaseTime(resAllRow.PlannedSetup - resAllRow.BookedSetup, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedOpenJobTrans = uc.ConvertFromBaseTime(resAllRow.PlannedJob - resAllRow.BookedJob, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedOpenTeardownTrans = uc.ConvertFromBaseTime(resAllRow.PlannedTeardown - resAllRow.BookedTeardown, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedPlannedSafetyTrans = uc.ConvertFromBaseTime(resAllRow.PlannedSafety, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedPlannedSetupTrans = uc.ConvertFromBaseTime(resAllRow.PlannedSetup, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedPlannedJobTrans = uc.ConvertFromBaseTime(resAllRow.PlannedJob, resAllRow.TimeUoMTrans);
                    resAllRow.ConvertedPlannedTeardownTrans = uc.ConvertFromBaseTime(resAllRow.PlannedTeardown, resAllRow.TimeUoMTrans);
                    // Piece time comes from the operation rather than the allocation, but it uses
                    // the same unit set above.
                    resAllRow.ConvertedJobPieceTimeTrans = uc.ConvertFromBaseTime(prodOp.JobTimeInSeconds, prodOp.OperationTimeUoM);
                    resAllRow.ConvertedDurationTrans = uc.ConvertFromBaseTime(resAllRow.Duration, resAllRow.TimeUoMTrans);

                    resAllRow.FeatureTrans = resReq.Feature;
                    resAllRow.FeatureNameTrans = resReq.FeatureNameTrans;

                    resAllRow.MainProductCodeTrans = prodOp.MainProductCode;
                    resAllRow.MainProductNameTrans = prodOp.MainProductNameTrans;

                    // The order's document entry is added only once and only when not null,
                    // however many of its allocations are read.
                    if (!BxCoreUtility.IsNullInt(resAllRow.ProductionOrderDocEntry) && !prodOrdDocEntries.Contains(resAllRow.ProductionOrderDocEntry)) prodOrdDocEntries.Add(resAllRow.ProductionOrderDocEntry);

                }
            }
            else
            {
                // Job by operation
                ProductionOrderOperationObjectRow operation = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(Application.DBConnectionParams, myOperationObjEntry);
                // This branch reads the operation without the caches, so it gets no material
                // lines, feature fields or time conversion.
                if (operation == null) throw new Exception(L.CannotFindProdOpForCodeFormat(myOperationObjEntry));

                // Name and text come only from the item and the operation's own description;
                // unlike the cached path, there is no fallback to the item's user text or picture.
                ItemsRow item = Application.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(Application.DBConnectionParams, operation.OperationCode);
                if (item == null) throw new Exception(L.CannotFindItemForOperationCodeFormat(operation.OperationCode));
                operation.OperationName = item.ItemNameSBO;
                operation.OperationTextTrans = operation.OperationDescription;
                operation.HasOperationPictureTrans = !BxCoreUtility.IsEmpty(operation.PictureName);
                if (operation.HasOperationPictureTrans)
                {
                    operation.OperationPictureTrans = BxApplication.LoadBinaryFile(BxUtility.PathGetFullBxImagePath(Application.DICompany._DICompany, operation.PictureName));
                }

                ItemsRow item2 = Application.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(Application.DBConnectionParams, operation.MainProductCode);
                if (item2 == null) throw new Exception(L.CannotFindItemForProductCodeFormat(operation.MainProductCode));
                operation.MainProductNameTrans = item2.ItemNameSBO;

                // The line is found by the operation code and supplies only the document line
                // number. It is not added to prodOrdLines, so in this mode the lines table holds
                // only lines added by the outsource step.
                ProductionOrders_LinesRow plRow = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(Application.DBConnectionParams, operation.Code);
                ProductionOrders_LinesObjectRow prodOrdLine = null;
                if (plRow != null)
                {
                    prodOrdLine = new ProductionOrders_LinesObjectRow();
                    prodOrdLine.LoadFromDataRowWithAllProperties(plRow);
                    plRow.Delete();
                    plRow = null;
                }
                if (prodOrdLine == null) throw new Exception(L.CannotFindProductionOrderLineForObjEntryFormat(operation.Code));
                operation.ProductionOrderDocLineTrans = prodOrdLine.LineNumberSBO;

                //wegen **PLACEHOLDERRECORD*** - Zeile in der CR
                ResourceAllocationRow resAll = resAllocs.NewResourceAllocationRow();
                // The fixed code and name mark this as a placeholder row, so the report gets one
                // allocation row tied to the operation even though no allocation was queried.
                resAll.Code = "-9999";
                resAll.Name = "*PLACEHOLDERRECORD*";
                resAll.ProductionOrderOperationID = operation.Code;
                resAll.ProductionOrderDocEntry = operation.ProductionOrderDocEntry;
                // Registering the operation puts it in the operations table. A later requirement
                // lookup for it in the outsource step then takes the cached path, so its materials
                // and feature fields are not added.
                prodOps.Add(operation.Code, operation);
                //end

                resAll.AllocationType = VVAllocationTypeEnum.Operation;
                resAll.IsHeader = false;
                resAll.OperationState = VVOperationResourceStateEnum.Plan;
                resAll.ResourceType = VVOperationResourceTypeEnum.WorkCenter;
                if (!BxCoreUtility.IsNullInt(resAll.ProductionOrderDocEntry) && !prodOrdDocEntries.Contains(resAll.ProductionOrderDocEntry)) prodOrdDocEntries.Add(resAll.ProductionOrderDocEntry);

                resAllocs.AddResourceAllocationRow(resAll);
            }

            //Nur für OUTSOURCE Operationssen die Requirements holen
            ProductionOrderOperationSuppliersObjectList operationsSuppliers = null;
            // When this configuration flag is off, no outsource rows are added, and
            // operationsSuppliers becomes an empty list so its table can still be saved below.
            if (Application.ServiceManager.ConfigService.IncludeOutsourceOperationsInJobRequirementsReport)
            {
                BxDictionary<string, string> prodOpSetCache = new BxDictionary<string, string>();
                // Supplier rows are limited to the collected production orders and, when a from or
                // to operation code is given, to that operation code range.
                string outsourceFilter = BxCoreUtility.ClauseIN(BxPPSDataSet.Me.ProductionOrderOperationSuppliers.ProductionOrderDocEntryColumn, prodOrdDocEntries);
                if (myParameters != null && (!BxCoreUtility.IsEmpty(myParameters.OperationFrom) || !BxCoreUtility.IsEmpty(myParameters.OperationTo)))
                {
                    outsourceFilter += " AND " + BxCoreUtility.ClauseRange(BxPPSDataSet.Me.ProductionOrderOperationSuppliers.OperationCodeColumn, myParameters.OperationFrom, myParameters.OperationTo);
                }
                operationsSuppliers = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationSuppliersQuery(Application.DBConnectionParams, outsourceFilter);
                foreach (ProductionOrderOperationSuppliersObjectRow opSup in operationsSuppliers)
                {
                    //Nur einen einen Platzhalter für eine Operation, es muss reichen, einen Verweis zu haben
                    outsourceFilter = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.ProductionOrderOperationIDColumn, opSup.ProductionOrderOperationID);
                    // All requirements of the supplier row's operation are loaded through the
                    // caches, which also pulls in the operation and its material and product
                    // lines.
                    ProductionOrderOperationResourceRequirementsObjectList resReqq = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationResourceRequirementsQuery(Application.DBConnectionParams, outsourceFilter);
                    foreach (ProductionOrderOperationResourceRequirementsObjectRow resReq in resReqq)
                    {
                        ProductionOrderOperationResourceRequirementsObjectRow resReqo = GetProductionOrderOperationResourceRequirementsData(resReq.Code, resReqs, features, items, prodOps, prodOrdLines);
                        ProductionOrderOperationObjectRow prodOp = prodOps[resReqo.ProductionOrderOperationID];
                        // prodOpSetCache holds the operation codes already given a placeholder
                        // here, so an operation with several requirements or supplier rows gets
                        // one row. An operation that already has queried allocations still gets
                        // one.
                        if (!prodOpSetCache.ContainsKey(prodOp.Code))
                        {
                            prodOpSetCache.Add(prodOp.Code, prodOp.Code);

                            //wegen **PLACEHOLDERRECORD*** - Zeile in der CR
                            ResourceAllocationRow resAll = resAllocs.NewResourceAllocationRow();
                            // The code is the operation code with a leading minus; for example,
                            // operation 123 yields -123, which keeps placeholder codes distinct
                            // per operation.
                            resAll.Code = "-" + prodOp.Code;
                            resAll.Name = "*PLACEHOLDERRECORD*";
                            resAll.ProductionOrderOperationID = prodOp.Code;
                            resAll.ProductionOrderDocEntry = prodOp.ProductionOrderDocEntry;
                            //end

                            resAll.AllocationType = VVAllocationTypeEnum.Operation;
                            resAll.IsHeader = false;
                            resAll.OperationState = VVOperationResourceStateEnum.Plan;
                            resAll.ResourceType = VVOperationResourceTypeEnum.WorkCenter;
                            // The placeholder's order is added to prodOrdDocEntries as well, so
                            // that order also gets print multiplier rows.
                            if (!BxCoreUtility.IsNullInt(resAll.ProductionOrderDocEntry) && !prodOrdDocEntries.Contains(resAll.ProductionOrderDocEntry)) prodOrdDocEntries.Add(resAll.ProductionOrderDocEntry);

                            resAllocs.AddResourceAllocationRow(resAll);
                        }
                    }
                }
            }
            else
            {
                operationsSuppliers = new ProductionOrderOperationSuppliersObjectList();
            }

            InitCompanyDetails(dataSet);

            ProductionOrderOperationObjectList operations = new ProductionOrderOperationObjectList();
            // Each operation is saved into a new row of a fresh table and read back into a new
            // object, so the report list holds objects separate from the cached ones. The
            // temporary row is then deleted.
            foreach (ProductionOrderOperationObjectRow operation in prodOps.Values)
            {
                ProductionOrderOperationObjectRow operation2 = new ProductionOrderOperationObjectRow();
                ProductionOrderOperationRow operation3 = BxPPSDataSet.Me.NewProductionOrderOperationDataTable().NewProductionOrderOperationRow();
                operation.SaveToDataRowWithAllProperties(operation3);
                operation2.LoadFromDataRowWithAllProperties(operation3);
                operation3.Delete();
                operation3 = null;
                operations.Add(operation2);
            }

            ProductionOrders_LinesObjectList prodOrdLs = new ProductionOrders_LinesObjectList();
            // The same round trip is applied to the production order lines, including material and
            // product lines.
            foreach (ProductionOrders_LinesObjectRow prodOrdL in prodOrdLines.Values)
            {
                ProductionOrders_LinesObjectRow prodOrdL2 = new ProductionOrders_LinesObjectRow();
                ProductionOrders_LinesRow prodOrdL3 = BxPPSDataSet.Me.NewProductionOrders_LinesDataTable().NewProductionOrders_LinesRow();
                prodOrdL.SaveToDataRowWithAllProperties(prodOrdL3);
                prodOrdL2.LoadFromDataRowWithAllProperties(prodOrdL3);
                prodOrdL3.Delete();
                prodOrdL3 = null;
                prodOrdLs.Add(prodOrdL2);
            }

            // Report times are read from the stored time values as DateTime, for allocations here
            // and for operations below.
            foreach (ResourceAllocationRow resAll in resAllocs)
            {
                resAll.TimeFromReportTrans = resAll.TimeFrom.AsDateTime;
                resAll.TimeToReportTrans = resAll.TimeTo.AsDateTime;
            }

            foreach (ProductionOrderOperationObjectRow op in operations)
            {
                op.BeginTimeReportTrans = op.BeginTime.AsDateTime;
                op.EndTimeReportTrans = op.EndTime.AsDateTime;
            }

            //Print multiplier
            prodOrdDocEntries.Sort();//Alsteigend sortieren. 0 sonst nimmt es irgendetwas und sortiert nicht korrekt
            // The entries are sorted ascending first, so multiplier rows are grouped by order in
            // ascending document entry order and numbered from 1.
            int rptName = 1;
            JobReqReportPrintMultiplierDataTable multiplier = BxPPSDataSet.Me.NewJobReqReportPrintMultiplierDataTable();
            // Each order adds JobTicketPrintMultiple rows, with a minimum of one. For entries 7
            // and 12 with multiples 2 and 0, rows 1 and 2 belong to 7 as 1 of 2 and 2 of 2, and
            // row 3 belongs to 12 as 1 of 1.
            foreach (int entry in prodOrdDocEntries)
            {
                ProductionOrdersObjectRow ProdSelection = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(Application.DBConnectionParams, entry);
                int times = ProdSelection.JobTicketPrintMultiple;
                if (times < 1) times = 1;//just in case
                for (int i = 1; i <= times; i++)
                {
                    JobReqReportPrintMultiplierRow multi = multiplier.NewJobReqReportPrintMultiplierRow();
                    // Code and Name both take the running counter, which continues across all
                    // orders.
                    multi.Code = multi.Name = rptName++.ToString();
                    multi.CurrentNumberTrans = i;
                    multi.TotalNumberTrans = times;
                    multi.ProductionOrderDocEntryTrans = entry;
                    multiplier.AddJobReqReportPrintMultiplierRow(multi);
                }
            }

            //Holen der Production Order, die mit der Reportausgabe gebraucht werden
            List<int> docEntries = new List<int>();
            // Orders are gathered from the output operations, one per distinct document entry,
            // without the null check used for prodOrdDocEntries.
            foreach(ProductionOrderOperationObjectRow POO in operations)
                if (!docEntries.Contains(POO.ProductionOrderDocEntry)) docEntries.Add(POO.ProductionOrderDocEntry);
            ProductionOrdersObjectList prodOrList = Application.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryByDocEntries(Application.DBConnectionParams, docEntries);

            // The tables are added in a fixed order; the same set of model tables is declared
            // below for the copy.
            dataSet.Tables.Add(resAllocs);

            ProductionOrderOperationDataTable prodOps2 = BxPPSDataSet.Me.NewProductionOrderOperationDataTable();
            operations.SaveToDataTableWithAllProperties(prodOps2);
            dataSet.Tables.Add(prodOps2);

            ProductionOrders_LinesDataTable prodOrdLs2 = BxPPSDataSet.Me.NewProductionOrders_LinesDataTable();
            prodOrdLs.SaveToDataTableWithAllProperties(prodOrdLs2);
            dataSet.Tables.Add(prodOrdLs2);

            dataSet.Tables.Add(multiplier);

            ProductionOrdersDataTable prodOrList2 = BxPPSDataSet.Me.NewProductionOrdersDataTable();
            prodOrList.SaveToDataTableWithAllProperties(prodOrList2);
            dataSet.Tables.Add(prodOrList2);
            ProductionOrderOperationSuppliersDataTable prodOpS2 = BxPPSDataSet.Me.NewProductionOrderOperationSuppliersDataTable();
            // Saved whether or not the outsource step ran, because operationsSuppliers is never
            // null at this point.
            operationsSuppliers.SaveToDataTableWithAllProperties(prodOpS2);
            dataSet.Tables.Add(prodOpS2);

            // The second data set is built from the model table types, with company details first.
            // CopyDataSetToModelDataSet fills it from the first data set, and only the second one
            // is returned.
            DataSet dataSet2 = new DataSet("BXPPSJobRequirementsReport");
            BxPPSDataSetModel.CompanyDetailsDataTable companyDetailsDT = new BxPPSDataSetModel.CompanyDetailsDataTable();

            BxPPSDataSetModel.ResourceAllocationDataTable resAllocs2 = new BxPPSDataSetModel.ResourceAllocationDataTable();
            BxPPSDataSetModel.ProductionOrderOperationDataTable prodOps3 = new BxPPSDataSetModel.ProductionOrderOperationDataTable();
            BxPPSDataSetModel.ProductionOrders_LinesDataTable prodOrdLs3 = new BxPPSDataSetModel.ProductionOrders_LinesDataTable();
            BxPPSDataSetModel.JobReqReportPrintMultiplierDataTable prodOrdMulti = new BxPPSDataSetModel.JobReqReportPrintMultiplierDataTable();
            BxPPSDataSetModel.ProductionOrdersDataTable prodOrdList3 = new BxPPSDataSetModel.ProductionOrdersDataTable();
            BxPPSDataSetModel.ProductionOrderOperationSuppliersDataTable prodOpSuppliers3 = new BxPPSDataSetModel.ProductionOrderOperationSuppliersDataTable();

            dataSet2.Tables.Add(companyDetailsDT);
            dataSet2.Tables.Add(resAllocs2);
            dataSet2.Tables.Add(prodOps3);
            dataSet2.Tables.Add(prodOrdLs3);
            dataSet2.Tables.Add(prodOrdMulti);
            dataSet2.Tables.Add(prodOrdList3);
            dataSet2.Tables.Add(prodOpSuppliers3);

            CopyDataSetToModelDataSet(dataSet, dataSet2);

            return dataSet2;
        }

        #endregion
    }
}
