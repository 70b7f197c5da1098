/*
 * Holds the view state and query settings for a chart that shows resources in strips: work
 * centers, tools and employees. GalnoVikLayoutState keeps a date and, for each strip type, which
 * resource rows are expanded and which resource comes first, so a view can be rebuilt later.
 * GalnoVikMTORecord receives operations one at a time through CheckOperation and keeps, for its
 * own scenario code, the earliest start overall plus the earliest start and latest end of each
 * production order. GalnoVikParameters carries the date range, query kind and scenario choice. At
 * construction it turns feature filters into lists of allowed resource codes for each resource
 * type, and IsResourceVisible later checks against those lists.
 */
using System;
using System.Collections.Generic;
using ValmeTor;
using BxLibCore;
using System.Windows.Forms;

namespace GalnoVik
{
    /// <summary>
    /// Snapshot of one chart view: a date, a restore flag, a selected scenario and one
    /// StripLayoutState for each of the three strip types.
    /// </summary>
    public class GalnoVikLayoutState
    {
        /// <summary>
        /// Holds BxCoreUtility.NULL_Date from the constructor until a caller assigns a real date.
        /// </summary>
        protected DateTime myDateFrom;
        /// <summary>
        /// The three strip states are created once in the constructor and have getters only, so
        /// callers change their contents rather than replacing them.
        /// </summary>
        protected StripLayoutState myWorkCenterLayoutState;
        protected StripLayoutState myToolLayoutState;
        protected StripLayoutState myEmployeeLayoutState;
        protected bool myRestoreState;

        public DateTime DateFrom
        {
            get { return myDateFrom; }
            set { myDateFrom = value; }
        }

        public StripLayoutState WorkCenterLayoutState
        {
            get { return myWorkCenterLayoutState; }
        }

        public StripLayoutState ToolLayoutState
        {
            get { return myToolLayoutState; }
        }

        public StripLayoutState EmployeeLayoutState
        {
            get { return myEmployeeLayoutState; }
        }

        public bool RestoreState
        {
            get { return myRestoreState; }
            set { myRestoreState = value; }
        }

        public string SelectedMTOSceneraio { get; set; }

        public GalnoVikLayoutState()
        {
            myDateFrom = BxCoreUtility.NULL_Date;
            myWorkCenterLayoutState = new StripLayoutState();
            myToolLayoutState = new StripLayoutState();
            myEmployeeLayoutState = new StripLayoutState();
        }

        /// <summary>
        /// Maps a strip type to its state object, with Tools mapping to myToolLayoutState. Any
        /// other enum value returns null, so callers must handle a null result.
        /// </summary>
        public StripLayoutState GetStripLayoutState(GalnoVikStripType stateType)
        {
            switch (stateType)
            {
                case GalnoVikStripType.WorkCenter: return myWorkCenterLayoutState;
                case GalnoVikStripType.Employee: return myEmployeeLayoutState;
                case GalnoVikStripType.Tools: return myToolLayoutState;
                default: return null;
            }
        }

        /// <summary>
        /// State of one strip: the codes of the expanded resource rows and the code of the resource
        /// shown first.
        /// </summary>
        public class StripLayoutState
        {
            /// <summary>
            /// A List does not reject duplicates, so a caller that adds the same code twice stores
            /// it twice unless it checks Contains first.
            /// </summary>
            protected List<string> myExpandedResources;
            protected string myFirstResourceCode;

            public List<string> ExpandedResources
            {
                get { return myExpandedResources; }
            }

            public string FirstResourceCode
            {
                get { return myFirstResourceCode; }
                set { myFirstResourceCode = value; }
            }

            public StripLayoutState()
            {
                myExpandedResources = new List<string>();
                // Starts as an empty string rather than null, so string members can be called on
                // it without a null check.
                myFirstResourceCode = "";
            }
        }
    }

    public class GalnoVikMTORecord
    {

        public string Code { get; private set; }
        /// <summary>
        /// Keyed by production order DocEntry. Because the value type is int?, an entry can store
        /// null instead of a parent number.
        /// </summary>
        public Dictionary<int, int?> ChildParentProductionOrders { get; private set; }
        public Dictionary<int, string> TopOrderDocEntriesByProductionOrderDocEntries { get; private set; }
        /// <summary>
        /// Both maps are keyed by production order DocEntry. Begins keep the earliest from-time and
        /// ends keep the latest to-time, each with the work center and operation ID that set it.
        /// </summary>
        public Dictionary<int, WorkCenterDateTimePair> ProductionOrderBegins { get; private set; }
        public Dictionary<int, WorkCenterDateTimePair> ProductionOrderEnds { get; private set; }
        /// <summary>
        /// Earliest start across all operations that match Code. Stays null until the first
        /// matching operation is checked.
        /// </summary>
        public WorkCenterDateTimePair MTOBegin { get; private set; }

        public GalnoVikMTORecord(string code)
        {
            Code = code;
            ChildParentProductionOrders = new Dictionary<int, int?>();
            TopOrderDocEntriesByProductionOrderDocEntries = new Dictionary<int, string>();
            ProductionOrderBegins = new Dictionary<int, WorkCenterDateTimePair>();
            ProductionOrderEnds = new Dictionary<int, WorkCenterDateTimePair>();
            MTOBegin = null;
        }

        /// <summary>
        /// Operations whose MTOScenarioCode differs from Code are ignored. For a matching
        /// operation, a bound is replaced only by a strictly earlier start or a strictly later end,
        /// so on a tie the first operation seen keeps the slot. Begin and end are tracked
        /// separately and can come from different operations. Example: order 7 has one operation
        /// from 08:00 to 10:00 on WC1 and another from 06:00 to 09:00 on WC2; the begin ends up as
        /// 06:00 on WC2 and the end as 10:00 on WC1.
        /// </summary>
        public void CheckOperation(string workCenterCode, GalnoVikOperationRecord operation, DateTime fromDateTime, DateTime toDateTime)
        {
            if (operation.MTOScenarioCode == Code)
            {
                // The null test comes first, and the short-circuit || keeps MTOBegin.DateTime from
                // being read while MTOBegin is still null.
                if (MTOBegin == null || MTOBegin.DateTime > fromDateTime)
                {
                    MTOBegin = new WorkCenterDateTimePair(workCenterCode, fromDateTime, operation.BxID);
                }
                if (!ProductionOrderBegins.ContainsKey(operation.ProductionOrderDocEntry))
                {
                    ProductionOrderBegins.Add(operation.ProductionOrderDocEntry, new WorkCenterDateTimePair(workCenterCode, fromDateTime, operation.BxID));
                }
                else if (ProductionOrderBegins[operation.ProductionOrderDocEntry].DateTime > fromDateTime)
                {
                    ProductionOrderBegins[operation.ProductionOrderDocEntry] = new WorkCenterDateTimePair(workCenterCode, fromDateTime, operation.BxID);
                }
                if (!ProductionOrderEnds.ContainsKey(operation.ProductionOrderDocEntry))
                {
                    ProductionOrderEnds.Add(operation.ProductionOrderDocEntry, new WorkCenterDateTimePair(workCenterCode, toDateTime, operation.BxID));
                }
                else if (ProductionOrderEnds[operation.ProductionOrderDocEntry].DateTime < toDateTime)
                {
                    ProductionOrderEnds[operation.ProductionOrderDocEntry] = new WorkCenterDateTimePair(workCenterCode, toDateTime, operation.BxID);
                }
            }
        }

        /// <summary>
        /// The setters are private, so a bound moves by storing a new pair, never by editing an old
        /// one.
        /// </summary>
        public class WorkCenterDateTimePair
        {
            /// <summary>
            /// A default pair has null codes and BxCoreUtility.NULL_Date as its time.
            /// </summary>
            public WorkCenterDateTimePair()
                : this(null, BxCoreUtility.NULL_Date, null)
            {
            }

            public WorkCenterDateTimePair(string workCenterCode, DateTime dateTime, string operationID)
            {
                WorkCenterCode = workCenterCode;
                DateTime = dateTime;
                OperationID = operationID;
            }

            public string WorkCenterCode { get; private set; }
            public DateTime DateTime { get; private set; }
            public string OperationID { get; private set; }
        }
    }

    /// <summary>
    /// Clase donde se encuentran los parametros del diagrama de malla
    /// </summary>
    public class GalnoVikParameters
    {
        /// <summary>
        /// The shorter constructors default to Released; this class stores the value but does not
        /// act on it.
        /// </summary>
        public enum QueryTypes { None, Released, ReleasedAndPlanned, Recommendations };
        /// <summary>
        /// The shorter constructors default to Union; this class only stores the value.
        /// </summary>
        public enum ProductionOrderAndResourceFilterBehaviors { Union, Intersect };

        protected DateTime myDateFrom;
        protected DateTime myDateTo;
        protected bool myRunMRP; 
        protected string myScenarioName;
        protected string myScenarioCode;
        /// <summary>
        /// When the shorter constructors are used, this is an empty list rather than null.
        /// </summary>
        protected List<string> myScenarioCodeList;//опционально допустимые к рассмотрению сценарии
        protected QueryTypes myQueryType;
        /// <summary>
        /// For each resource type, maps a feature key to explicit resource codes. A null or empty
        /// list means the codes for that feature are looked up when the object is built.
        /// </summary>
        protected Dictionary<GalnoVikResourceType, Dictionary<string, List<string>>> myFeatureFilters;
        protected List<int> myHighlightedProductionOrderDocNums;
        protected ProductionOrderAndResourceFilterBehaviors myProductionOrderAndResourceFilterBehavior;
        /// <summary>
        /// If a type has a key here, that type is filtered; if it has no key, every resource of
        /// that type is visible.
        /// </summary>
        protected Dictionary<GalnoVikResourceType, List<string>> myAllowedResources;
        protected ValmeTor.ValmeTor myApplication;
        protected bool myNeedRefresh;
        protected DateTime myStartDate;
        

        public DateTime DateFrom
        {
            get { return myDateFrom; }
            set { myDateFrom = value; }
        }

        public DateTime DateTo
        {
            get { return myDateTo; }
            set { myDateTo = value; }
        }

        public bool RunMRP
        {
            get { return myRunMRP; }
            set { myRunMRP = value; }
        }

        public string ScenarioCode
        {
            get { return myScenarioCode; }
            set { myScenarioCode = value; }
        }

        public string ScenarioName
        {
            get { return myScenarioName; }
            set { myScenarioName = value; }
        }

        public List<string> ScenarioCodeList
        {
            get { return myScenarioCodeList; }
            set { myScenarioCodeList = value; }
        }

        public QueryTypes QueryType
        {
            get { return myQueryType; }
            set { myQueryType = value; }
        }

        public List<int> HighlightedProductionOrderDocNums
        {
            get { return myHighlightedProductionOrderDocNums; }
            set { myHighlightedProductionOrderDocNums = value; }
        }

        public ProductionOrderAndResourceFilterBehaviors ProductionOrderAndResourceFilterBehavior
        {
            get { return myProductionOrderAndResourceFilterBehavior; }
            set { myProductionOrderAndResourceFilterBehavior = value; }
        }

        protected Dictionary<GalnoVikResourceType, List<string>> AllowedResources
        {
            get { return myAllowedResources; }
        }

        protected ValmeTor.ValmeTor App
        {
            get { return myApplication; }
        }

        /// <summary>
        /// Reading this property returns the stored flag and clears it, so a second read returns
        /// false until the flag is set again.
        /// </summary>
        public bool NeedRefresh
        {
            get
            {
                bool success = myNeedRefresh;
                myNeedRefresh = false;
                return success;
            }
            set { myNeedRefresh = value; }
        }

        public DateTime StartDate
        {
            get { return myStartDate; }
            set { myStartDate = value; }
        }

        /// <summary>
        /// Defaults to the period from today to 30 days after today, Released orders, no MRP run
        /// and no scenario. Every constructor chains down to the last one, which does all the work.
        /// </summary>
        public GalnoVikParameters(ValmeTor.ValmeTor app)
            : this(app, DateTime.Today, DateTime.Today.AddDays(30), QueryTypes.Released, false, null, null)
        { }

        public GalnoVikParameters(ValmeTor.ValmeTor app, DateTime dateFrom, DateTime dateTo)
            : this(app, dateFrom, dateTo, QueryTypes.Released, false, null, null) { }

        public GalnoVikParameters(ValmeTor.ValmeTor app, DateTime dateFrom, DateTime dateTo, QueryTypes queryType, bool runMRP, string scenarioCode, string scenarioName)
            : this(app, dateFrom, dateTo, queryType, runMRP, scenarioCode, scenarioName, new Dictionary<GalnoVikResourceType, Dictionary<string, List<string>>>()) { }

        public GalnoVikParameters(ValmeTor.ValmeTor app, DateTime dateFrom, DateTime dateTo, QueryTypes queryType, bool runMRP, string scenarioCode, string scenarioName, Dictionary<GalnoVikResourceType, Dictionary<string, List<string>>> featureFilters)
            : this(app, dateFrom, dateTo, queryType, runMRP, scenarioCode, scenarioName, featureFilters, new int[] { }, ProductionOrderAndResourceFilterBehaviors.Union) { }

        /// <summary>
        /// Passes an empty scenario list and DateTime.MinValue as the MRP start date.
        /// </summary>
        public GalnoVikParameters(ValmeTor.ValmeTor app, DateTime dateFrom, DateTime dateTo, QueryTypes queryType, bool runMRP, string scenarioCode, string scenarioName, Dictionary<GalnoVikResourceType, Dictionary<string, List<string>>> featureFilters, int[] highlightedproductionOrderDocNums, ProductionOrderAndResourceFilterBehaviors productionOrderAndResourceFilterBehavior)
            : this(app, dateFrom, dateTo, queryType, runMRP, scenarioCode, scenarioName, featureFilters, highlightedproductionOrderDocNums, productionOrderAndResourceFilterBehavior, new List<string>(), DateTime.MinValue)
        {
        }

        public GalnoVikParameters(ValmeTor.ValmeTor app, DateTime dateFrom, DateTime dateTo, QueryTypes queryType, bool runMRP, string scenarioCode, string scenarioName, Dictionary<GalnoVikResourceType, Dictionary<string, List<string>>> featureFilters, int[] highlightedproductionOrderDocNums, ProductionOrderAndResourceFilterBehaviors productionOrderAndResourceFilterBehavior, List<string> scenarioCodeList, DateTime mrpStartDate)
        {
            myApplication = app;
            myDateFrom = dateFrom;
            myDateTo = dateTo;
            myRunMRP = runMRP;
            myScenarioCode = scenarioCode;
            myScenarioName = scenarioName;
            myScenarioCodeList = scenarioCodeList;
            myStartDate = mrpStartDate;
            // A null featureFilters becomes an empty dictionary, so QueryAllowedResources can call
            // ContainsKey without a null check.
            myFeatureFilters = featureFilters == null ? new Dictionary<GalnoVikResourceType, Dictionary<string, List<string>>>() : featureFilters;
            // The array is copied into a new list, so later changes to the caller's array do not
            // reach this object.
            myHighlightedProductionOrderDocNums = new List<int>(highlightedproductionOrderDocNums);
            myQueryType = queryType;
            // Must exist before the QueryAllowedResources calls below, which add to it. Those
            // calls may also query through App, so myApplication has to be set above them.
            myAllowedResources = new Dictionary<GalnoVikResourceType, List<string>>();
            myProductionOrderAndResourceFilterBehavior = productionOrderAndResourceFilterBehavior;
            QueryAllowedResources(GalnoVikResourceType.WorkCenter);
            QueryAllowedResources(GalnoVikResourceType.Tools);
            QueryAllowedResources(GalnoVikResourceType.Employee);
        }

        /// <summary>
        /// Builds the allowed list for a type only if that type appears in the feature filters.
        /// Codes from all features are merged as a union without duplicates. Example: feature A
        /// lists R1 and R2, and feature B has an empty list that the query resolves to R2 and R3,
        /// giving R1, R2, R3. If the dictionary for a type is empty, the allowed list is empty too,
        /// and every resource of that type becomes hidden.
        /// </summary>
        private void QueryAllowedResources(GalnoVikResourceType resourceType)
        {
            if (myFeatureFilters.ContainsKey(resourceType))
            {
                myAllowedResources.Add(resourceType, new List<string>());
                foreach (KeyValuePair<string, List<string>> pair in myFeatureFilters[resourceType])
                {
                    List<string> resourceCodes = pair.Value;
                    if (resourceCodes == null || resourceCodes.Count == 0)
                    {
						// An empty or missing list for a feature is replaced by the codes that the
						// resource management module returns for that feature and the matching
						// resource type.
						resourceCodes = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceCodesQueryForResourceFeatures(App.DBConnectionParams, GetBLLResourceType(resourceType), pair.Key, false);
                    }
                    foreach (string resourceCode in resourceCodes)
                    {
                        if (!myAllowedResources[resourceType].Contains(resourceCode))
                            myAllowedResources[resourceType].Add(resourceCode);
                    }
                }
            }
        }
        /// <summary>
        /// Converts the chart's resource type to the business layer enum, where Tools becomes
        /// Device. Any other value throws.
        /// </summary>
        private BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum GetBLLResourceType(GalnoVikResourceType resourceType)
        {
            switch (resourceType)
            {
                case GalnoVikResourceType.WorkCenter: return BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
                case GalnoVikResourceType.Employee: return BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee;
                case GalnoVikResourceType.Tools: return BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Device;
                default: throw new Exception("Invalid type of resource");
            }
        }

        /// <summary>
        /// Проверить, отображается ли ресурс resourceCode с типом resourceType.
        /// </summary>
        /// <param name="resourceType">Тип ресурса (станок, инструмент, рабочий).</param>
        /// <param name="resourceCode">Код ресурса.</param>
        /// <returns>true - отображается (ресурс находится в фильтре), false - ресурс не отображается (не находится в фильтре). Если фильтр не задан, true всегда.</returns>
        public bool IsResourceVisible(GalnoVikResourceType resourceType, string resourceCode)
        {
            if (!IsResourceTypeFiltered(resourceType))
                return true;
            // Contains searches the list item by item, so each check costs more as the list of
            // allowed codes grows.
            return AllowedResources[resourceType].Contains(resourceCode);
        }

        /// <summary>
        /// Проверить, задан ли фильтр для типа ресурса resourceType.
        /// </summary>
        /// <param name="resourceType">Тип ресурса</param>
        /// <returns>true - фильтр задан (некоторые ресурсы типа resourceType можно не отображать);</br>false - все ресурсы будут отображены (фильтрации по типу ресурса нет).</returns>
        public bool IsResourceTypeFiltered(GalnoVikResourceType resourceType)
        {
            return AllowedResources.ContainsKey(resourceType);
        }

        /// <summary>
        /// Устанавливает фильтр, который позволит отображать только ресурсы resourceCodes с типом resourceType.
        /// <para>Чтобы сбросить, используйте <see cref="ResetFiltersForResourceType(GalnoVikResourceType)"/>.</para>
        /// </summary>
        /// <param name="resourceType">Тип ресурса.</param>
        /// <param name="resourceCodes">Ресурсы, которые будт разрешено отображать.</param>
        public void SetFiltersForResourceType(GalnoVikResourceType resourceType, List<string> resourceCodes)
        {
            // Resetting first means Add cannot fail on an existing key. The caller's list is
            // stored by reference, so later changes to that list change the filter.
            ResetFiltersForResourceType(resourceType);
            AllowedResources.Add(resourceType, resourceCodes);
        }

        /// <summary>
        /// Сбрасывает фильтр для типа ресурса resourceType.
        /// </summary>
        /// <param name="resourceType">Тип ресурса.</param>
        public void ResetFiltersForResourceType(GalnoVikResourceType resourceType)
        {
            // Removing the key turns filtering off, so every resource of that type becomes
            // visible. An empty allowed list does the opposite and hides them all.
            if (AllowedResources.ContainsKey(resourceType))
                AllowedResources.Remove(resourceType);
        }

    }
}
