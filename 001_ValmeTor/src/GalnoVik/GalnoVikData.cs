/*
 * Holds the in-memory model for a resource planning view: work centers, tools and employees keyed
 * by code, operations keyed by BxID, cached project and order lookups, per-category colors, and a
 * timeline of days. Initialize must run first; it builds the parameters, the undo handler and the
 * color maps, then InitializeData resets the collections and marks every day of the parameter
 * range as hidden. LoadData fills DataSet in one of three query modes. The Add methods index
 * resources by code, so resource records must be added before their shifts and operations. Shifts
 * unhide the days they cover, and operations pick up colors, project, order and MTO links, and
 * filter entries. CalculateTimeCoords then maps visible days to column coordinates for the lookup
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using BxLibCore;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSBLLModules.Extensions;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using static BxPPSDataSets.BxPPSDataSet;

using SAPbobsCOM;

namespace GalnoVik
{
    /// <summary>
    /// Collections are created by Initialize and InitializeData, not by the constructor, so an
    /// instance is only usable after Initialize has run.
    /// </summary>
    public class GalnoVikData
    {
        #region Nested objects and members
        /// <summary>
        /// SortedList keeps resources in code order, and Add throws on a duplicate code, so each
        /// code can be registered only once per InitializeData.
        /// </summary>
        protected SortedList<string, GalnoVikWorkCenterRecord> myWorkCenterRecords;
        protected SortedList<string, GalnoVikToolRecord> myToolRecords;
        protected SortedList<string, GalnoVikEmployeeRecord> myEmployeeRecords;
        /// <summary>
        /// One operation record can sit in several resources' Operations lists, but it is stored
        /// here only once, by its BxID.
        /// </summary>
        protected Dictionary<string, GalnoVikOperationRecord> myOperations;
        /// <summary>
        /// Filled lazily by GetProject, so each project code is queried once per InitializeData.
        /// </summary>
        protected Dictionary<string, GalnoVikProjectRecord> myProjects;
        /// <summary>
        /// Keyed by the joined top order key string. A null value records a lookup that found
        /// nothing, so that lookup is not repeated.
        /// </summary>
        protected Dictionary<string, GalnoVikTopOrderRecord> myTopOrders;
        /// <summary>
        /// Keyed by production order DocEntry and filled by GetProductionOrder. It caches null for
        /// missing orders in the same way.
        /// </summary>
        protected Dictionary<int, GalnoVikTopOrderRecord> myProductionOrders;

        /// <summary>
        /// Index of the next myColorTable entry for a new production order DocNum. It wraps to 0 at
        /// the table length, so with the 64 entries the 65th distinct DocNum gets the same color as
        /// the first.
        /// </summary>
        protected int myColorPointerForProductionOrders;
        protected Dictionary<int, Color> myProductionOrderDocNumberColorReference;

        protected int myColorPointerForItems;
        protected Dictionary<string, Color> myItemCodeColorReference;

        protected int myColorPointerForProjects;
        protected Dictionary<string, Color> myProjectColorReference;

        protected int myColorPointerForMTO;
        protected Dictionary<string, Color> myMTOColorReference;

        /// <summary>
        /// Only the keys matter; values are always null. It starts with every day of the range, and
        /// AddShiftRecord removes each day a shift covers, so what remains are the days without
        /// capacity.
        /// </summary>
        protected SortedList<DateTime, string> myDatesToHide;
        /// <summary>
        /// Results of HidedDaysBeforeDate by day. Only InitializeData resets it, so a count cached
        /// before all shifts are added keeps its earlier value.
        /// </summary>
        protected Dictionary<DateTime, int> mySkippedDatesNumCache;
        /// <summary>
        /// Day to column coordinate, filled by CalculateTimeCoords. A hidden day shares the
        /// coordinate of the next visible day.
        /// </summary>
        protected Dictionary<DateTime, int> myDateTimeCoords;
        /// <summary>
        /// Inverse of myDateTimeCoords for visible columns: entry i is the day drawn at column i.
        /// </summary>
        protected List<DateTime> myReverseDateTimes;

        protected BxPPSDataSet myDataSet;
        protected ValmeTor.ValmeTor myApplication;
        protected GalnoVikParameters myParameters;
        protected bool myIsMultiDimensionalModel;
        /// <summary>
        /// Per resource type, the codes of resources that carry at least one operation of a
        /// highlighted production order. Only WorkCenter, Employee and Tools have lists.
        /// </summary>
        protected Dictionary<GalnoVikResourceType, List<string>> myProductionOrderResourcefilter;

        //Undo handler
        protected GalnoVikUndoHandler<GalnoVikUndoStateItem> myUndoHandler;

        //Properties
        public DateTime BeginDateTime
        {
            get { return myParameters.DateFrom; }
        }
        public DateTime EndDateTime
        {
            get { return myParameters.DateTo; }
        }
        public DateTime StartDate
        {
            get { return myParameters.StartDate; }
        }
        public SortedList<DateTime, string> DatesToHide
        {
            get { return myDatesToHide; }
            set { myDatesToHide = value; }
        }
        public SortedList<string, GalnoVikWorkCenterRecord> WorkCenterRecords
        {
            get { return myWorkCenterRecords; }
        }
        public SortedList<string, GalnoVikToolRecord> ToolRecords
        {
            get { return myToolRecords; }
        }
        public SortedList<string, GalnoVikEmployeeRecord> EmployeeRecords
        {
            get { return myEmployeeRecords; }
        }
        public Dictionary<string, GalnoVikOperationRecord> Operations
        {
            get { return myOperations; }
        }
        public Dictionary<int, Color> ProductionOrderDocNumberColorReference
        {
            get { return myProductionOrderDocNumberColorReference; }
        }
        public Dictionary<string, Color> ItemCodeColorReference
        {
            get { return myItemCodeColorReference; }
        }
        public Dictionary<string, Color> ProjectColorReference
        {
            get { return myProjectColorReference; }
        }
        public Dictionary<string, Color> MTOColorReference
        {
            get { return myMTOColorReference; }
        }
        public BxPPSDataSet DataSet
        {
            get { return myDataSet; }
            set { myDataSet = value; }
        }
        public string ScenarioCode
        {
            get { return myParameters.ScenarioCode; }
        }
        public string ScenarioName
        {
            get { return myParameters.ScenarioName; }
        }
        public List<string> ScenarioCodeList
        {
            get { return myParameters.ScenarioCodeList; }
        }
        public ValmeTor.ValmeTor App
        {
            get { return myApplication; }
        }
        public bool RunMRPNow
        {
            get { return myParameters.RunMRP; }
        }
        public GalnoVikParameters.QueryTypes SelectedMode
        {
            get { return myParameters.QueryType; }
        }
        public GalnoVikParameters Parameters
        {
            get { return myParameters; }
        }
        public bool IsMultiDimensionalModel
        {
            get { return myIsMultiDimensionalModel; }
        }

        public GalnoVikUndoHandler<GalnoVikUndoStateItem> UndoHandler
        {
            get { return myUndoHandler; }
        }

        /// <summary>
        /// DocEntries of production orders with an operation on a work center, in first-seen order
        /// and without duplicates. Employee and tool operations do not add to it.
        /// </summary>
        public List<int> ProductionOrderDocEntries { get; private set; }

        /// <summary>
        /// MTO scenario structures built on demand by AddOperationRecord, sorted by scenario code.
        /// </summary>
        public SortedDictionary<string, GalnoVikMTORecord> MTOScenarios { get; private set; }

        //Logical organization of resources
        public List<GalnoVikWorkCenterRecord> WorkCenterRecordsOrderedByFirstAllocatedDate { get; private set; }
        public List<GalnoVikEmployeeRecord> EmployeeRecordsOrderedByFirstAllocatedDate { get; private set; }
        public List<GalnoVikToolRecord> ToolRecordsOrderedByFirstAllocatedDate { get; private set; }

        /// <summary>
        /// Shared palette that the four color pointers cycle through independently, so the same
        /// color can stand for unrelated production orders, items, projects and MTO scenarios.
        /// </summary>
        protected Color[] myColorTable =
        {
            Color.FromArgb(0x13, 0x52, 0xE6),
            Color.FromArgb(0x95, 0x29, 0xCF),
            Color.FromArgb(0xC9, 0x30, 0x5E),
            Color.FromArgb(0x62, 0xBE, 0x3A),
            Color.FromArgb(0xF5, 0xDC, 0x2C),
            Color.FromArgb(0x30, 0x27, 0xD1),
            Color.FromArgb(0x28, 0xD0, 0xA3),
            Color.FromArgb(0xDD, 0x56, 0x15),
            Color.FromArgb(0x50, 0x7E, 0xB8),
            Color.FromArgb(0x5E, 0x37, 0xD0),
            Color.FromArgb(0x1E, 0x57, 0x25),
            Color.FromArgb(0xE0, 0x33, 0x07),
            Color.FromArgb(0x37, 0xA9, 0xFD),
            Color.FromArgb(0xE1, 0xB5, 0x2D),
            Color.FromArgb(0x0B, 0xC8, 0x48),
            Color.FromArgb(0xDA, 0x70, 0xBD),
            Color.FromArgb(0x26, 0x12, 0xE0),
            Color.FromArgb(0xC9, 0x3F, 0x4D),
            Color.FromArgb(0x0F, 0xEA, 0x1A),
            Color.FromArgb(0xE3, 0x7B, 0x6C),
            Color.FromArgb(0xD2, 0x38, 0xE9),
            Color.FromArgb(0x4E, 0x7E, 0x5A),
            Color.FromArgb(0xEB, 0x5F, 0x5F),
            Color.FromArgb(0x56, 0xC8, 0xF3),
            Color.FromArgb(0xBD, 0x7D, 0xBD),
            Color.FromArgb(0xE9, 0xCF, 0x1F),
            Color.FromArgb(0x02, 0x73, 0x65),
            Color.FromArgb(0xC1, 0x26, 0x42),
            Color.FromArgb(0x01, 0x35, 0x5C),
            Color.FromArgb(0xC6, 0x0D, 0xB8),
            Color.FromArgb(0x39, 0x99, 0x95),
            Color.FromArgb(0x7C, 0x8E, 0xCD),
            Color.FromArgb(0x80, 0x00, 0x00),
            Color.FromArgb(0x80, 0x80, 0x80),
            Color.FromArgb(0x66, 0x99, 0x85),
            Color.FromArgb(0x89, 0x45, 0x84),
            Color.FromArgb(0x73, 0x7E, 0x95),
            Color.FromArgb(0xDF, 0x55, 0x1A),
            Color.FromArgb(0x3F, 0xDC, 0x82),
            Color.FromArgb(0x6C, 0x63, 0xBE),
            Color.FromArgb(0x23, 0x26, 0xA9),
            Color.FromArgb(0xDE, 0x6B, 0xCD),
            Color.FromArgb(0x96, 0xB4, 0x9F),
            Color.FromArgb(0xFF, 0x45, 0x3C),
            Color.FromArgb(0x30, 0xD8, 0xCF),
            Color.FromArgb(0x35, 0x84, 0xD2),
            Color.FromArgb(0x42, 0x14, 0x61),
            Color.FromArgb(0x47, 0xA0, 0x53),
            Color.FromArgb(0x14, 0x3A, 0x49),
            Color.FromArgb(0xBF, 0x13, 0x83),
            Color.FromArgb(0x3D, 0xC2, 0x10),
            Color.FromArgb(0x7E, 0xCB, 0xBA),
            Color.FromArgb(0xB4, 0x1B, 0x39),
            Color.FromArgb(0x48, 0x21, 0xE7),
            Color.FromArgb(0xCA, 0x2D, 0xDB),
            Color.FromArgb(0xDB, 0x6F, 0x40),
            Color.FromArgb(0x3C, 0xD9, 0xE6),
            Color.FromArgb(0xA6, 0x26, 0x56),
            Color.FromArgb(0x03, 0x85, 0x13),
            Color.FromArgb(0x91, 0xA3, 0xB9),
            Color.FromArgb(0x93, 0x71, 0xCA),
            Color.FromArgb(0x0F, 0x78, 0xF9),
            Color.FromArgb(0x28, 0x4D, 0x3E),
            Color.FromArgb(0x1E, 0xCA, 0xC1)
        };
        #endregion

        #region Initializing
        public GalnoVikData()
        {

        }

        /// <summary>
        /// Order matters: myParameters must exist before InitializeData, because InitializeData
        /// reads BeginDateTime and EndDateTime from it.
        /// </summary>
        public void Initialize(ValmeTor.ValmeTor application)
        {
            myApplication = application;
            myIsMultiDimensionalModel = myApplication.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation;
            myParameters = new GalnoVikParameters(myApplication);

            // The undo handler starts from an empty state item and is emptied again on every
            // LoadData.
            myUndoHandler = new GalnoVikUndoHandler<GalnoVikUndoStateItem>(new GalnoVikUndoStateItem());

            // Color maps are created here rather than in InitializeData, so colors assigned
            // earlier survive a reset. After a reset the pointers start again at 0, so new codes
            // can reuse colors already handed out.
            myProductionOrderDocNumberColorReference = new Dictionary<int, Color>();
            myItemCodeColorReference = new Dictionary<string, Color>();
            myProjectColorReference = new Dictionary<string, Color>();
            myMTOColorReference = new Dictionary<string, Color>();
            // Created once and passed to every allocation simulation run, so pinning information
            // outlives LoadData calls.
            myVirtualProductionOrderPinningCache = new VirtualProductionOrderPinningCache(application);

            InitializeData();
        }

        /// <summary>
        /// Discards all resource, operation, order and timeline state so a new load starts empty.
        /// Color maps and the undo handler are kept.
        /// </summary>
        public void InitializeData()
        {
            myColorPointerForProductionOrders = 0;
            myColorPointerForItems = 0;
            myColorPointerForProjects = 0;
            myColorPointerForMTO = 0;

            myWorkCenterRecords = new SortedList<string, GalnoVikWorkCenterRecord>();
            myToolRecords = new SortedList<string, GalnoVikToolRecord>();
            myEmployeeRecords = new SortedList<string, GalnoVikEmployeeRecord>();
            myOperations = new Dictionary<string, GalnoVikOperationRecord>();
            myTopOrders = new Dictionary<string, GalnoVikTopOrderRecord>();
            myProductionOrders = new Dictionary<int, GalnoVikTopOrderRecord>();
            myProjects = new Dictionary<string, GalnoVikProjectRecord>();

            myDatesToHide = new SortedList<DateTime, string>();
            // One key per day from BeginDateTime to EndDateTime inclusive; a range of day 1 to day
            // 3 gives three keys.
            for (DateTime day = BeginDateTime; day <= EndDateTime; day = day.AddDays(1))
                myDatesToHide.Add(day, null);

            mySkippedDatesNumCache = new Dictionary<DateTime, int>();
            myDateTimeCoords = new Dictionary<DateTime, int>();
            myReverseDateTimes = new List<DateTime>();

            // Constraint has no list here, which matches the filter updates that only handle the
            // three listed types.
            myProductionOrderResourcefilter = new Dictionary<GalnoVikResourceType, List<string>>();
            myProductionOrderResourcefilter.Add(GalnoVikResourceType.WorkCenter, new List<string>());
            myProductionOrderResourcefilter.Add(GalnoVikResourceType.Employee, new List<string>());
            myProductionOrderResourcefilter.Add(GalnoVikResourceType.Tools, new List<string>());

            ProductionOrderDocEntries = new List<int>();
            MTOScenarios = new SortedDictionary<string, GalnoVikMTORecord>();
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException if a work center with the same Code is already
        /// registered.
        /// </summary>
        public void AddWorkCenterRecord(GalnoVikWorkCenterRecord workCenterRecord)
        {
            this.myWorkCenterRecords.Add(workCenterRecord.Code, workCenterRecord);
        }

        /// <summary>
        /// Registers a tool under its Code; a duplicate code throws like the work center case.
        /// </summary>
        public void AddToolCenterRecord(GalnoVikToolRecord toolRecord)
        {
            this.myToolRecords.Add(toolRecord.Code, toolRecord);
        }

        /// <summary>
        /// Registers an employee under its Code; a duplicate code throws like the work center case.
        /// </summary>
        public void AddEmployeeRecord(GalnoVikEmployeeRecord employeeRecord)
        {
            this.myEmployeeRecords.Add(employeeRecord.Code, employeeRecord);
        }

        /// <summary>
        /// Called once per resource an operation runs on. Every call assigns any missing colors,
        /// adds the BxID to that resource and updates the highlight filter. Only the first call for
        /// a given BxID stores the record and resolves its project, production order, top order and
        /// parent links.
        /// </summary>
        public void AddOperationRecord(string resourceCode, GalnoVikResourceType resourceType, GalnoVikOperationRecord operationRecord)
        {
            // Each category gets its next palette color the first time its key appears. For
            // example, DocNums 10, 11, 10 get palette entries 0, 1 and 0 again.
            if (!myProductionOrderDocNumberColorReference.ContainsKey(operationRecord.ProductionOrderDocNum))
            {
                myProductionOrderDocNumberColorReference.Add(operationRecord.ProductionOrderDocNum, myColorTable[this.myColorPointerForProductionOrders]);
                myColorPointerForProductionOrders++;
                if (myColorPointerForProductionOrders == myColorTable.Length)
                    myColorPointerForProductionOrders = 0;
            }
            if (!myItemCodeColorReference.ContainsKey(operationRecord.ProductCode))
            {
                this.myItemCodeColorReference.Add(operationRecord.ProductCode, myColorTable[this.myColorPointerForItems]);
                this.myColorPointerForItems++;
                if (myColorPointerForItems == myColorTable.Length)
                    myColorPointerForItems = 0;
            }
            // ProjectCode and MTOScenarioCode are dictionary keys, so they must not be null. Empty
            // strings get a color like any other code.
            if (!myProjectColorReference.ContainsKey(operationRecord.ProjectCode))
            {
                this.myProjectColorReference.Add(operationRecord.ProjectCode, myColorTable[this.myColorPointerForProjects]);
                this.myColorPointerForProjects++;
                if (myColorPointerForProjects == myColorTable.Length)
                    myColorPointerForProjects = 0;
            }
            if (!myMTOColorReference.ContainsKey(operationRecord.MTOScenarioCode))
            {
                this.myMTOColorReference.Add(operationRecord.MTOScenarioCode, myColorTable[this.myColorPointerForMTO]);
                this.myColorPointerForMTO++;
                if (myColorPointerForMTO == myColorTable.Length)
                    myColorPointerForMTO = 0;
            }

            // A repeated BxID skips the lookups below and goes straight to the resource
            // assignment.
            if (!myOperations.ContainsKey(operationRecord.BxID))
            {
                //New operation

                myOperations.Add(operationRecord.BxID, operationRecord);

                //Get Project Record
                if (!string.IsNullOrEmpty(operationRecord.ProjectCode))
                {
                    // GetProject caches per code and yields an empty name when the lookup returns
                    // null.
                    operationRecord.ProjectName = GetProject(operationRecord.ProjectCode).Name;
                }

                //Get parend production order
                if(operationRecord.ProductionOrderDocEntry > 0)
                {
                    // A DocEntry of 0 or less means no production order is linked. A DocEntry that
                    // is not found leaves ProductionOrder null.
                    operationRecord.ProductionOrder = GetProductionOrder(operationRecord.ProductionOrderDocEntry);
                }

                //Get topOrder
                if (!string.IsNullOrEmpty(operationRecord.MTOScenarioCode))
                {
                    // The scenario's order tree is queried and built only on the first operation
                    // that names this scenario.
                    if (!MTOScenarios.ContainsKey(operationRecord.MTOScenarioCode))
                    {
                        OrderRecomTopOrderLinesReferenceDataTable mtoTreeStructure = App.BusinessTransactions.SOLReferences_QueryByMRPScenario(App.DBConnectionParams, operationRecord.MTOScenarioCode);
                        GalnoVikMTORecord mtoScenario = new GalnoVikMTORecord(operationRecord.MTOScenarioCode);
                        // Set by the first production order row whose top order is also a
                        // production order. That top order is registered as a root, with a null
                        // parent and mapped to its own key.
                        bool top = false;
                        foreach (OrderRecomTopOrderLinesReferenceRow relationship in mtoTreeStructure)
                        {
                            if (relationship.OrderType == VVOrderTypeEnum.ProductionOrder)
                            {
                                if (!top && relationship.TopOrderType == VVOrderTypeEnum.ProductionOrder)
                                {
                                    mtoScenario.ChildParentProductionOrders.Add(relationship.TopProductionOrderDocEntry, null);
                                    mtoScenario.TopOrderDocEntriesByProductionOrderDocEntries.Add(relationship.TopProductionOrderDocEntry, BoSOLReferencesImpl.JoinTopOrderKey(relationship.TopOrderType, relationship.TopProductionOrderDocEntry));
                                    top = true;
                                }

                                // When several rows name the same production order, the first one
                                // read sets its parent and top order key, and later rows are
                                // ignored.
                                if (!mtoScenario.ChildParentProductionOrders.ContainsKey(relationship.ProductionOrderDocEntry))
                                    mtoScenario.ChildParentProductionOrders.Add(relationship.ProductionOrderDocEntry,
                                        (relationship.IsParentProdOrderDocEntryNull() ? (int?)null : relationship.ParentProdOrderDocEntry));
                                // The key joins the top order type with whichever DocEntry
                                // GetTopOrderDocEntry picks from the sales order, quotation and
                                // production order columns for that type.
                                if (!mtoScenario.TopOrderDocEntriesByProductionOrderDocEntries.ContainsKey(relationship.ProductionOrderDocEntry))
                                    mtoScenario.TopOrderDocEntriesByProductionOrderDocEntries.Add(relationship.ProductionOrderDocEntry,
                                        BoSOLReferencesImpl.JoinTopOrderKey(relationship.TopOrderType,
                                        BoSOLReferencesImpl.GetTopOrderDocEntry(relationship.TopOrderType, relationship.TopSalesOrderDocEntry, relationship.TopSalesQuotationDocEntry, relationship.TopProductionOrderDocEntry)));
                            }
                        }
                        MTOScenarios.Add(mtoScenario.Code, mtoScenario);
                    }
                    // Only operations whose production order appears in the scenario tree get a
                    // TopOrder; the rest keep their current value.
                    if (MTOScenarios[operationRecord.MTOScenarioCode].TopOrderDocEntriesByProductionOrderDocEntries.ContainsKey(operationRecord.ProductionOrderDocEntry))
                    {
                        operationRecord.TopOrder = GetTopOrder(MTOScenarios[operationRecord.MTOScenarioCode].TopOrderDocEntriesByProductionOrderDocEntries[operationRecord.ProductionOrderDocEntry]);
                    }
                    // The parent is null for a root production order.
                    if (MTOScenarios[operationRecord.MTOScenarioCode].ChildParentProductionOrders.ContainsKey(operationRecord.ProductionOrderDocEntry))
                        operationRecord.ParentProductionOrderDocEntry = MTOScenarios[operationRecord.MTOScenarioCode].ChildParentProductionOrders[operationRecord.ProductionOrderDocEntry];
                }
            }


            // The indexers throw KeyNotFoundException if resourceCode was not registered with the
            // matching Add method first.
            switch (resourceType)
            {
                case GalnoVikResourceType.WorkCenter:
                    myWorkCenterRecords[resourceCode].Operations.Add(operationRecord.BxID);
                    if (!ProductionOrderDocEntries.Contains(operationRecord.ProductionOrderDocEntry))
                        ProductionOrderDocEntries.Add(operationRecord.ProductionOrderDocEntry);
                    break;
                case GalnoVikResourceType.Employee:
                    myEmployeeRecords[resourceCode].Operations.Add(operationRecord.BxID);
                    break;
                case GalnoVikResourceType.Tools:
                    myToolRecords[resourceCode].Operations.Add(operationRecord.BxID);
                    break;
            }

            // Runs on every call, repeated BxIDs included, because each call can name a different
            // resource.
            AddProductionOrderOperationToFilterIfNeeded(resourceCode, resourceType, operationRecord);
        }

        /// <summary>
        /// Records resourceCode under its type when the operation's DocNum is highlighted. The
        /// Contains check keeps each code at most once, and other resource types are ignored.
        /// </summary>
        public void AddProductionOrderOperationToFilterIfNeeded(string resourceCode, GalnoVikResourceType resourceType, GalnoVikOperationRecord operationRecord)
        {
            switch (resourceType)
            {
                case GalnoVikResourceType.WorkCenter:
                    if (myParameters.HighlightedProductionOrderDocNums.Contains(operationRecord.ProductionOrderDocNum) && !myProductionOrderResourcefilter[GalnoVikResourceType.WorkCenter].Contains(resourceCode))
                    {
                        myProductionOrderResourcefilter[GalnoVikResourceType.WorkCenter].Add(resourceCode);
                    }
                    break;
                case GalnoVikResourceType.Employee:
                    if (myParameters.HighlightedProductionOrderDocNums.Contains(operationRecord.ProductionOrderDocNum) && !myProductionOrderResourcefilter[GalnoVikResourceType.Employee].Contains(resourceCode))
                    {
                        myProductionOrderResourcefilter[GalnoVikResourceType.Employee].Add(resourceCode);
                    }
                    break;
                case GalnoVikResourceType.Tools:
                    if (myParameters.HighlightedProductionOrderDocNums.Contains(operationRecord.ProductionOrderDocNum) && !myProductionOrderResourcefilter[GalnoVikResourceType.Tools].Contains(resourceCode))
                    {
                        myProductionOrderResourcefilter[GalnoVikResourceType.Tools].Add(resourceCode);
                    }
                    break;
            }
        }

        /// <summary>
        /// Attaches a shift to its resource and unhides the days the shift covers. Constraint
        /// shifts are dropped before any resource lookup.
        /// </summary>
        public void AddShiftRecord(string resourceCode, GalnoVikResourceType resourceType, GalnoVikShiftRecord shiftRecord)
        {
            if (resourceType == GalnoVikResourceType.Constraint)
                return;
            switch (resourceType)
            {
                case GalnoVikResourceType.WorkCenter:
                    myWorkCenterRecords[resourceCode].Shifts.Add(shiftRecord.Code, shiftRecord);
                    myWorkCenterRecords[resourceCode].TestFirstAllocatedBeginDateTime(shiftRecord, BeginDateTime);
                    // Keeps the largest row count of any shift on an unlimited work center; shifts
                    // with 2 and 3 rows leave 3.
                    if (myWorkCenterRecords[resourceCode].IsUnlimited)
                    {
                        myWorkCenterRecords[resourceCode].UnlimitedRowCount = Math.Max(myWorkCenterRecords[resourceCode].UnlimitedRowCount, shiftRecord.UnlimitedShiftRowCount);
                    }
                    break;
                case GalnoVikResourceType.Employee:
                    myEmployeeRecords[resourceCode].Shifts.Add(shiftRecord.Code, shiftRecord);
                    myEmployeeRecords[resourceCode].TestFirstAllocatedBeginDateTime(shiftRecord, BeginDateTime);
                    break;
                case GalnoVikResourceType.Tools:
                    myToolRecords[resourceCode].Shifts.Add(shiftRecord.Code, shiftRecord);
                    myToolRecords[resourceCode].TestFirstAllocatedBeginDateTime(shiftRecord, BeginDateTime);
                    break;
            }
            // Starts at midnight of the shift's first day and advances while before the end. A
            // shift from day 1 22:00 to day 2 06:00 unhides days 1 and 2. A shift ending exactly
            // at midnight of day 2 unhides only day 1.
            for (DateTime currDate = shiftRecord.BeginDateTime.Date; currDate < shiftRecord.EndDateTime; currDate = currDate.AddDays(1))
                if (myDatesToHide.ContainsKey(currDate))
                    myDatesToHide.Remove(currDate);
            if (shiftRecord.EndDateTime.Hour != 0 || shiftRecord.EndDateTime.Minute != 0)
                if (myDatesToHide.ContainsKey(shiftRecord.EndDateTime))
                    myDatesToHide.Remove(shiftRecord.EndDateTime);
        }

        public int GetDateNumsToDisplay(bool showDatesWithoutCapacity)
        {
            // The period counts whole days between the two dates, excluding the end date; the 1st
            // to the 3rd gives 2. myDatesToHide includes the end date, so the result is one less
            // than the days shown; RecalculateTimeLineScrollBar adds that day back.
            int datePeriod = (int)(EndDateTime.Date - BeginDateTime.Date).TotalDays;
            if (showDatesWithoutCapacity)
                return datePeriod;
            // For example, a range of day 1 to day 10 gives 9; with 3 hidden days the result is 6.
            return datePeriod - myDatesToHide.Count;
        }

        /// <summary>
        /// Counts hidden days strictly before the given day. Because the keys are sorted, the loop
        /// stops at the first key that is not earlier. With hidden days 2, 3 and 7, a query for day
        /// 5 returns 2.
        /// </summary>
        public int HidedDaysBeforeDate(DateTime date)
        {
            // Truncated to the day so that all times of one day share a single cache entry.
            date = date.Date;

            if (mySkippedDatesNumCache.ContainsKey(date))
                return mySkippedDatesNumCache[date];

            int counter = 0;
            for (int i = 0; i < myDatesToHide.Count; i++)
            {
                if (myDatesToHide.Keys[i] < date)
                    counter++;
                else
                    break;
            }
            mySkippedDatesNumCache.Add(date, counter);
            return counter;
        }

        /// <summary>
        /// Assigns each day of the range the index of the next column to draw. A hidden day takes
        /// the coordinate of the following visible day and adds no column. Example with days 1 to 4
        /// and day 2 hidden: 1→0, 2→1, 3→1, 4→2, and myReverseDateTimes is [1, 3, 4].
        /// Dictionary.Add throws on a second call without InitializeData in between.
        /// </summary>
        public void CalculateTimeCoords(bool showDatesWithoutCapacity)
        {
            DateTime day = BeginDateTime.Date;
            int coord = 0;
            for (; day <= EndDateTime.Date; day = day.AddDays(1))
            {
                myDateTimeCoords.Add(day, coord);
                // Showing days without capacity gives every day its own column, ignoring
                // myDatesToHide.
                if (showDatesWithoutCapacity)
                {
                    coord++;
                    myReverseDateTimes.Add(day);
                }
                else
                {
                    if (!myDatesToHide.ContainsKey(day))
                    {
                        coord++;
                        myReverseDateTimes.Add(day);
                    }
                }
            }
        }

        /// <summary>
        /// Days outside the calculated range fall back to 0, the first column.
        /// </summary>
        public int GetCoordinateForDate(DateTime date)
        {
            if (myDateTimeCoords.ContainsKey(date.Date))
                return myDateTimeCoords[date.Date];
            return 0;
        }

        /// <summary>
        /// Inverse of GetCoordinateForDate for visible columns. An index past the end returns the
        /// last visible day, and an empty timeline returns NULL_Date.
        /// </summary>
        public DateTime GetDateForDay(int day)
        {
            if (day < myReverseDateTimes.Count)
                return myReverseDateTimes[day];
            if (myReverseDateTimes.Count > 0)
                return myReverseDateTimes[myReverseDateTimes.Count - 1];
            return BxCoreUtility.NULL_Date;
        }


        #endregion

        #region Loading data
        /// <summary>
        /// Clears the undo history, disposes any previous DataSet, adopts parameters when given,
        /// then fills DataSet according to SelectedMode. Any other mode throws.
        /// </summary>
        public void LoadData(GalnoVikParameters parameters)
        {
            myUndoHandler.Empty();
            if (DataSet != null)
            {
                DataSet.Clear();
                DataSet.Tables.Clear();
                DataSet.Dispose();
                DataSet = null;
            }

            BxPPSMRPStatistics statistics = null;

            // A null argument keeps the current parameters, so a reload reuses the previous query
            // settings.
            if (parameters != null)
                myParameters = parameters;
            // Released mode reads committed capacity segments straight from the database with no
            // MRP run. The progress bar is sized for three steps and is always stopped in finally.
            if (SelectedMode == GalnoVikParameters.QueryTypes.Released)
            {
                //Statistics should stay null in this case
                App.StartProgressBar(L.LoadingData, 3);
                try
                {
                    List<string> workCenterList = new List<string>();
                    List<string> employeeResourceList = new List<string>();
                    List<string> toolList = new List<string>();
                    List<string> allocationList = new List<string>();
                    DataSet = new BxPPSDataSet();


                    ResourceCapacitySegmentDataTable capacityTable =
                        App.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDate(
                            App.DBConnectionParams, BeginDateTime, EndDateTime);
                    App.IncrementProgressBar();

                    // For each segment, the loop imports its allocation, sets AllocationTypeTrans,
                    // collects the resource code by type and imports the row itself.
                    foreach (ResourceCapacitySegmentRow capacityRow in capacityTable)
                    {
                        //Retrieve the allocation
                        if (!BxCoreUtility.IsEmpty(capacityRow.ResourceAllocationCode))
                        {
                            // allocationList makes sure each allocation is fetched and imported
                            // once, which also lets FindByCode below find it.
                            if (!allocationList.Contains(capacityRow.ResourceAllocationCode))
                            {
                                allocationList.Add(capacityRow.ResourceAllocationCode);
                                ResourceAllocationRow allocationRow = App.BLLModulesManager.GetBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, capacityRow.ResourceAllocationCode);
                                DataSet.ResourceAllocation.ImportRow(allocationRow);
                            }
                        }

                        if (!BxCoreUtility.IsEmpty(capacityRow.ResourceAllocationCode))
                        {
                            capacityRow.AllocationTypeTrans = DataSet.ResourceAllocation.FindByCode(capacityRow.ResourceAllocationCode).AllocationType;
                        }
                        else
                            capacityRow.AllocationTypeTrans = VVAllocationTypeEnum.Undefined;

                        // Constraint and EmployeeGroup segments are imported as capacity, but no
                        // resource master data is fetched for them.
                        switch (capacityRow.ResourceType)
                        {
                            case VVOperationResourceTypeEnum.Constraint:
                                break;
                            case VVOperationResourceTypeEnum.Employee:
                                if (!employeeResourceList.Contains(capacityRow.EmployeeResCode))
                                    employeeResourceList.Add(capacityRow.EmployeeResCode);
                                break;
                            case VVOperationResourceTypeEnum.EmployeeGroup:
                                break;
                            case VVOperationResourceTypeEnum.Tool:
                                if (!toolList.Contains(capacityRow.ToolCode))
                                    toolList.Add(capacityRow.ToolCode);
                                break;
                            case VVOperationResourceTypeEnum.WorkCenter:
                                // Work centers are fetched one at a time as they first appear.
                                // Tools and employees are collected and fetched afterwards in one
                                // query per type.
                                if (!workCenterList.Contains(capacityRow.WorkCenterCode))
                                {
                                    workCenterList.Add(capacityRow.WorkCenterCode);
                                   //Retrieve the workcenter
                                    DataSet.WorkCenter.ImportRow(App.BLLModulesManager.GetBLLModule().WorkCenterGetByCode(App.DBConnectionParams, capacityRow.WorkCenterCode));
                                }
                                break;
                        }
                        //Add capacity row
                        DataSet.ResourceCapacitySegment.ImportRow(capacityRow);
                    }

                    App.IncrementProgressBar();

                    //Tools

                    ToolDataTable toolResources = App.BLLModulesManager.GetBLLModule().ToolsQueryByToolCodes(App.DBConnectionParams, toolList);

                    foreach (ToolRow row in toolResources)
                    {
                        DataSet.Tool.ImportRow(row);
                    }

                    //Employee resources
                    EmpResourceDataTable employeeResources =
                        App.BLLModulesManager.GetBLLModule().EmployeeResourcesQueryByEmployeeResourceCodes(
                            App.DBConnectionParams, employeeResourceList);

                    foreach (EmpResourceRow row in employeeResources)
                    {
                        DataSet.EmpResource.ImportRow(row);
                    }
                }
                finally
                {
                    App.StopProgressBar();
                }
            }
            else if (SelectedMode == GalnoVikParameters.QueryTypes.ReleasedAndPlanned)
            {
                // ReleasedAndPlanned mode builds DataSet from an allocation simulation.
                CallMRPAllocationSimulationProgressBar(parameters);
            }
            else if (SelectedMode == GalnoVikParameters.QueryTypes.Recommendations)
            {
                // With MTOAdvRecommendation on, recommendations also go through the simulation,
                // which reruns quotation scenarios when RunMRPNow is set. Otherwise MRP is
                // optionally run for ScenarioCode and its saved results are loaded; a missing
                // result throws.
                if (App.ServiceManager.ConfigService.MTOAdvRecommendation)
                {
                    CallMRPAllocationSimulationProgressBar(parameters);
                }
                else
                {
                    if (RunMRPNow)
                    {
                        // statistics is only created on this path, to hold the MRP run's figures.
                        statistics = new BxPPSMRPStatistics(App.DIApplication, false);
                        App.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(
                            App, ScenarioCode, statistics, true, true, true, null, true,
                            false, false);
                    }
                    DataSet = App.ServiceManager.OpenBxPPSBSMRP().LoadMRPScenarioSimulationData(ScenarioCode);
                    if (DataSet == null)
                        throw new Exception(L.CannotOpenMRPResultsFileNotFoundFormat(ScenarioCode));
                }
            }
            else
                throw new Exception("Invalid kind of Data Query");
        }

        protected VirtualProductionOrderPinningCache myVirtualProductionOrderPinningCache;
        public VirtualProductionOrderPinningCache VirtualProdOrderPinningCache
        {
            get => myVirtualProductionOrderPinningCache;
        }

        /// <summary>
        /// Optionally reruns quotation scenarios, then runs the allocation simulation over
        /// ScenarioCodeList. It stores the result in DataSet and clears the operation cache whether
        /// or not the run succeeded.
        /// </summary>
        private void CallMRPAllocationSimulationProgressBar(GalnoVikParameters parameters)
        {
            var bSimuGenerator = App.ServiceManager.OpenBxPPSBSMRP();
            try
            {
                if (SelectedMode == GalnoVikParameters.QueryTypes.Recommendations && RunMRPNow)
                {
                    #region Add start date to the list of scenarios to be rerun
                    var scenariosToRerun = new List<string>();
                    // Each scenario in the list that is a quotation is deleted together with its
                    // references. A failed delete only shows the error and the loop goes on. The
                    // scenario is queued for rerun unless it is the selected one, which is queued
                    // last.
                    foreach (string mrpScenarioCode in myParameters.ScenarioCodeList)
                    {
                        MRPScenarioRow mrpScenario = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, mrpScenarioCode);
                        if (mrpScenario != null && mrpScenario.IsQuotation)
                        {
                            string error = null;
                            if (!App.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(App.DBConnectionParams, mrpScenario.AbsoluteEntrySBO, out error, true))
                            {
                                App.ShowErrorText(error);
                            }
                            if (String.IsNullOrEmpty(myParameters.ScenarioCode) || myParameters.ScenarioCode != mrpScenarioCode)
                            {
                                scenariosToRerun.Add(mrpScenarioCode);
                            }
                        }
                    }
                    // The selected scenario is rerun last even if it is not a quotation. With list
                    // [A, B], both quotations, and B selected, the order is A then B.
                    if (!String.IsNullOrEmpty(myParameters.ScenarioCode))
                    {
                        scenariosToRerun.Add(myParameters.ScenarioCode);
                    }
                    #endregion

                    #region Loop that re-run the quotations
                    // Codes already rerun are passed to each later rerun call.
                    var reRunStatistics = new List<string>();
                    foreach (string mrpScenario in scenariosToRerun)
                    {
                        App.ServiceManager.OpenBxPPSBSMRP().ReRun_SQScenario(App, mrpScenario, reRunStatistics, myParameters.StartDate);
                        reRunStatistics.Add(mrpScenario);
                    }
                    #endregion
                }

                // When parameters is non-null, LoadData has already adopted it, so both branches
                // read the same DateTo.
                DataSet = bSimuGenerator.RunMRPAllocationSimulationProgressBar(App,
                    new BxPPSMRPStatistics(App.DIApplication, false), false,
                    parameters != null ? parameters.DateTo : EndDateTime,
                    ScenarioCodeList, myVirtualProductionOrderPinningCache);
            }
            catch (Exception ex)
            {
                // Wraps every failure in this method, the quotation reruns included, and keeps the
                // cause as the inner exception.
                throw new Exception("Allocation simulation failed: ", ex);
            }
            finally
            {
                // Runs after both success and failure, so the cache is cleared on every path.
                bSimuGenerator.ClearManufOperCache();
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Codes that are not work centers, including unknown codes, count as not unlimited.
        /// </summary>
        public bool IsResourceWorkCenterAndUnlimited(string code)
        {
            if (myWorkCenterRecords.ContainsKey(code))
                return myWorkCenterRecords[code].IsUnlimited;
            return false;
        }

        /// <summary>
        /// With no filter active, every resource is visible. With one filter active, only that
        /// filter decides. With both, the filter behavior chooses union or intersection. For
        /// example, in Union mode a work center outside the resource filter still shows if it runs
        /// a highlighted order.
        /// </summary>
        public bool IsResourceVisible(GalnoVikResourceType resourceType, string resourceCode)
        {
            bool isResourceTypeFiltered = Parameters.IsResourceTypeFiltered(resourceType);
            bool isProductionOrderFiltered = Parameters.HighlightedProductionOrderDocNums.Count != 0;

            if (!isResourceTypeFiltered && !isProductionOrderFiltered)
                return true;
            else if (!isResourceTypeFiltered)
                return myProductionOrderResourcefilter[resourceType].Contains(resourceCode);
            else if (!isProductionOrderFiltered)
                return Parameters.IsResourceVisible(resourceType, resourceCode);
            else if (Parameters.ProductionOrderAndResourceFilterBehavior == GalnoVikParameters.ProductionOrderAndResourceFilterBehaviors.Union)
                return myProductionOrderResourcefilter[resourceType].Contains(resourceCode) || Parameters.IsResourceVisible(resourceType, resourceCode);
            else
                return myProductionOrderResourcefilter[resourceType].Contains(resourceCode) && Parameters.IsResourceVisible(resourceType, resourceCode);
        }

        /// <summary>
        /// Returns null for an unknown scenario code instead of throwing.
        /// </summary>
        public GalnoVikMTORecord.WorkCenterDateTimePair FindFirstRecordForMTOScenario(string mtoScenario)
        {
            if (MTOScenarios.ContainsKey(mtoScenario))
            {
                return MTOScenarios[mtoScenario].MTOBegin;
            }
            return null;
        }

        /// <summary>
        /// Queries the project name once per code and caches it. A null name from the lookup
        /// becomes an empty string.
        /// </summary>
        private GalnoVikProjectRecord GetProject(string projectCode)
        {
            if (!myProjects.ContainsKey(projectCode))
            {
                var projectName = App.BusinessTransactions.Projects_NameGetByCode(App.DBConnectionParams, projectCode) ?? "";
                myProjects.Add(projectCode, new GalnoVikProjectRecord
                {
                    Code = projectCode, Name  = projectName
                });
            }
                

            return myProjects[projectCode];
        }

        /// <summary>
        /// The first lookup for a DocEntry queries the order and its business partner and caches
        /// the result, or null when the order is missing, so a missing order is not queried again.
        /// CardName falls back to the customer code when the partner is not found.
        /// </summary>
        private GalnoVikTopOrderRecord GetProductionOrder(int docEntry)
        {
            GalnoVikTopOrderRecord topOrder = null;
            if (!myProductionOrders.ContainsKey(docEntry))
            {
                ProductionOrdersRow row = App.BusinessTransactions.ProductionOrder_GetByDocEntry(App.DBConnectionParams, docEntry);
                if (row != null)
                {
                    BusinessPartnersRow bpRow = App.BusinessTransactions.BusinessPartners_GetByCardCode(App.DBConnectionParams,
                        row.CustomerCodeSBO);
                    topOrder = new GalnoVikTopOrderRecord()
                    {
                        DocType = VVOrderTypeEnum.ProductionOrder,
                        CardCode = row.CustomerCodeSBO,
                        CardName = bpRow != null ? bpRow.CardNameSBO : row.CustomerCodeSBO,
                        DocEntry = row.AbsoluteEntrySBO,
                        DocNum = row.DocumentNumberSBO
                    };
                    myProductionOrders.Add(docEntry, topOrder);
                }
                else
                {
                    myProductionOrders.Add(docEntry, null);
                }

                return topOrder;
            }
            return myProductionOrders[docEntry];
        }

        /// <summary>
        /// Splits the key into order type and DocEntry, queries the order and caches the record, or
        /// null when it is not found. A key that fails to split returns null and is not cached. A
        /// type other than the two handled throws before anything is cached.
        /// </summary>
        private GalnoVikTopOrderRecord GetTopOrder(string docKey)
        {
            VVOrderTypeEnum docType;
            GalnoVikTopOrderRecord topOrder = null;
            int docEntry;
            if (!myTopOrders.ContainsKey(docKey))
            {
                if (BoSOLReferencesImpl.SplitTopOrderKey(docKey, out docType, out docEntry))
                {
                    switch (docType)
                    {
                        // For the SalesOffer type the record is read through the sales order
                        // lookup, and CardName comes straight from the order row.
                        case VVOrderTypeEnum.SalesOffer:
                            SalesOrdersRow row = App.BusinessTransactions.SalesOrder_GetByDocEntry(
                                App.DBConnectionParams, docEntry);
                            if (row != null)
                            {
                                topOrder = new GalnoVikTopOrderRecord()
                                {
                                    DocType = VVOrderTypeEnum.SalesOffer,
                                    CardCode = row.CardCodeSBO,
                                    CardName = row.CardNameSBO,
                                    DocEntry = row.DocEntrySBO,
                                    DocNum = row.DocNumSBO
                                };
                                myTopOrders.Add(docKey, topOrder);
                            }
                            else
                            {
                                myTopOrders.Add(docKey, null);
                            }
                            break;
                        case VVOrderTypeEnum.ProductionOrder:
                            ProductionOrdersRow productionOrder = App.BusinessTransactions.ProductionOrder_GetByDocEntry(
                                App.DBConnectionParams, docEntry);
                            if (productionOrder != null)
                            {
                                BusinessPartnersRow bpRow = App.BusinessTransactions.BusinessPartners_GetByCardCode(App.DBConnectionParams,
                                        productionOrder.CustomerCodeSBO);
                                topOrder = new GalnoVikTopOrderRecord()
                                {
                                    DocType = VVOrderTypeEnum.ProductionOrder,
                                    CardCode = productionOrder.CustomerCodeSBO,
                                    CardName = bpRow != null ? bpRow.CardNameSBO : productionOrder.CustomerCodeSBO,
                                    DocEntry = productionOrder.AbsoluteEntrySBO,
                                    DocNum = productionOrder.DocumentNumberSBO
                                };
                                myTopOrders.Add(docKey, topOrder);
                            }
                            else
                            {
                                myTopOrders.Add(docKey, null);
                            }
                            break;
                        default:
                            throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
                    }
                }
                return topOrder;
            }
            return myTopOrders[docKey];
        }

        /// <summary>
        /// OrderBy is a stable sort, so resources with equal first allocated dates keep the code
        /// order of their SortedList.
        /// </summary>
        public void SortResourcesByFirstAllocatedDate()
        {
            WorkCenterRecordsOrderedByFirstAllocatedDate = WorkCenterRecords.Values.OrderBy(wc => wc.FirstAllocatedBeginDateTime).ToList();
            EmployeeRecordsOrderedByFirstAllocatedDate = EmployeeRecords.Values.OrderBy(em => em.FirstAllocatedBeginDateTime).ToList();
            ToolRecordsOrderedByFirstAllocatedDate = ToolRecords.Values.OrderBy(tl => tl.FirstAllocatedBeginDateTime).ToList();
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException if the scenario was never built by
        /// AddOperationRecord. The result is the top order for the first key among the scenario's
        /// production order mappings.
        /// </summary>
        public GalnoVikTopOrderRecord GetTopOrderForMTOScenario(string mtoScenarioCode)
        {
            return GetTopOrder(MTOScenarios[mtoScenarioCode].TopOrderDocEntriesByProductionOrderDocEntries.Values.FirstOrDefault());
        }
        #endregion
    }
}
