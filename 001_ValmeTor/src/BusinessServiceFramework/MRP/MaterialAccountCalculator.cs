/*
 * Runs a material account for one item. It replays that item's resource plans in sorted-key order,
 * adds each plan's signed delta quantity to a running total and to a per-warehouse balance, and
 * writes the balances back onto the plan. FindEarliestQuantity replays the same plans to find the
 * first date from which a requested quantity is covered. SResPlan carries one plan's document,
 * quantities, warehouse and times, and builds SortedKeys that order plans by due time truncated to
 * the minute, then by a type-letter string that ends in a counter-based Code. The two comparers
 * sort those keys ascending or descending.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using BxLibCore;
using BxDALInterfaces;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    public class MaterialAccountCalculator
    {
        /// <summary>
        /// Null when the item-only constructor is used, so CalculateAll and FindEarliestQuantity
        /// need one of the other two constructors.
        /// </summary>
        protected MRPResourcePlanSortedDict myResPlanDict;
        /// <summary>
        /// Keys are warehouse codes plus WAREHOUSE_TOTAL. The dictionary is null until Init runs,
        /// so Step must follow Init.
        /// </summary>
        protected BxDictionary<string, decimal> myWarehouseQuantities;
        protected BxPPSServiceManager myServiceManager;
        protected decimal myTotalQuantity = 0;
        protected BxPPSDataObjectSet.ItemsObjectRow myItem;

        /// <summary>
        /// The grand total is stored in the same dictionary as the warehouses, under this reserved
        /// key.
        /// </summary>
        public const string WAREHOUSE_TOTAL = "***ALLWHTOTAL***";

        /// <summary>
        ///   Kalkulujeme material account nad danym itemom v celom MRPe.
        /// </summary>        
        public MaterialAccountCalculator(string itemCode, MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSServiceManager smanager)
        {
            myResPlanDict = dholder.ResourcePlanArray.ListForMRP(itemCode);
            myItem = dcache.GetItemRow(itemCode);
            myServiceManager = smanager;
        }

        /// <summary>
        ///   Prepoctova material account na danych planoch, zoradenych tak, ako chceme
        /// </summary>        
        public MaterialAccountCalculator(string itemCode, MRPResourcePlanSortedDict resPlans, IMRPItemDBCache dcache, BxPPSServiceManager smanager)
        {
            myResPlanDict = resPlans;
            myItem = dcache.GetItemRow(itemCode);
            myServiceManager = smanager;
        }

        /// <summary>
        ///   Nastavi interne datove struktury material accountu
        /// </summary>        
        public MaterialAccountCalculator(string itemCode, IMRPItemDBCache dcache, BxPPSServiceManager smanager)
        {
            myResPlanDict = null;
            myItem = dcache.GetItemRow(itemCode);
            myServiceManager = smanager;
        }

        public void Init()
        {
            myWarehouseQuantities = new BxDictionary<string, decimal>();
            myTotalQuantity = 0;
        }

        /// <summary>
        /// The master-data module fills dq from the plan's quantity, base-UoM flag and resource
        /// type and from the item row. dq starts at 0 and is passed by ref, so it stays 0 unless
        /// the module sets it.
        /// </summary>
        public static decimal CalculateDeltaQuantity(SResPlan plan, BxPPSDataObjectSet.ItemsObjectRow item, BxPPSServiceManager smanager)
        {
            decimal dq = 0;
            BxPPSBLLModule masterBLL = smanager.App.BLLModulesManager.GetMasterDataBLLModule();
            masterBLL.CalculateDeltaQuantity(ref dq, plan.Quantity, plan.IsBaseUoM, plan.MRPResourceType, item);

            return dq;
        }

        public decimal CurrentTotalQuantity
        {
            get { return myTotalQuantity; }
        }

        public BxDictionary<string, decimal> CurrentWarehouseQuantities
        {
            get { return myWarehouseQuantities; }
        }

        /// <summary>
        ///   Krok v kalkulacnom algoritme - nastavi hodnoty v dannom serznom resource plane
        /// </summary>        
        public void Step(SResPlan plan)
        {
            decimal dq = CalculateDeltaQuantity(plan, myItem, myServiceManager);

            // Plans without a warehouse are gathered under the empty-string key.
            if (plan.Warehouse == null)
                plan.Warehouse = "";

            myTotalQuantity += dq;

            if (!myWarehouseQuantities.ContainsKey(WAREHOUSE_TOTAL))
                myWarehouseQuantities.Add(WAREHOUSE_TOTAL, 0);
            // The total entry is overwritten with the running total, not added to.
            myWarehouseQuantities[WAREHOUSE_TOTAL] = myTotalQuantity;

            if (!myWarehouseQuantities.ContainsKey(plan.Warehouse))
                myWarehouseQuantities.Add(plan.Warehouse, 0);
            // Example: deltas of +10 in W1, then -4 in W1, then +3 in W2 leave W1 at 6, W2 at 3
            // and the total at 9.
            myWarehouseQuantities[plan.Warehouse] = myWarehouseQuantities[plan.Warehouse] + dq;

            // Each plan keeps the balances as they stand right after its own delta.
            plan.DeltaQuantity = dq;
            plan.WarehouseQuantity = myWarehouseQuantities[plan.Warehouse];
            plan.TotalQuantity = myTotalQuantity;
        }

        /// <summary>
        ///   Skalkuluje material account nad najdenymi resource planami
        /// </summary>        
        public void CalculateAll()
        {
            // Resetting first stops a repeated call from adding onto the previous totals.
            Init();
            foreach (KeyValuePair<SortedKey, SResPlan> kvp in myResPlanDict)
            {
                SResPlan plan = kvp.Value;
                Step(plan);
            }
        }

        protected bool QuantityEnough(string warehouse, decimal quantity)
        {
            // An empty warehouse tests the grand total. A warehouse not yet seen gives false, even
            // for a zero or negative quantity.
            if (BxCoreUtility.IsEmpty(warehouse))
            {
                if (myTotalQuantity >= quantity)
                {
                    return true;
                }
            }
            else
            {
                if (myWarehouseQuantities.ContainsKey(warehouse))
                    if (myWarehouseQuantities[warehouse] >= quantity)
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        ///   Najde najskorsi mozny termin na skladanie od daneho dna dopredu
        /// </summary>        
        public DateTime FindEarliestQuantity(decimal quantity, string uom, string warehouse, DateTime nowDateTime, DateTime fromDateTime, int skipProdOrderDocEntry)
        {
            Init(); // Nastavime prazdny MA, nebudeme optimalizovat

            // skusame ci uz teraz nam staci material, nakolkol nad rezervcou nas nezaujima, tak da div
            // nasledujuce je iba jedna z viacerych moznych policy, na zastavenie MAccount prepocitavania
            
            foreach (KeyValuePair<SortedKey, SResPlan> kvp in myResPlanDict)
            {
                SResPlan plan = kvp.Value;
                // The reservation of the production order being planned is left out of the
                // balance.
                if (plan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.vmptProductionOrderReservation && plan.DocEntry == skipProdOrderDocEntry)
                {
                    continue;
                }

                // Plans due before nowDateTime only build the opening balance and are never
                // tested.
                if (plan.DueDateTime < nowDateTime)
                {
                    Step(plan);
                    continue;
                }
                                      
                // POZOR:  - blok nasledujuci musi byt v kode takto nehadzat ho so QuantityEnough vyssie 
                // preto kvoli skipProdOrderDocEntry
                bool enoughForQty = (plan.DueDateTime >= fromDateTime);
                if (enoughForQty && QuantityEnough(warehouse, quantity))
                {
                    return fromDateTime;
                }
                

                Step(plan);                                 
                // A plan at or after fromDateTime that first lifts the balance to the quantity
                // makes its own due time the answer. Example: balance 4 and a +8 plan on day 8
                // give 12, so day 8 is returned. A plan before fromDateTime that reaches cover
                // does not end the loop.
                if (QuantityEnough(warehouse, quantity))
                {
                    if (enoughForQty)                    
                        return plan.DueDateTime;                   
                }
            }

            // This is reached when every plan came before fromDateTime or none of them reached
            // cover. NULL_Date signals that no date was found.
            if (QuantityEnough(warehouse, quantity))
            {
                return fromDateTime;
            }
            else
            {
                return BxCoreUtility.NULL_Date;
            }
        }
    }

    /// <summary>
    ///   Struktura obsahujuca jeden konkretny resource plan
    /// </summary>
    public class SResPlan
    {
        // Store nejake informacie o resource plane

        public decimal DeltaQuantity;
        public int DocEntry;
        public int DocNumber;
        public int DocLine;
        private SResPlan myDueDateRef = null;
        private SResPlan myRequirementRef = null;
        public bool IsBaseUoM = false;
        public decimal JobDuration;
        public decimal JobTime;
        public decimal JobQuantity;
        /// <summary>
        /// Enum and int values are kept narrowed to sbyte, and the int setters wrap values outside
        /// -128..127 under the default unchecked arithmetic.
        /// </summary>
        private sbyte myMRPResourceType;
        private sbyte myMRPResult;
        private sbyte myMRPState;
        public string OperationCode;
        private sbyte myOperationResourceType;
        private sbyte myOrderOrigin;
        public decimal Quantity;
        private string myResourceCode = null; // u produkcnych objednavok kapacitny item
        public decimal SetupDuration;
        public decimal SafetyDuration;
        public decimal TeardownDuration;
        /// <summary>
        /// DeltaQuantity, WarehouseQuantity and TotalQuantity are written by
        /// MaterialAccountCalculator.Step.
        /// </summary>
        public decimal TotalQuantity;
        public string UoM;
        public string Warehouse;
        public decimal WarehouseQuantity;

        // plan identification
        /// <summary>
        ///   Nieco ako ID resource planu, po prepise sluzi ako primarny kluc k SizedKey a finalnemu sortu
        ///   Taktiez krasne sluzi pri debug, lebo je to ineger + nejake to aby bolo identifikovatelne.
        /// </summary>
        private static int CodeTempNumberNotGood = 1;
        /// <summary>
        /// Set from a static counter shared by all plans and used as the last part of every sort
        /// key, so plans with the same due minute and type letters still get distinct keys.
        /// </summary>
        public int Code;

        // fake flags and variables        
        public bool AlreadyConsumedByForecast = false;
        public bool ConsumeSalesForecast = false; // for sales order line resource plans only
        public bool AllowOvertimeAllocation = false;

        public BxPPSDataSet.VVOrderTypeEnum MTOOrigin = BxPPSDataSet.VVOrderTypeEnum.otSales;
        public bool IsForward = false;

        // Extra one-up for the visualization purpose only (absolutely not representing some real-world properties)
        public string MainProductCode;

        public string ProjectCodeExit;
        public List<string> ProjectCodeEnter = null; // must not be null for reentrant

        public BxPPSDataSet.VVMRPResourceTypeEnum MRPResourceType
        {
            get { return (BxPPSDataSet.VVMRPResourceTypeEnum) myMRPResourceType; }
            set { myMRPResourceType = (sbyte) value; }
        }

        public int MRPResult
        {
            get { return myMRPResult; }
            set
            {
                myMRPResult = (sbyte) value;
            }
        }

        public int MRPState
        {
            get { return myMRPState; }
            set { myMRPState = (sbyte) value; }
        }

        public int OperationResourceType
        {
            get { return myOperationResourceType; }
            set { myOperationResourceType = (sbyte) value; }
        }

        public BxPPSDataSet.VVOrderOriginEnum OrderOrigin
        {
            get { return (BxPPSDataSet.VVOrderOriginEnum) myOrderOrigin; }
            set { myOrderOrigin = (sbyte) value; }
        }

        public string ResourceCode
        {
            get { return myResourceCode; }
            set { myResourceCode = value == null ? null : value; }
        }

        // serialized time properties for GUI debugging convenience
        private DateTime myBeginDateTime = BxCoreUtility.NULL_Date;

        public DateTime BeginDateTime
        {
            get { return myBeginDateTime; }
            set { myBeginDateTime = value; }
        }

        public DateTime BeginDate
        {
            get { return myBeginDateTime.Date; }
            // Only the hour and minute of the current value are passed on, so the seconds are not
            // carried over. DueDate and EndDate follow the same pattern.
            set { myBeginDateTime = BxCoreUtility.JoinDateTimeComposite(value, new BxTime(myBeginDateTime.Hour, myBeginDateTime.Minute)); }
        }

        public BxTime BeginTime
        {
            get { return BxCoreUtility.SplitDateTimeIntoTimePart(myBeginDateTime); }
            set { myBeginDateTime = BxCoreUtility.JoinDateTimeComposite(myBeginDateTime, value); }
        }

        private DateTime myDueDateTime = BxLibCore.BxCoreUtility.NULL_Date;

        public DateTime DueDate
        {
            get { return myDueDateTime.Date; }
            set { myDueDateTime = BxCoreUtility.JoinDateTimeComposite(value, new BxTime(myDueDateTime.Hour, myDueDateTime.Minute)); }
        }

        public BxTime DueTime
        {
            get { return BxCoreUtility.SplitDateTimeIntoTimePart(myDueDateTime); }
            set { myDueDateTime = BxCoreUtility.JoinDateTimeComposite(myDueDateTime, value); }
        }

        public DateTime DueDateTime
        {
            get { return myDueDateTime; }
            set { myDueDateTime = value; }
        }

        public SResPlan DueDateRef
        {
            get { return myDueDateRef; }
            set { myDueDateRef = value; }
        }

        public SResPlan RequirementRef
        {
            get { return myRequirementRef; }
            set { myRequirementRef = value; }
        }

        private DateTime myEndDateTime = BxLibCore.BxCoreUtility.NULL_Date;

        public DateTime EndDateTime
        {
            get { return myEndDateTime; }
            set { myEndDateTime = value; }
        }

        public DateTime EndDate
        {
            get { return myEndDateTime.Date; }
            set { myEndDateTime = BxCoreUtility.JoinDateTimeComposite(value, new BxTime(myEndDateTime.Hour, myEndDateTime.Minute)); }
        }

        public BxTime EndTime
        {
            get { return BxCoreUtility.SplitDateTimeIntoTimePart(myEndDateTime); }
            set { myEndDateTime = BxCoreUtility.JoinDateTimeComposite(myEndDateTime, value); }
        }

        public override string ToString()
        {
            return "ResCode=" + ResourceCode + ", " +
                   "DueDateTime=" + DueDateTime + ", " +
                   "Quantity=" + Quantity + ", " +
                   "Type=" + MRPResourceType + ", " +
                   "DocEntry=" + DocEntry + ", " +
                   " T=" + TotalQuantity + ", " +
                   " [" + Code + "]";
        }

        /// <summary>
        /// After a reset, codes start again at 1 and can repeat codes handed out earlier. Keys stay
        /// unique only among plans coded since the reset.
        /// </summary>
        public static void ResetCodeTempNumber()
        {
            CodeTempNumberNotGood = 1;
        }

        public void Initialize(string resCode, BxPPSDataSet.VVMRPResourceTypeEnum mrpResType, int docEntry, int docLine,
                               decimal quantity,
                               bool isBaseUoM, string warehouse,
                               string uom, DateTime dueDate, BxTime dueTime,
                               BxPPSDataSet.VVOrderOriginEnum orderOrigin)
        {
            this.ResourceCode = resCode;
            this.MRPResourceType = mrpResType;
            this.DocEntry = docEntry;
            this.DocLine = docLine;
            this.Quantity = quantity;
            this.IsBaseUoM = isBaseUoM;
            this.Warehouse = warehouse;
            this.UoM = uom;
            // DueDate has to be set before DueTime, because the DueDate setter reuses the existing
            // time and DueTime then replaces it.
            this.DueDate = dueDate;
            this.DueTime = dueTime;
            this.OrderOrigin = orderOrigin;
            MRPState = 0;
            MRPResult = 0;

            // Every Initialize call takes a fresh Code, including a repeated call on the same
            // plan.
            NewTempCode();

            // other informations are nulled / initialized in constructor            
        }

        /// <summary>
        ///   Prideli resource platu unikalny kod
        /// </summary>        
        public void NewTempCode()
        {
            // Post-increment: right after a reset the plan gets 1 and the counter moves to 2.
            Code = CodeTempNumberNotGood++;
        }

        /// <summary>
        ///   Najde zoradovacie kriterium pre ucel MRPu - ktory resource plan sa prepocitava skor  vs nie.
        /// </summary>        
        public SortedKey SortKeyForMRP()
        {
            // Within one due minute, non-MTO plans ("A") come before MTO plans ("B"), then the
            // order follows the type letter, with forecast first. Example: an MTO production order
            // request with Code 42 gets "BD42".
            string plantypeLetter;
            switch (MRPResourceType)
            {
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptForecast: // check availability, but don't generate requests                    
                    plantypeLetter = "A";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptReplanning:
                    plantypeLetter = "B";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptPurchaseOrderRequest:
                    plantypeLetter = "C";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptProductionOrderRequest:
                    plantypeLetter = "D";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptPlanBlocker:
                    plantypeLetter = "E";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptProductionOrderReservation:
                    plantypeLetter = "F";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptPurchaseOrderReservation:
                    plantypeLetter = "G";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptSalesOrderRequest:
                    plantypeLetter = "H";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptTransferReservation:
                    plantypeLetter = "I";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptMRPMrp:
                    plantypeLetter = "J";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptMRPPr:
                    plantypeLetter = "K";
                    break;
                default:
                    plantypeLetter = "Z";
                    break;
            }

            return new SortedKey(
                DueDateTime,
                (OrderOrigin == BxPPSDataSet.VVOrderOriginEnum.MTO ? "B" : "A") + plantypeLetter + Code);
        }

        /// <summary>
        ///   Najde zoradovacie kriterium pre ucel prepoctu material accountu -
        /// ktory resource plan sa prepocitava skor  vs nie.
        /// </summary>        
        public SortedKey SortKeyForMaterialAccount()
        {
            // Within one due minute, the "B" group comes first, then forecasts, then the "D"
            // group, then any other type ("Z").
            string plantypeLetter;
            switch (MRPResourceType)
            {
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptMRPPr:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptPurchaseOrderReservation:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptSalesOrderRequest:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptMRPMrp:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptTransferReservation:

                    plantypeLetter = "B";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptForecast:
                    plantypeLetter = "C";
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptPurchaseOrderRequest:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptProductionOrderRequest:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptPlanBlocker:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptProductionOrderReservation:
                case BxPPSDataSet.VVMRPResourceTypeEnum.vmptReplanning:
                    plantypeLetter = "D";
                    break;
                default:
                    plantypeLetter = "Z";
                    break;
            }

            return new SortedKey(
                DueDateTime,
                plantypeLetter + Code);
        }

        /// <summary>
        ///   Needed for BxMultiAllocationDictionary
        /// </summary>        
        public SortedKey SortKeyForDate()
        {
            // Keys differ only by due minute and Code, with no type letter.
            return new SortedKey(DueDateTime, Code + "");
        }

    }

    public class SResPlanSalesForecast : SResPlan
    {
        public string ForecastCode;
    }

    public class SResPlanProductionEnter : SResPlan
    {

    }


    public class SResPlanProductionOrderLine : SResPlan
    {
        private DateTime myEarliestBeginDateTime = BxCoreUtility.NULL_Date;
        private DateTime myEarliestDueDateTime = BxCoreUtility.NULL_Date;
        private DateTime myPreferredBeginDateTime = BxCoreUtility.NULL_Date;
        private DateTime myPreferredDueDateTime = BxCoreUtility.NULL_Date;
        private DateTime myLatestBeginDateTime = BxCoreUtility.NULL_Date;
        private DateTime myLatestDueDateTime = BxCoreUtility.NULL_Date;
        public string ReferredOperationItemCode;

        public DateTime EarliestBeginDateTime
        {
            get { return myEarliestBeginDateTime; }
            set { myEarliestBeginDateTime = value; }
        }

        public DateTime EarliestDueDateTime
        {
            get { return myEarliestDueDateTime; }
            set { myEarliestDueDateTime = value; }
        }

        public DateTime PreferredBeginDateTime
        {
            get { return myPreferredBeginDateTime; }
            set { myPreferredBeginDateTime = value; }
        }

        public DateTime PreferredDueDateTime
        {
            get { return myPreferredDueDateTime; }
            set { myPreferredDueDateTime = value; }
        }
        
        public DateTime LatestBeginDateTime
        {
            get { return myLatestBeginDateTime; }
            set { myLatestBeginDateTime = value; }
        }

        public DateTime LatestDueDateTime
        {
            get { return myLatestDueDateTime; }
            set { myLatestDueDateTime = value; }
        }
    }

    public class SResPlanMissingResolve : SResPlan
    {
        // Rovno jeden prvok st. z kmp.MRPAppliedPolicies v starom cpp, ktory si aplikoval zbytky pre dany resource plan         
        public int RelatedDocumentNumber;
        public int RelatedDocumentEntry;
        public int RelatedDocumentLine;
        public SResPlan RelatedMPlan;// if this is not null, then the document entry / document line properties are not set
    }

    public class SResPlanSalesOrderLine : SResPlan
    {
        public BxPPSDataSet.VVTreeTypesEnum TreeType;
    }

    public class SResPlanSalesTreeBalancingEnter : SResPlan
    {

    }

    /// <summary>
    ///   Array kde pod resource plan idckom je resource plan. 
    ///   Najcastejsie pouzite v tom ze kalkulator materialoveho quantity pri CalculateAvailability
    ///   zhromazdi zoznam resource planov, ktorymi prechadzame. Tie su vzdy ulozene v tejto triede.
    /// </summary>
    public class MRPResourcePlanArray : BxDictionary<int, SResPlan>
    {
    }

    /// <summary>
    ///   Zoradeny dictionary
    /// </summary>
    public class MRPResourcePlanSortedDict : BxSortedDictionary<SortedKey, SResPlan>
    {
        public MRPResourcePlanSortedDict()
        {
        }

        public MRPResourcePlanSortedDict(IComparer<SortedKey> comparer)
            : base(comparer)
        {
        }

        public MRPResourcePlanSortedDict(IBxDictionary<SortedKey, SResPlan> dictionary)
            : base(dictionary)
        {
        }
    }

    /// <summary>
    ///   SortedKey uplne suverenne reflektuje likvidnost resource planu pre ucely MR, replano
    /// a accountu. 
    /// </summary>
    public class SortedKey : IComparable<SortedKey>
    {
        /// <summary>
        /// The time is stored in units of 10 seconds (10^8 ticks of 100 ns) after NULL_Date, with
        /// seconds zeroed, so one minute is 6 units. An int holds roughly 680 years of such units.
        /// </summary>
        int myTicks;
        byte[] myArray;

        public SortedKey(DateTime date, string array)
        {
            // Example: 12:05:10 and 12:05:40 both become 12:05:00, so the string alone decides
            // their order.
            myTicks = (int) (new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0).Subtract(
                                 BxCoreUtility.NULL_Date).Ticks/
                             100000000);
            // ASCII encoding turns any non-ASCII character into '?', so such characters compare as
            // equal.
            myArray = ASCIIEncoding.ASCII.GetBytes(array);
        }

        public int CompareTo(SortedKey other)
        {
            // The comparison uses time first, then bytes over the shorter length, and on a shared
            // prefix the shorter key sorts first. Example: "AD10" sorts before "AD9" because '1'
            // (49) is below '9' (57), and "B1" sorts after "B".
            int result = myTicks.CompareTo(other.myTicks);
            if (result == 0)
            {
                int len1 = myArray.Length.CompareTo(other.myArray.Length);
                int rangeToTest = len1 <= 0 ? myArray.Length : other.myArray.Length;
                for (int i = 0; i < rangeToTest; i++)
                {
                    result = myArray[i].CompareTo(other.myArray[i]);
                    if (result != 0)
                    {
                        break;
                    }
                }
                if (result == 0)
                {
                    result = len1;
                }
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            // Equality follows CompareTo, so keys with the same minute and the same bytes are
            // equal.
            return obj is SortedKey && CompareTo((SortedKey) obj) == 0;
        }

        public override int GetHashCode()
        {
            // Equal keys always have arrays of the same length, so hashing on the length agrees
            // with Equals.
            return myArray.Length;
        }

    }

    /// <summary>
    ///   Komparator pre serazovanie SortedKey. Kym je ten najmensi, vse krasne funguje.
    /// </summary>    
    class MRPReverseStringComparer : IComparer<SortedKey>
    {
        #region Comparer members

        public int Compare(SortedKey x, SortedKey y)
        {
            // Swapping the arguments gives descending order, with the latest due minute first.
            return y.CompareTo(x);
        }

        #endregion
    }

    /// <summary>
    ///   Komparator pre serazovanie SortedKey. Kym je ten najvacsi, vse krasne funguje.
    /// </summary>    
    class MRPStraightStringComparer : IComparer<SortedKey>
    {
        #region IComparer<SortedKey> members

        public int Compare(SortedKey x, SortedKey y)
        {
            // Ascending order, the same as SortedKey.CompareTo.
            return x.CompareTo(y);
        }

        #endregion
    }
}
