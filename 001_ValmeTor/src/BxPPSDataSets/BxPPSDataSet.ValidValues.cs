// Valid values of the data set's fields: one enum per field kind (VV*Enum) and its converter (VV*),
// which turns a value into the number or the SAP code stored in the database and back, and describes it.
// Where the code spells one value in several ways, the spellings are names for the same value.
using System;

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        /// <summary>
        /// No member carries a VVCode, so ToInt and ToEnum(int) both work on the enum numbers:
        /// ToInt(Earliest) is 3, and ToEnum(3) gives Earliest back. Only 0, 3, 8, 9 and 10 have
        /// names. ToEnum(int) of any other number, 5 for example, finds no field and throws
        /// ArgumentOutOfRangeException. The description comes from the name kept for a number, so 0
        /// reads "System Default" and 10 reads "Reverse Scheduling".
        /// </summary>
        public enum VVAllocationStrategyEnum
        {
            // an order stores one of three strategies (the system default when it has none); the
            // other names are the spellings the code uses for them
            SystemDefault = 0,
            /// <summary>
            /// The aliases resolve only through names. ToEnum("PPS_UNKNOWN") matches no code and is
            /// not a number, so Enum.TryParse, which ignores case, maps it to 0, and ToEnum(0)
            /// returns SystemDefault.
            /// </summary>
            pps_Unknown = SystemDefault,
            Unspecified = SystemDefault,
            None = SystemDefault,
            Earliest = 3,
            AsSoonAsPossible = Earliest,
            AutomaticForward = Earliest,
            FIFO = Earliest,
            Forward = Earliest,
            ForwardRoll = Earliest,
            pps_ConsolidationForward = Earliest,
            Preferred = 8,
            ReverseScheduling = 10,
            Due = ReverseScheduling,
            ToDuedate = ReverseScheduling,
            /// <summary>
            /// This is a value of its own (9), not an alias of the scheduling names around it.
            /// ToEnum("ProductionOrder") parses the name to 9, and the code check in ToEnum(int)
            /// then matches the fallback code "9".
            /// </summary>
            ProductionOrder = 9,
            /// <summary>
            /// An alias may be declared anywhere after or before its target. as_Normal still equals
            /// 3 and adds no entry to the valid values.
            /// </summary>
            as_Normal = Earliest,
        }

        /// <summary>
        /// The numbers run from 0 to 18 with 10 left out, so ToEnum(10) throws. The descriptions
        /// split the names at case changes and underscores: Planned_And_Released reads "Planned And
        /// Released", atNone reads "at None" and FromBS reads "From BS".
        /// </summary>
        public enum VVAllocationTypeEnum
        {
            Blank = 0,
            Confirmed = 1,
            FromBS = 2,
            IntraOperationSequences = 3,
            IsUnavailability = 4,
            LimitedResources = 5,
            Operation = 6,
            Planned = 7,
            Planned_And_Released = 8,
            ProdOrder = 9,
            RelatedSupplierSourcingResources = 11,
            Released = 12,
            ResourceRequirements = 13,
            // an allocation of a production order's resource requirement (the office terminal books on it)
            ProductionOrders = ResourceRequirements,
            SubsequentSupplierSourcingResources = 14,
            Unavailable = 15,
            Undefined = 16,
            atNone = 17,
            UnavailabilityGeneral = 18,
        }

        /// <summary>
        /// The stored number differs from the enum number wherever a VVCode is numeric. ToInt(Item)
        /// is 4, ToInt(Resource) is 290, ToInt(Milestone) is 5 because it has no code, and
        /// ToInt(Item_Undefined) is -18, since int.TryParse accepts the sign. No member is 0, so
        /// ToInt or ToString of default(VVBOMItemTypeEnum) throws ArgumentOutOfRangeException.
        /// </summary>
        public enum VVBOMItemTypeEnum
        {
            // one name for each code the client stores (4 item, 290 resource), the other its spelling
            [VVCode("4")] Item = 1,
            /// <summary>
            /// VVCode is read only from the field kept for a value, the first listed. These aliases
            /// share Item's code "4" without an attribute of their own, and an attribute placed on
            /// an alias would not be seen.
            /// </summary>
            FixedItem = Item,
            Item_39 = Item,
            [VVCode("-18")] Item_Undefined = 3,
            Labour = Item,
            /// <summary>
            /// Resource's enum number 4 equals Item's code "4". ToEnum(int) compares codes before
            /// numbers, so ToEnum(4) returns Item. Resource is read back only from 290. ToEnum(1)
            /// finds no code "1" and falls back to the number, which also gives Item.
            /// </summary>
            [VVCode("290")] Resource = 4,
            Milestone = 5,
        }

        /// <summary>
        /// Numbers 19, 27 and 29 have no name, because aliases sit where they would fall, so ToEnum
        /// of any of them throws. A description uses the first name of a value: 2 reads "mt Cost",
        /// 38 reads "mt Unfinished Product", 4 reads "Bx Ext Logic Component" and 7 reads "Item
        /// Output By Product SBO".
        /// </summary>
        public enum VVBOMRowTypeEnum
        {
            // a material row is stored as 1 (the production order's transaction notification reads U_BXPRowTy = 1 so); a row without a type is Empty, the default (0)
            BxExtLogicComponent = 4,
            ByProduct = 11,
            VVbref_ByProduct = ByProduct,
            mtByProduct = ByProduct,
            mtCost = 2,
            Cost = mtCost,
            VVbref_Cost = mtCost,
            CostItemSBO = 3,
            Empty = 0,
            EmptyPhantom = 5,
            Item = 6,
            ItemOutputByProductSBO = 7,
            ItemOutputUnfinishedProductSBO = 8,
            Manual = 9,
            ManualIndependentMaterial = 10,
            /// <summary>
            /// Material is declared after many other values, but it is the first name for 1, so
            /// DescriptionOf(1) is "Material". Materials, VVbref_Material, mtMaterial and the later
            /// RawMaterial all parse to 1.
            /// </summary>
            Material = 1,
            Materials = Material,
            VVbref_Material = Material,
            mtMaterial = Material,
            MaterialSelfIssue = 12,
            Merchandise = 13,
            Neutral = 14,
            NonFinishedMaterial = 15,
            NonInventory = 16,
            None = 17,
            Operation = 18,
            mtOperation = Operation,
            rtOperation = Operation,
            /// <summary>
            /// OperationStart, and ProductionJobTime further down, equal Operation (18). Text
            /// naming either reads back as 18 and is described as "Operation".
            /// </summary>
            OperationStart = Operation,
            OptionSubproduct = 20,
            PanelPoints = 21,
            Parameter = 22,
            Phantom = 23,
            VVbref_Phantom = Phantom,
            PhantomItem = 24,
            PhantomMaterial = 25,
            Product = 26,
            /// <summary>
            /// This alias sits between Product = 26 and RawData = 28 but takes 18, so no name holds
            /// 27.
            /// </summary>
            ProductionJobTime = Operation,
            RawData = 28,
            /// <summary>
            /// RawMaterial takes 1 rather than 29, leaving 29 unnamed between RawData = 28 and
            /// Resource = 30.
            /// </summary>
            RawMaterial = Material,
            Resource = 30,
            RowGroup = 31,
            Start = 32,
            StructureMaterial = 33,
            SupplierMaterial = 34,
            VVbref_SupplierMaterial = SupplierMaterial,
            SupplierNonFinishedMaterial = 35,
            Text = 36,
            UnfinishedMaterial = 37,
            VVbref_UnfinishedMaterial = UnfinishedMaterial,
            mtUnfinishedMaterial = UnfinishedMaterial,
            mtUnfinishedProduct = 38,
            UnfinishedProd = mtUnfinishedProduct,
            UnfinishedProduct = mtUnfinishedProduct,
            VVbref_UnfinishedProduct = mtUnfinishedProduct,
            Unknown = 39,
            UnknownMaterial = 40,
            VVbref_BOMOperation = 41,
            VolatileMaterial = 42,
            mtParent = 43,
            mtTransport = 44,
        }

        /// <summary>
        /// The letter codes are not numbers, so ToInt falls back to the enum numbers: cSupplier
        /// gives 0 and cardtCustomer gives 1, while ToString gives "S" and "C". ToEnum("C") matches
        /// the code. ToEnum("1") matches no code, parses as 1 and returns cardtCustomer. The
        /// descriptions read "c Supplier" and "cardt Customer".
        /// </summary>
        public enum VVCardTypesEnum
        {
            [VVCode("S")] cSupplier = 0,
            Supplier = cSupplier,
            [VVCode("C")] cardtCustomer = 1,
        }

        /// <summary>
        /// There are two values, and BackwardsOtherForwards (0) is also
        /// default(VVConsumeMethodEnum).
        /// </summary>
        public enum VVConsumeMethodEnum
        {
            BackwardsOtherForwards = 0,
            ForwardsOtherBackwards = 1,
        }

        /// <summary>
        /// The enum numbers follow the names alphabetically, from Friday = 0 to Wednesday = 6,
        /// while the codes count from Monday = 1 to Sunday = 7. Under VVConverter the code wins.
        /// ToInt(Friday) is 5, and ToEnum(5) matches Friday's code before Tuesday's number 5.
        /// ToEnum(0) finds no code "0" and returns Friday by its number.
        /// </summary>
        public enum VVDayOfWeekEnum
        {
            [VVCode("5")] Friday = 0,
            [VVCode("1")] Monday = 1,
            [VVCode("6")] Saturday = 2,
            [VVCode("7")] Sunday = 3,
            [VVCode("4")] Thursday = 4,
            [VVCode("2")] Tuesday = 5,
            [VVCode("3")] Wednesday = 6,
        }

        /// <summary>Which day the FlexProd component and material report sorts and groups by.</summary>
        public enum VVDayTypeEnum
        {
            /// <summary>
            /// "PD" and "AD" are not numbers, so ToInt gives 0 and 1 while ToString gives the
            /// letters. ToEnum("AD") returns AllocatedDay.
            /// </summary>
            [VVCode("PD")] PlanDay = 0,
            [VVCode("AD")] AllocatedDay = 1,
        }

        /// <summary>
        /// With no codes, ToString stores the number as text: ToString(Early) is "2", and
        /// ToEnum("2") reads it back.
        /// </summary>
        public enum VVDelayTypeEnum
        {
            OnTime = 0,
            Delayed = 1,
            Early = 2,
        }

        /// <summary>Layout of the FlexProd component and material report.</summary>
        public enum VVDisplayTypeEnum
        {
            /// <summary>
            /// Code matching compares exact text after trimming, with case kept. ToEnum("EW")
            /// returns ExpandedByWorkCenter. ToEnum("ew") matches no code and is no number, and
            /// Enum.TryParse finds no name "ew", so it throws ArgumentException. The full name in
            /// any case, "expandedbyworkcenter", parses to 1 and succeeds.
            /// </summary>
            [VVCode("S")] Summary = 0,
            [VVCode("EW")] ExpandedByWorkCenter = 1,
            [VVCode("ED")] ExpandedByDay = 2,
        }

        /// <summary>
        /// The three values are stored as 0 to 2. EveryMonth is the default.
        /// </summary>
        public enum VVInventoryCycleFrequencyEnum
        {
            EveryMonth = 0,
            EveryMultipleOfDays = 1,
            EveryWeek = 2,
        }

        /// <summary>
        /// Backflush is stored as "B" and Manual as "M", and ToInt gives 0 and 1.
        /// ToEnum("IM_BACKFLUSH") parses the alias name and returns Backflush.
        /// </summary>
        public enum VVIssueMethodEnum
        {
            [VVCode("B")] Backflush = 0,
            im_Backflush = Backflush,
            [VVCode("M")] Manual = 1,
        }

        /// <summary>
        /// Numbering starts at 1, so 0, the default of this enum, has no field.
        /// ToString(default(VVItemRoleEnum)) and ToEnum("0") both end in FieldOf and throw
        /// ArgumentOutOfRangeException. The two aliases declared last equal 3 and describe as
        /// "Operation".
        /// </summary>
        public enum VVItemRoleEnum
        {
            // the operation role has three spellings (manufacturing operations store Operation, the BoM and order checks read the others)
            Resource = 1,
            Material = 2,
            Operation = 3,
            PackingLine = 4,
            Product = 5,
            Regular = 6,
            ManufacturingOperation = Operation,
            ItemOperation = Operation,
        }

        /// <summary>
        /// No name holds 2, so ToEnum(2) throws. The descriptions keep the names' spelling, so 0
        /// reads "Forcast And Order In MRP".
        /// </summary>
        public enum VVItemShortageOrderTypeEnum
        {
            ForcastAndOrderInMRP = 0,
            OtherDocument = 1,
            ProductionOrderLine = 3,
            Production = ProductionOrderLine, // the shortage report's document link names the production order line's rows so
            SalesOrders = 4,
            SalesReservations = 5,
        }

        public enum VVItemTypeEnum
        {
            // the client's item type I (items, OITM.ItemType): the production order's checks call it Item, the BoM's Material
            [VVCode("I")] Item = 0,
            Material = Item,
        }

        /// <summary>
        /// These are plain numbers 0 to 3. VVLeadTimeType repeats Manual as a constant.
        /// </summary>
        public enum VVLeadTimeTypeEnum
        {
            Days = 0,
            PurchasedItem = 1,
            Workdays = 2,
            Manual = 3,
        }

        public enum VVMRPDebugTraceTypeEnum
        {
            // the MRP writes a trace row by the MRP_ name, the debug form reads it by the other
            ActItem = 0,
            MRP_Add = 1,
            MRP_RowSeparator = 2,
            MRP_Update = 3,
            /// <summary>
            /// The debug-form names are aliases: Separator is 2, TableItem is 1 and TableUpdate is
            /// 3. Enum.TryParse inside ToEnum(string) accepts either spelling, and DescriptionOf
            /// uses the MRP_ name, for example "MRP Row Separator".
            /// </summary>
            Separator = MRP_RowSeparator,
            TableItem = MRP_Add,
            TableUpdate = MRP_Update,
        }

        /// <summary>
        /// The descriptions come from the first names: 0 reads "BOM Is Not Valid" and 5 reads "MRP
        /// Allocation Error".
        /// </summary>
        public enum VVMRPErrorEntryTypeEnum
        {
            BOM_IsNotValid = 0,
            BxMRPEntryTypeError = 1,
            Error = 2,
            Fatal = 3,
            Information = 4,
            /// <summary>
            /// Both Information and Infomation parse to 4, so text with either spelling reads back
            /// as Information.
            /// </summary>
            Infomation = Information,
            MRP_AllocationError = 5,
            MRP_CommonError = 6,
            ProductionOrderError = 7,
            Warning = 8,
        }

        /// <summary>
        /// No name holds 1. MRP_Collected is another name for 0, and 2 describes as "MRP Initial".
        /// </summary>
        public enum VVMRPLogStateTypeEnum
        {
            Collected = 0,
            MRP_Collected = Collected,
            MRP_Initial = 2,
        }

        /// <summary>
        /// Every code here is numeric, so the stored numbers are 202, 22 and 1470000113; the last
        /// still fits in an int. ToEnum(22) returns PurchaseOrder through the code. The enum
        /// numbers also read back when no code equals them: ToEnum(2) returns PurchaseRequest. A
        /// code beyond the int range would fail int.TryParse, and ToInt would then return the enum
        /// number.
        /// </summary>
        public enum VVMRPOrderTypeEnum
        {
            [VVCode("202")] ProductionOrder = 0,
            [VVCode("22")] PurchaseOrder = 1,
            [VVCode("1470000113")] PurchaseRequest = 2,
        }

        /// <summary>
        /// No member has a code, so every value is stored as its enum number, from 0 to 82. Aliases
        /// leave 12, 27, 75, 76, 77 and 79 unnamed, and ToEnum of any of them throws. The
        /// descriptions keep the names' case: 0 reads "APR PURCHASE ORDER", 1 reads "AR Reserve
        /// Invoice" and 57 reads "rt AP Reserve Invoices".
        /// </summary>
        public enum VVMRPResourceTypeEnum
        {
            APR_PURCHASE_ORDER = 0,
            ARReserveInvoice = 1,
            A_R_SALES_ORDERS = 2,
            BOMCellPlan = 3,
            BOMRootCellPlan = 4,
            ConsumePlan = 5,
            Forecast = 6,
            FreeCapacity = 7,
            GeneratesBaseReceipt = 8,
            GeneratesBaseRequirement = 9,
            Material = 10,
            MaterialCreateChild = 11,
            /// <summary>
            /// With MaterialSelfIssue at 10, the next new value is MinimalStockLevel = 13, so 12 is
            /// unnamed.
            /// </summary>
            MaterialSelfIssue = Material, // an existing production order's material line (DataCollector), as a planned one's (ProdOrderRPTreeNode)
            MinimalStockLevel = 13,
            Operation = 14,
            PO = 15,
            ProductionOrder = 16,
            /// <summary>
            /// PRODUCTION_ORDER and PURCHASE_ORDER below name the same numbers as ProductionOrder
            /// (16) and PurchaseOrder (18). Case-insensitive parsing lands on the same value
            /// whichever spelling the text uses.
            /// </summary>
            PRODUCTION_ORDER = ProductionOrder,
            PRODUCTION_ORDER_FORECAST = 17,
            PURCHASE_ORDER = 18,
            PurchaseOrder = PURCHASE_ORDER,
            PlannedProductionOrder = 19,
            PlannedProductionOrderReceipt = 20,
            PraPO = 21,
            ProdOrder = 22,
            ProdOrderComponent = 23,
            Production = 24,
            /// <summary>
            /// This is a separate value (25), not an alias of ProductionOrder (16). The description
            /// splits only before capitals, so it reads "Production Order1".
            /// </summary>
            ProductionOrder1 = 25,
            ProductionOrderComponent = 26,
            /// <summary>
            /// ProductionOrderEnter reuses ProdOrder's 22, so no name holds 27.
            /// </summary>
            ProductionOrderEnter = ProdOrder,
            ProductionOrderInput = 28,
            ProductionOrderInputLine = 29,
            ProductionOrderIssue = 30,
            ProductionOrderOutput = 31,
            ProductionOrderProduct = 32,
            ProductionOrderReceipt = 33,
            ProductionOrderWhareHouse = 34,
            PurchaseInvoiceProduct = 35,
            PurchaseOrderLine = 36,
            PurchaseOrderProduct = 37,
            PurchasingOrder = 38,
            Recommendation_ToProduce = 39,
            Recommendation_ToPurchase = 40,
            SalesForecast = 41,
            SALES_FORECAST = SalesForecast,
            SalesOrder = 42,
            SALES_ORDER = SalesOrder,
            /// <summary>
            /// STOCK is declared before Stock, so DescriptionOf(43) reads "STOCK", while
            /// ToEnum("stock") reaches 43 through either name.
            /// </summary>
            STOCK = 43,
            Stock = STOCK,
            SUFO = 44,
            SafetyStockDemand = 45,
            SalesInvoiceProduct = 46,
            SalesOrderProduct = 47,
            StockBalance = 48,
            StockCurrent = 49,
            StockLevelMinimum = 50,
            StockMinimal = 51,
            TCategoryComplexDemandSupply = 52,
            TPurchaseInvoiceOpen = 53,
            TSalesInvoiceOpen = 54,
            TSalesOrderOpen = 55,
            rCapacityRequirements = 56,
            rt_APReserveInvoices = 57,
            rt_ARReserveInvoices = 58,
            rt_ProductionOrders = 59,
            rt_PurchaseForecasts = 60,
            rt_PurchaseOrders = 61,
            rt_SalesForecasts = 62,
            rt_SalesOrders = 63,
            vmptForecast = 64,
            vmptMRPMrp = 65,
            vmptMRPPr = 66,
            vmptPlanBlocker = 67,
            vmptProductionOrderRequest = 68,
            vmptProductionOrderReservation = 69,
            vmptPurchaseOrderRequest = 70,
            vmptPurchaseOrderReservation = 71,
            vmptReplanning = 72,
            vmptSalesOrderRequest = 73,
            vmptTransferReservation = 74,
            /// <summary>
            /// These four aliases (Plans 47, ProductionItems 22, ProductionOrders 10, PurchaseItems
            /// 36) take no numbers of their own, so 75 to 77 and 79 stay unnamed.
            /// VVMRPResourceType.Me.DescriptionOf(Plans) shows "Sales Order Product", because
            /// ToInt(Plans) is 47. Compare such values by number and not by the name Enum.ToString
            /// happens to print.
            /// </summary>
            Plans = SalesOrderProduct,
            ProductionItems = ProdOrder,
            ProductionOrders = Material, // a production order's material line, the requirement a material's recommendation covers
            ProductionResources = 78,
            PurchaseItems = PurchaseOrderLine,
            PurchaseItemsNotPlanning = 80,
            SalesItems = 81,
            SalesOrders = 82,
        }

        public enum VVMRPResultEnum
        {
            OK = 0,
            Error = 1,
            Warning = 2,
        }

        /// <summary>
        /// This is a single value, so the default is the only valid one.
        /// </summary>
        public enum VVMRPScenarioSortByEnum
        {
            TotalStockDeficit = 0,
        }

        public enum VVMRPScenarioTimePeriodEnum
        {
            Day = 0,
        }

        /// <summary>
        /// The descriptions split runs of capitals before a capital-lowercase pair: 1 reads "MTO
        /// Only" and 2 reads "Online ADV Planning".
        /// </summary>
        public enum VVMRPSimulationTypeEnum
        {
            Full = 0,
            MTOOnly = 1,
            OnlineADVPlanning = 2,
            QuotationsOnly = 3,
        }

        /// <summary>
        /// Numbers 5 to 8 have no name, so ToEnum(6) throws, while ToEnum(9) returns
        /// AllocableInput.
        /// </summary>
        public enum VVMRPStateEnum
        {
            Initial = 0,
            Running = 1,
            Finished = 2,
            Error = 3,
            PlannedByRule = 4,
            AllocableInput = 9,
        }

        /// <summary>
        /// The codes mix letters and numbers. ToInt(Outsourced) is 0, because "O" does not parse,
        /// while ToInt(ProductionOrder) is 202. ToEnum(0) finds no code "0" and returns Outsourced
        /// by its number, and ToEnum(1) returns ProductionOrder the same way.
        /// </summary>
        public enum VVMTOOrderTypeEnum
        {
            [VVCode("O")] Outsourced = 0,
            [VVCode("202")] ProductionOrder = 1,
            [VVCode("22")] Purchase = 2,
            [VVCode("540000006")] PurchaseQuotation = 3,
            [VVCode("1470000113")] PurchaseRequest = 4,
        }

        /// <summary>
        /// Empty is declared after CoProductMilestone but is the first name for 0, so
        /// DescriptionOf(0) reads "Empty". None and No_Milestone parse to the same value.
        /// </summary>
        public enum VVMilestoneTypeEnum
        {
            // no milestone is stored as 0 (U_BXPMSTyp != 0 is a milestone) and is spelled Empty, None and No_Milestone
            CoProductMilestone = 1,
            Empty = 0,
            File = 2,
            MaterialByBOM = 3,
            Milestone = 4,
            None = Empty,
            No_Milestone = None,
            NonOperation = 6,
            OperationMilestone = 7,
            Operations = 8,
            ProductionBatchStart = 9,
            ProductsMilestone = 10,
            ReworkProductMilestone = 11,
            /// <summary>
            /// ShavingDisassembly is declared last but fills the gap at 5, so ToEnum(5) returns it.
            /// </summary>
            ShavingDisassembly = 5,
        }

        /// <summary>
        /// No name holds 2, 3, 5 or 8, so ToEnum of these throws. The header and line names read
        /// back as the order value they alias.
        /// </summary>
        public enum VVMissingPartsOrderTypeEnum
        {
            ProductionForecast = 0,
            ProductionOrder = 1,
            ProductionOrderHeader = ProductionOrder,   // the report's rows (lines, headers) are the orders its link opens
            ProductionOrderLine = ProductionOrder,
            PurchaseOrder = 4,
            PurchaseOrderLine = PurchaseOrder,
            ResumeProductionOrder = 6,
            SalesOrder = 7,
            SalesOrderLine = SalesOrder,
            Service = 9,
        }

        public enum VVObjectTypeEnum
        {
            ProductionOrders = 0,
        }

        /// <summary>
        /// Numbers 1 to 5 and 16, 20, 21, 25 and 26 have no name, so ToEnum of them throws
        /// ArgumentOutOfRangeException. The five interval names refer forward to values declared
        /// further down, which the language allows as long as no member refers back to itself.
        /// </summary>
        public enum VVOperationBreakTypeEnum
        {
            // the form's break types are the allocator's, under the allocator's numbers (as databases hold them)
            None = 0,
            /// <summary>
            /// The interval aliases come before their targets, so they are the names kept for 23,
            /// 15, 22, 24 and 19. DescriptionOf(23) reads "Setup Break Interval" rather than "No
            /// Split Pause", and DescriptionOf(15) reads "Job Break Interval".
            /// </summary>
            SetupBreakInterval = NoSplitPause,
            JobBreakInterval = CompleteSplit,
            BreakInterval = NoSplit,
            JobActivityBreakInterval = NoSplitPauseUnlimited,
            TeardownBreakInterval = FeatureConstraint,
            AfterJobDay = 6,
            AfterJobDayCompletion = 7,
            AfterShift = 8,
            AfterTeardownTime = 9,
            AfterTimePeriod = 10,
            BeforeJobTime = 11,
            BeforeSafetyTime = 12,
            BeforeSetupTime = 13,
            BeforeTeardownTime = 14,
            CompleteSplit = 15,
            Continuously = 17,
            /// <summary>
            /// NoBreak and CompleteSplitPause both equal Continuously (17), which is declared first
            /// and gives the description "Continuously".
            /// </summary>
            NoBreak = Continuously,
            CompleteSplitPause = Continuously,
            DevisalViaRework = 18,
            FeatureConstraint = 19,
            FeatureEmployee = NoSplitPauseUnlimited,
            Job = CompleteSplit,
            NoSplit = 22,
            NoSplitPause = 23,
            NoSplitPauseUnlimited = 24,
            NormalBreak = NoSplit,
            SpecialBreak = CompleteSplit,
            Unknown = 27,
        }

        public enum VVOperationLineStateEnum
        {
            // an operation without a state (0) is open
            Open = 0,
            Closed = 1,
        }

        /// <summary>
        /// The two states are stored as 0 and 1, and Occupied is the default.
        /// </summary>
        public enum VVOperationResourceStateEnum
        {
            Occupied = 0,
            Plan = 1,
        }

        /// <summary>
        /// Many spellings collapse onto four values: Constraint 3, Employee 7, WorkCenter 11 and
        /// Tool 18. Enum.TryParse ignores case, so "CONSTRAINT" and "constraint" both give 3.
        /// Aliases leave 4 and 19 unnamed, and ToEnum(4) throws.
        /// </summary>
        public enum VVOperationResourceTypeEnum
        {
            All = 0,
            Any = 1,
            BuildingBlock = 2,
            Constraint = 3,
            CONSTRAINT = Constraint,
            ConstraintResource = Constraint,
            ResourceType_Constraint = Constraint,
            TYPE_CONSTRAINT = Constraint,
            otConstraint = Constraint,
            rConstraint = Constraint,
            rtConstraint = Constraint,
            CapacityConstraint = Constraint,
            CleaningTool = 5,
            Device = 6,
            Employee = 7,
            EMPLOYEE = Employee,
            EmpResource = Employee,
            EmployeeResource = Employee,
            EmployeeResourceType = Employee,
            ResourceType_Employee = Employee,
            TYPE_EMP = Employee,
            otEmployee = Employee,
            rEmployee = Employee,
            rtEmployee = Employee,
            EmployeeGroup = 8,
            Generic = 9,
            LaborResource = 10,
            WorkCenter = 11,
            /// <summary>
            /// Every machine and work-center spelling parses to 11, and DescriptionOf(11) reads
            /// "Work Center".
            /// </summary>
            Machine = WorkCenter,
            MachineResource = WorkCenter,
            ResourceType_WorkCenter = WorkCenter,
            WorkCenterResource = WorkCenter,
            WorkCenterResourceType = WorkCenter,
            Work_Center = WorkCenter,
            otWorkCenter = WorkCenter,
            rMachine = WorkCenter,
            rtWorkCenter = WorkCenter,
            tp_WorkCenter = WorkCenter,
            MachineTool = 12,
            ManufacturingTool = 13,
            None = 14,
            otNone = None,
            NotSet = 15,
            Operator = 16,
            ResourceConstraint = 17,
            Tool = 18,
            ResourceType_Tool = Tool,
            TOOL = Tool,
            ToolResource = Tool,
            ToolResourceType = Tool,
            otTool = Tool,
            rTool = Tool,
            rtTool = Tool,
            ToolAndMold = Tool,
            ToolGroup = 20,
            Undefined = 21,
            Universal = 22,
            Warehouse = 23,
            WorkCenterGroup = 24,
            WorkStation = 25,
            vvResourceGroup = 26,
        }

        /// <summary>
        /// AutoMRP is the first name for 9 and refers forward to PlannedExternalByRule, so no name
        /// holds 0 and DescriptionOf(9) reads "Auto MRP". ToEnum("Generated") parses to 9 as well.
        /// </summary>
        public enum VVOrderOriginEnum
        {
            AutoMRP = PlannedExternalByRule,
            FromOrder = 1,
            Initial = 2,
            MRP_recommendation = 3,
            MRPRecommendation = MRP_recommendation,
            MTO = 4,
            Manual = 5,
            ManualBalancing = 6,
            ManualRequest = 7,
            None = 8,
            PlannedExternalByRule = 9,
            ProductionOrder = 10,
            Project = 11,
            Recommended = 12,
            SalesForecast = 13,
            Stock = 14,
            StockMinimal = 15,
            Generated = PlannedExternalByRule,
        }

        /// <summary>
        /// These are plain numbers 0 to 3. VVOrderRecomSOLRefStatus repeats NotProcessed as a
        /// constant.
        /// </summary>
        public enum VVOrderRecomSOLRefStatusEnum
        {
            NotCalculated = 0,
            Recommended = 1,
            Unavailable = 2,
            NotProcessed = 3,
        }

        /// <summary>
        /// Only some types carry codes, so ToInt(ProductionOrder) is 202 while ToInt(MS) is 3 and
        /// ToInt(ProductionOrderCode) is 8. Numbers 0, 1, 2, 4, 5, 7, 12, 14, 19 and 20 have no
        /// name. ToString of default(VVOrderTypeEnum) therefore throws ArgumentOutOfRangeException.
        /// </summary>
        public enum VVOrderTypeEnum
        {
            MS = 3,
            [VVCode("202")] ProductionOrder = 6,
            PO_ProductionOrder = ProductionOrder,
            ProductionOrderSBO = ProductionOrder,
            otProductionOrder = ProductionOrder,
            LineToProductionOrder = ProductionOrder,
            Production = ProductionOrder,
            /// <summary>
            /// An alias may point to another alias. vvProduction goes through Production to
            /// ProductionOrder, which is 6, stored as 202.
            /// </summary>
            vvProduction = Production,
            ProductionOrderCode = 8,
            [VVCode("22")] Purchase = 9,
            OPUR = Purchase,
            [VVCode("540000006")] PurchaseQuotation = 10,
            SB_PurchaseQuotation = PurchaseQuotation,
            [VVCode("1470000113")] PurchaseRequest = 11,
            SB_PurchaseRequest = PurchaseRequest,
            /// <summary>
            /// The sales order's code "17" equals SalesQuotation's enum number 17. Because
            /// ToEnum(int) checks codes first, ToEnum(17) returns this sales order. The quotation
            /// is stored and read as its code 23 instead.
            /// </summary>
            [VVCode("17")] ot_SalesOrder = 13,
            SO_SalesOrder = ot_SalesOrder,
            SalesOrder = ot_SalesOrder,
            otSalesOrder = ot_SalesOrder,
            LineToSalesOrder = ot_SalesOrder,
            Sales = ot_SalesOrder,
            otSales = Sales,
            vvSales = Sales,
            SalesOffer = 15,
            SalesOrderCode = 16,
            [VVCode("23")] SalesQuotation = 17,
            LineToSalesQuotation = SalesQuotation,
            Offer = SalesQuotation,
            QuotationProd = SalesQuotation,
            UnknownOrOriginal = 18,
            ord_prod = ProductionOrder,
            ord_so = ot_SalesOrder,
            otUndefined = 21,
            [VVCode("MO")] MaintenanceOrder = 22,
        }

        public enum VVOverbookingPermissionEnum
        {
            Approval = 0,
        }

        /// <summary>
        /// All values are plain numbers 0 to 43. The descriptions turn each underscore into a space
        /// and then squeeze repeated spaces, so 5 reads "Booking Dependent Duration Only", 13 reads
        /// "Job Break" and 24 reads "P07 Adjustment On Operation Done".
        /// </summary>
        public enum VVPDCPostingCodeEnum
        {
            BookingDependentFinishingJob = 0,
            BookingDependentInterruptingJob = 1,
            BookingDependentResumingJob = 2,
            BookingDependentStartingJob = 3,
            BookingDependentWorking = 4,
            BookingDependent__DurationOnly = 5,
            BookingIndependentJob = 6,
            BookingIndependentSetup = 7,
            BookingIndependentTeardown = 8,
            BookingIndependentTroubleshooting = 9,
            BookingIndependent__QuantitiesAndDuration = 10,
            End = 11,
            EndOfOperation = 12,
            Job_Break = 13,
            Job_Complete = 14,
            Job_Partial = 15,
            Job_Resume = 16,
            Job_Start = 17,
            Machine = 18,
            ManufacturingContinue = 19,
            ManufacturingEnd = 20,
            NoProductionMachine = 21,
            NotPosted = 22,
            NotSpecified = 23,
            P07AdjustmentOnOperationDone = 24,
            P08AdjustmentOnOperationNotDone = 25,
            QuantityCollectiveConfirmation = 26,
            Rep = 27,
            Setup = 28,
            Setup_Break = 29,
            Setup_Complete = 30,
            Setup_Partial = 31,
            Setup_Resume = 32,
            Setup_Start = 33,
            Teardown = 34,
            Teardown_Break = 35,
            Teardown_Complete = 36,
            Teardown_Partial = 37,
            Teardown_Resume = 38,
            Teardown_Start = 39,
            Unspecified = 40,
            UpdateRepairQuantity = 41,
            Walk_Away = 42,
            Working_Problems = 43,
        }

        public enum VVPDCProcessStateEnum
        {
            // numbered as the P names say: 0 unprocessed, 1 processed with an error (the order's close asks about it), 3 OK
            DeclarationInWork = 0,
            /// <summary>
            /// This is the first name for 3, so DescriptionOf(3) reads "Inventory Transaction
            /// Created In SAP". IPDone and P03OK parse to it. No name holds 4 or 5.
            /// </summary>
            InventoryTransactionCreatedInSAP = 3,
            IPDone = InventoryTransactionCreatedInSAP,
            NoInventoryTransacted = 2,
            P00Unprocessed = DeclarationInWork,
            P01Processed = 1,
            P03OK = InventoryTransactionCreatedInSAP,
            PendingDeclaration = 6,
            Processing = 7,
            /// <summary>
            /// Unprocessed (8) is a separate value from P00Unprocessed (0), so
            /// ToEnum("unprocessed") returns 8, not 0.
            /// </summary>
            Unprocessed = 8,
        }

        /// <summary>
        /// Runs of capitals stay together in the description: 0 reads "PDC Transactions Managing
        /// Rejected Batched PDC Transactions".
        /// </summary>
        public enum VVPDCTransactionTypeEnum
        {
            PDCTransactionsManagingRejectedBatchedPDCTransactions = 0,
            ReceiptOfTheConfirmedItem = 1,
        }

        /// <summary>
        /// "N" and "M" do not parse, so ToInt gives 0 and 1, while ToString gives the letters.
        /// PlanningMRP is MRP under another name.
        /// </summary>
        public enum VVPlanningSystemEnum
        {
            [VVCode("N")] BOM = 0,
            [VVCode("M")] MRP = 1,
            PlanningMRP = MRP,
        }

        /// <summary>
        /// Unknown has no code, so its fallback code is "2". ToEnum("2") matches that code
        /// directly. The Make spellings all parse to 1, which is stored as "M".
        /// </summary>
        public enum VVProcurementMethodEnum
        {
            [VVCode("B")] Buy = 0,
            BuyItem = Buy,
            [VVCode("M")] Make = 1,
            InHouse = Make,
            Item_is_produced_in_house = Make,
            Manufacture = Make,
            VVProcurementMethod_Make = Make,
            Unknown = 2,
        }

        public enum VVProductTypeEnum
        {
            MainProduct = 0,
            Subassembly = 1,
        }

        public enum VVProductionOrderAllocationStateEnum
        {
            Error = 0,
            Normal = 1,
            NotAllocated = 2,
            Planning = 3,
            Problem = 4,
        }

        /// <summary>
        /// The name is used as it stands, so 2 reads "clt Standard".
        /// </summary>
        public enum VVProductionOrderCalculationTypeEnum
        {
            None = 0,
            PullFromRouting = 1,
            cltStandard = 2,
        }

        /// <summary>
        /// No name holds 2, and D is another name for Normal (4).
        /// </summary>
        public enum VVProductionOrderCreateStateEnum
        {
            Complete = 0,
            Created = 1,
            Initial = 3,
            Normal = 4,
            D = Normal,
            Planned = 5,
            SBOCreated = 6,
        }

        public enum VVProductionOrderOriginEnum
        {
            BoM = 0,
        }

        /// <summary>
        /// OnHold and Started have no codes and are stored as "0" and "1".
        /// </summary>
        public enum VVProductionOrderPmxStatusEnum
        {
            OnHold = 0,
            Started = 1,
            /// <summary>An order the warehouse add-on (Produmex) has no status for.</summary>
            [VVCode("")] None = 2,
        }

        /// <summary>
        /// The letter codes cover four statuses; the rest are stored by number as text, so
        /// ToString(Contemplated) is "3". ToEnum(" R ") trims the text and returns Released.
        /// ToEnum("r") matches no code or name and throws, but ToEnum("released") parses the name
        /// to 8. Numbers 0, 4 and 5 have no name.
        /// </summary>
        public enum VVProductionOrderStatusEnum
        {
            [VVCode("C")] Cancelled = 1,
            ProductionOrderCanceled = Cancelled,
            pCancelled = Cancelled,
            [VVCode("L")] Closed = 2,
            ProductionOrderClosed = Closed,
            pClosed = Closed,
            Contemplated = 3,
            PLANNING = 6,
            [VVCode("P")] Planned = 7,
            ProductionOrderPlanned = Planned,
            pPlanned = Planned,
            [VVCode("R")] Released = 8,
            ProdRel = Released,
            RELEASED = Released,
            pRelease = Released,
            tp_Released = Released,
            Opened = Released,
            // the open orders as the MRP wizard sees them
            C_Whorde_ReleasedVirtualView = Released,
            /// <summary>
            /// The two wizard views are aliases, so they parse to Planned (7) and Released (8) and
            /// are stored as "P" and "R".
            /// </summary>
            D_Whorde_PlannedVirtualView = Planned,
            ProductionOrderMTO = 9,
        }

        /// <summary>
        /// Each type is stored as one letter. ToInt falls back to 0, 1 and 2, and DisassemblyOrder
        /// parses to Disassembly.
        /// </summary>
        public enum VVProductionOrderTypeEnum
        {
            [VVCode("P")] Backward = 0,
            [VVCode("D")] Disassembly = 1,
            DisassemblyOrder = Disassembly,
            [VVCode("S")] Standard = 2,
        }

        public enum VVPurchaseOrderStatusEnum
        {
            [VVCode("O")] Open = 0,
            [VVCode("C")] Closed = 1,
            BOSIO_O = Closed, // an order no longer open (the missing parts report passes over its lines)
        }

        public enum VVRecipeQuantityModeEnum
        {
            Absolute = 0,
            Percentage = 1,
        }

        public enum VVReschedulingOrderStateEnum
        {
            Closed = 0,
            Contemplated = 1,
            Open = 2,
            Planned = 3,
            Released = 4,
        }

        public enum VVReschedulingRowTypeEnum
        {
            ProductionOrderLine = 0,
            PurchaseOrderLine = 1,
            SalesOrderLine = 2,
        }

        /// <summary>
        /// usp_Released is another name for Open, so it is stored as "O". BOSIO_O is stored as "C".
        /// </summary>
        public enum VVSalesOrderStatusEnum
        {
            [VVCode("O")] Open = 0,
            [VVCode("C")] Closed = 1,
            BOSIO_O = Closed, // an order no longer open (the missing parts report passes over its lines)
            usp_Released = Open,
        }

        public enum VVSerialBatchEnum
        {
            None = 0,
            Serial = 1,
            Batch = 2,
        }

        /// <summary>
        /// Ok, OK and SafeChange are all 1, and no name holds 3. ToEnum("ok") parses to 1 whichever
        /// of the two spellings matches.
        /// </summary>
        public enum VVShiftChangeStatusEnum
        {
            Error = 0,
            Ok = 1,
            OK = Ok,
            Released = 2,
            SafeChange = Ok,
            Warning = 4,
        }

        public enum VVShiftChangeTypeEnum
        {
            Error = 0,
            New = 1,
        }

        /// <summary>
        /// Lowercase codes must match exactly. ToEnum("de") returns German, while ToEnum("DE")
        /// matches neither a code nor a name and throws ArgumentException, and "german" parses
        /// through the name.
        /// </summary>
        public enum VVThinClientLanguageEnum
        {
            [VVCode("en")] English = 0,
            [VVCode("de")] German = 1,
        }

        /// <summary>
        /// Each tree type is stored as one letter, and ToInt falls back to 0 to 6. VVTreeTypes
        /// repeats SalesTree ("S") and Template ("T") as constants.
        /// </summary>
        public enum VVTreeTypesEnum
        {
            [VVCode("I")] Leaf = 0,
            [VVCode("P")] ProductionBOM = 1,
            [VVCode("R")] RecipeOrder = 2,
            [VVCode("S")] SalesTree = 3,
            [VVCode("T")] Template = 4,
            [VVCode("N")] NotATree = 5,
            [VVCode("A")] AssemblyTree = 6,
        }

        public enum VVUnitConversionTypeEnum
        {
            PurchaseUnitMode = 0,
            InventoryUnitMode = 1,
            SalesUnitMode = 2,
        }

        /// <summary>
        /// There are no explicit numbers, so the values count from 0 in declaration order: VV_YES
        /// 0, VV_NO 1, VV_BOTH 2. A member inserted ahead of them would shift the stored numbers.
        /// </summary>
        public enum VVYesNoBoth
        {
            VV_YES,
            VV_NO,
            VV_BOTH,
        }

        /// <summary>
        /// The class closes VVConverter over itself and its enum, and the base supplies everything.
        /// The first use of any static member, such as VVAllocationStrategy.ToInt, runs the static
        /// constructor of this closed type once. It builds the number-to-field map and then creates
        /// Me, whose constructor reads that map to list the code and description pairs. The
        /// implicit parameterless constructor satisfies the new() constraint.
        /// </summary>
        public sealed class VVAllocationStrategy : VVConverter<VVAllocationStrategy, VVAllocationStrategyEnum>
        {
        }

        public sealed class VVAllocationType : VVConverter<VVAllocationType, VVAllocationTypeEnum>
        {
        }

        public sealed class VVBOMItemType : VVConverter<VVBOMItemType, VVBOMItemTypeEnum>
        {
        }

        public sealed class VVBOMRowType : VVConverter<VVBOMRowType, VVBOMRowTypeEnum>
        {
        }

        /// <summary>
        /// These are plain string constants, not a VVConverter, so there is no parsing or
        /// description. Values compare as exact text.
        /// </summary>
        public static class VVBoolean
        {
            public const string Y = "Y";
            public const string N = "N";
        }

        public sealed class VVCardTypes : VVConverter<VVCardTypes, VVCardTypesEnum>
        {
        }

        public sealed class VVDayType : VVConverter<VVDayType, VVDayTypeEnum>
        {
        }

        public sealed class VVDelayType : VVConverter<VVDelayType, VVDelayTypeEnum>
        {
        }

        public sealed class VVDisplayType : VVConverter<VVDisplayType, VVDisplayTypeEnum>
        {
        }

        public sealed class VVIssueMethod : VVConverter<VVIssueMethod, VVIssueMethodEnum>
        {
        }

        public sealed class VVItemRole : VVConverter<VVItemRole, VVItemRoleEnum>
        {
        }

        public sealed class VVLeadTimeType : VVConverter<VVLeadTimeType, VVLeadTimeTypeEnum>
        {
            /// <summary>
            /// This is a compile-time constant of the enum type. Callers can write
            /// VVLeadTimeType.Manual next to VVLeadTimeType.ToInt, and the value is copied into
            /// their code when they compile.
            /// </summary>
            public const VVLeadTimeTypeEnum Manual = VVLeadTimeTypeEnum.Manual;
        }

        public sealed class VVMRPOrderType : VVConverter<VVMRPOrderType, VVMRPOrderTypeEnum>
        {
            /// <summary>
            /// These constants are the enum values, not the stored numbers.
            /// VVMRPOrderType.ToInt(VVMRPOrderType.PurchaseOrder) gives 22.
            /// </summary>
            public const VVMRPOrderTypeEnum ProductionOrder = VVMRPOrderTypeEnum.ProductionOrder;
            public const VVMRPOrderTypeEnum PurchaseOrder = VVMRPOrderTypeEnum.PurchaseOrder;
            public const VVMRPOrderTypeEnum PurchaseRequest = VVMRPOrderTypeEnum.PurchaseRequest;
        }

        public sealed class VVMRPResourceType : VVConverter<VVMRPResourceType, VVMRPResourceTypeEnum>
        {
            /// <summary>
            /// The constants carry the aliases' numbers, so ProductionOrders is 10 and
            /// PurchaseItems is 36, and they go through ToInt unchanged.
            /// </summary>
            public const VVMRPResourceTypeEnum Plans = VVMRPResourceTypeEnum.Plans;
            public const VVMRPResourceTypeEnum ProductionItems = VVMRPResourceTypeEnum.ProductionItems;
            public const VVMRPResourceTypeEnum ProductionOrders = VVMRPResourceTypeEnum.ProductionOrders;
            public const VVMRPResourceTypeEnum ProductionResources = VVMRPResourceTypeEnum.ProductionResources;
            public const VVMRPResourceTypeEnum PurchaseItems = VVMRPResourceTypeEnum.PurchaseItems;
            public const VVMRPResourceTypeEnum PurchaseItemsNotPlanning = VVMRPResourceTypeEnum.PurchaseItemsNotPlanning;
            public const VVMRPResourceTypeEnum SalesItems = VVMRPResourceTypeEnum.SalesItems;
            public const VVMRPResourceTypeEnum SalesOrders = VVMRPResourceTypeEnum.SalesOrders;
        }

        public sealed class VVMRPResult : VVConverter<VVMRPResult, VVMRPResultEnum>
        {
        }

        public sealed class VVMRPSimulationType : VVConverter<VVMRPSimulationType, VVMRPSimulationTypeEnum>
        {
        }

        public sealed class VVMRPState : VVConverter<VVMRPState, VVMRPStateEnum>
        {
        }

        public sealed class VVMTOOrderType : VVConverter<VVMTOOrderType, VVMTOOrderTypeEnum>
        {
        }

        public sealed class VVMilestoneType : VVConverter<VVMilestoneType, VVMilestoneTypeEnum>
        {
        }

        public sealed class VVMissingPartsOrderType : VVConverter<VVMissingPartsOrderType, VVMissingPartsOrderTypeEnum>
        {
        }

        public sealed class VVOperationBreakType : VVConverter<VVOperationBreakType, VVOperationBreakTypeEnum>
        {
            /// <summary>
            /// Values without codes: ToInt(AfterShift) is 8 and ToInt(None) is 0.
            /// </summary>
            public const VVOperationBreakTypeEnum AfterJobDayCompletion = VVOperationBreakTypeEnum.AfterJobDayCompletion;
            public const VVOperationBreakTypeEnum AfterShift = VVOperationBreakTypeEnum.AfterShift;
            public const VVOperationBreakTypeEnum AfterTimePeriod = VVOperationBreakTypeEnum.AfterTimePeriod;
            public const VVOperationBreakTypeEnum None = VVOperationBreakTypeEnum.None;
        }

        public sealed class VVOperationLineState : VVConverter<VVOperationLineState, VVOperationLineStateEnum>
        {
        }

        public sealed class VVOperationResourceState : VVConverter<VVOperationResourceState, VVOperationResourceStateEnum>
        {
        }

        public sealed class VVOperationResourceType : VVConverter<VVOperationResourceType, VVOperationResourceTypeEnum>
        {
        }

        public sealed class VVOrderOrigin : VVConverter<VVOrderOrigin, VVOrderOriginEnum>
        {
            /// <summary>
            /// Generated is 9, whose kept name is AutoMRP, so its description reads "Auto MRP".
            /// </summary>
            public const VVOrderOriginEnum Generated = VVOrderOriginEnum.Generated;
        }

        public sealed class VVOrderRecomSOLRefStatus : VVConverter<VVOrderRecomSOLRefStatus, VVOrderRecomSOLRefStatusEnum>
        {
            public const VVOrderRecomSOLRefStatusEnum NotProcessed = VVOrderRecomSOLRefStatusEnum.NotProcessed;
        }

        public sealed class VVOrderType : VVConverter<VVOrderType, VVOrderTypeEnum>
        {
            /// <summary>
            /// ToString(ProductionOrder) is "202", ToString(SalesOrder) is "17" and
            /// ToString(MaintenanceOrder) is "MO".
            /// </summary>
            public const VVOrderTypeEnum MaintenanceOrder = VVOrderTypeEnum.MaintenanceOrder;
            public const VVOrderTypeEnum ProductionOrder = VVOrderTypeEnum.ProductionOrder;
            public const VVOrderTypeEnum SalesOrder = VVOrderTypeEnum.SalesOrder;
        }

        public sealed class VVOverbookingPermission : VVConverter<VVOverbookingPermission, VVOverbookingPermissionEnum>
        {
        }

        public sealed class VVPDCPostingCode : VVConverter<VVPDCPostingCode, VVPDCPostingCodeEnum>
        {
        }

        public sealed class VVPDCProcessState : VVConverter<VVPDCProcessState, VVPDCProcessStateEnum>
        {
        }

        public sealed class VVPlanningSystem : VVConverter<VVPlanningSystem, VVPlanningSystemEnum>
        {
            /// <summary>
            /// PlanningMRP is MRP, so it is stored as "M".
            /// </summary>
            public const VVPlanningSystemEnum PlanningMRP = VVPlanningSystemEnum.PlanningMRP;
        }

        public sealed class VVProcurementMethod : VVConverter<VVProcurementMethod, VVProcurementMethodEnum>
        {
        }

        public sealed class VVProductType : VVConverter<VVProductType, VVProductTypeEnum>
        {
        }

        public sealed class VVProductionOrderCalculationType : VVConverter<VVProductionOrderCalculationType, VVProductionOrderCalculationTypeEnum>
        {
        }

        public sealed class VVProductionOrderCreateState : VVConverter<VVProductionOrderCreateState, VVProductionOrderCreateStateEnum>
        {
        }

        public sealed class VVProductionOrderPmxStatus : VVConverter<VVProductionOrderPmxStatus, VVProductionOrderPmxStatusEnum>
        {
        }

        public sealed class VVProductionOrderStatus : VVConverter<VVProductionOrderStatus, VVProductionOrderStatusEnum>
        {
        }

        public sealed class VVPurchaseOrderStatus : VVConverter<VVPurchaseOrderStatus, VVPurchaseOrderStatusEnum>
        {
        }

        public sealed class VVRecipeQuantityMode : VVConverter<VVRecipeQuantityMode, VVRecipeQuantityModeEnum>
        {
        }

        public sealed class VVSalesOrderStatus : VVConverter<VVSalesOrderStatus, VVSalesOrderStatusEnum>
        {
        }

        public sealed class VVSerialBatch : VVConverter<VVSerialBatch, VVSerialBatchEnum>
        {
        }

        public sealed class VVShiftChangeStatus : VVConverter<VVShiftChangeStatus, VVShiftChangeStatusEnum>
        {
        }

        public sealed class VVThinClientLanguage : VVConverter<VVThinClientLanguage, VVThinClientLanguageEnum>
        {
        }

        public sealed class VVTreeTypes : VVConverter<VVTreeTypes, VVTreeTypesEnum>
        {
            public const VVTreeTypesEnum SalesTree = VVTreeTypesEnum.SalesTree;
            public const VVTreeTypesEnum Template = VVTreeTypesEnum.Template;
        }

        public sealed class VVUnitConversionType : VVConverter<VVUnitConversionType, VVUnitConversionTypeEnum>
        {
            /// <summary>
            /// PurchaseUnitMode is 0, the default of its enum, and is stored as 0.
            /// </summary>
            public const VVUnitConversionTypeEnum PurchaseUnitMode = VVUnitConversionTypeEnum.PurchaseUnitMode;
        }
    }
}
