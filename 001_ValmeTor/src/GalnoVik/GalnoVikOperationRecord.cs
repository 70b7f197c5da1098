/*
 * Holds the data of one scheduled operation. The constructor fills every field except
 * ParentProductionOrderDocEntry, ProjectName, TopOrder and ProductionOrder. Apart from those four
 * settable properties, the public members only read back what the constructor stored.
 * QuantityRatio is the one value worked out again on each read, from the planned and completed
 * quantities.
 */
namespace GalnoVik
{
    using System;
    
    public class GalnoVikOperationRecord
    {
        protected string myBxID;
        protected string myCode;
        protected string myName;

        protected string myProductCode;
        protected string myProductName;

        // heading
        protected int myProductionOrderDocNum;

        // status
        protected bool myPinned;
        protected bool myBroken;

        // ratio
        protected decimal myPlannedQty;
        protected decimal myCompletedQty;

        /// //////////////////////////////////////////////////////////////////
        public string BxID
        {
            get { return this.myBxID; }
        }

        public string Code
        {
            get { return this.myCode; }
        }

        public string Name
        {
            get { return this.myName; }
        }

        public string ProductCode
        {
            get { return this.myProductCode; }
        }

        public string ProductName
        {
            get { return this.myProductName; }
        }

        public int ProductionOrderDocNum
        {
            get { return this.myProductionOrderDocNum; }
        }

        public bool Pinned
        { 
            get { return this.myPinned; } 
        }
    
        public bool Broken
        {
            get { return this.myBroken; }
        }

        public decimal PlannedQty
        {
            get { return this.myPlannedQty; }
        }

        public decimal CompletedQty
        {
            get { return this.myCompletedQty; }
        }

        /// <summary>
        /// Gives completion as a percentage of the planned quantity. For example, 10 completed of
        /// 40 planned gives 25, and 50 of 40 gives 125, because nothing caps the result. A planned
        /// quantity of zero returns zero, so the division never runs with a zero divisor.
        /// </summary>
        public decimal QuantityRatio
        {
            get { return this.myPlannedQty == decimal.Zero ? decimal.Zero : (this.myCompletedQty * 100) / this.myPlannedQty; }
        }

        public int ProductionOrderDocEntry
        { 
            get; 
            private set; 
        }

        protected string myProjectCode;
        public string ProjectCode 
        { 
            get { return this.myProjectCode; }
        }

        public string MTOScenarioCode { get; private set; }
        public string CustomCode { get; private set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it through
        /// the public setter.
        /// </summary>
        public int? ParentProductionOrderDocEntry { get; set; }
        public DateTime DueDate { get; private set; }

        /// <summary>
        /// TopOrder and ProductionOrder are not set by the constructor either. They stay null until
        /// code in the same assembly assigns them through the internal setters.
        /// </summary>
        public GalnoVikTopOrderRecord TopOrder { get; internal set; }
        public GalnoVikTopOrderRecord ProductionOrder { get; internal set; }
        /// <summary>
        /// ProjectName is also left null by the constructor, unlike ProjectCode, which is never
        /// null after construction.
        /// </summary>
        public string ProjectName { get; set; }
        public decimal PlannedProductionOrderQuantity { get; private set; }

        public DateTime AllocationFrom { get; private set; }
        public DateTime AllocationTo { get; private set; }
        public DateTime CapacityFrom { get; private set; }
        public DateTime CapacityTo { get; private set; }

        /// <summary>
        /// Inicializace
        /// </summary>
        public GalnoVikOperationRecord(
            string bxID, string code, string name, string productName, string productCode, 
            int productionOrderDocNum, int productionOrderDocEntry, bool pinned, bool broken, 
            decimal plannedQty, decimal completedQty, decimal plannedProductionOrderQuantity,
            string projectCode, string mtoScenarioCode, string customCode, DateTime dueDate,
            DateTime allocationFrom, DateTime allocationTo, DateTime capacityFrom, DateTime capacityTo)
        {
            // The parameter list takes productName before productCode, the reverse of the field
            // order. Callers must pass them in that order or the two values end up swapped.
            this.myBxID = bxID;
            this.myCode = code;
            this.myName = name;
            this.myProductCode = productCode;
            this.myProductName = productName;
            this.myProductionOrderDocNum = productionOrderDocNum;
            this.myPinned = pinned;
            this.myBroken = broken;
            this.myPlannedQty = plannedQty;
            this.myCompletedQty = completedQty;

            this.ProductionOrderDocEntry = productionOrderDocEntry;
            // A null project, MTO scenario or custom code is replaced by an empty string, so these
            // three start out non-null. The other string arguments are stored as given and may be
            // null.
            this.myProjectCode = projectCode ?? "";
            this.MTOScenarioCode = mtoScenarioCode ?? "";
            this.CustomCode = customCode ?? "";
            this.PlannedProductionOrderQuantity = plannedProductionOrderQuantity;
            this.DueDate = dueDate;
            this.AllocationFrom = allocationFrom;
            this.AllocationTo = allocationTo;
            this.CapacityFrom = capacityFrom;
            this.CapacityTo = capacityTo;
        }
    }
}
