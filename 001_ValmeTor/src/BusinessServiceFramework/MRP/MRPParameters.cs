using System;
using System.Collections.Generic;
using BxPPSDataSets;
using BxLibCore;
using static ValmeTor.BusinessServiceFramework.BxPPSBSMRP;
using BxPPSLocalization;
using BxPPSBOImplementations;
using BxPPSDataSets.DataObjects;
using BxDALInterfaces;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Argumenty MRP: definuje rozsah a nastaveni MRP (ktera data se pouziji a v jakem rozsahu)
    /// </summary>
    public class MRPParameters
    {
        #region Vstupni parametry

        /// <summary>
        /// ID scenare z MRP rozhrani podle ktereho je MRP provedeno
        /// ID = MRPScenario.AbsoluteEntrySBO
        /// </summary>
        public int ScenarioID;

        /// <summary>
        /// MRP Scenario.Code
        /// </summary>
        public string ScenarioCode;

        /// <summary>
        /// Seznam materialovych polozek
        /// </summary>
        public List<string> Items = new List<string>();

        /// <summary>
        /// Materialove polozky od
        /// </summary>
        public string FromItem {
            get { return Items.Count > 0 ? Items[0] : null; }
            // The value is inserted in front of the list unless the first entry already equals it,
            // ignoring case. It never replaces an existing entry. Setting FromItem and ToItem to
            // the same code on an empty list leaves a single entry.
            set { if (Items.Count <= 0 || BxCoreUtility.StringCompareCaseInsensitive(Items[0], value) != 0) { Items.Insert(0, value); } }
        }

        /// <summary>
        /// Materialove polozky do
        /// </summary>
        public string ToItem {
            get { return Items.Count > 0 ? Items[Items.Count - 1] : null; }
            // The value is appended unless the last entry already equals it, ignoring case. For
            // example, with Items holding "A", setting ToItem to "a" adds nothing and ToItem stays
            // "A".
            set { if (Items.Count <= 0 || BxCoreUtility.StringCompareCaseInsensitive(Items[Items.Count - 1], value) != 0) { Items.Insert(Items.Count, value); } }
        }

        public int ItemGroup;

        /// <summary>
        /// Seznam kodu polozek pro MRP
        /// </summary>
        public List<string> ItemList;

        /// <summary>
        /// Platnost od
        /// </summary>
        public DateTime FromDate;

        /// <summary>
        /// Platnost do
        /// </summary>
        public DateTime ToDate;

        /// <summary>
        /// Pocatecni datum
        /// </summary>
        public DateTime StartDate = BxCoreUtility.NULL_Date;

        /// <summary>
        /// Jaky je dnesni datum, ke kteremu se pocita
        /// </summary>
        public DateTime DateNow;

        /// <summary>
        /// ID prodejniho planu (prognozy)
        /// </summary>
        public int SalesForecastAbsId;

        /// <summary>
        /// Uvazovat svatky
        /// </summary>
        public bool UseHolidays;

        /// <summary>
        /// Simulace
        /// </summary>
        public bool Simulation;

        /// <summary>
        /// Seznam prodejnich objednavek ktere jsou pouzite v MTO, ktere se pocitaji specialnim MRP pouzitim
        /// </summary>
        public List<BxOrderReference> MTOSpecialTopOrders;

        /// <summary>
        /// Kod svatku z company service
        /// </summary>
        public string CompanyHolidaysCode;

        /// <summary>
        /// Jaky model kalkulace spotreby pouzit ve spotrebe prognozy v prodejnim planu
        /// </summary>
        public BxPPSDataSet.VVConsumeMethodEnum ConsumeMethod;

        /// <summary>
        /// Kolik dni dozadu spotrebovat prognozu
        /// </summary>
        public int ConsumeDaysBack;

        /// <summary>
        /// Kolik dnu dopredu spotrebovat prognozu
        /// </summary>
        public int ConsumeDaysForward;

        /// <summary>
        /// Planovana simulace
        /// </summary>
        public bool PlannedSimulation;

        /// <summary>
        /// Puvodni seznam polozek
        /// </summary>
        public string[] InitialItemListCollected = null;

        /// <summary>
        /// Filtr polozek v zavislosti na jejich vlastnostech
        /// </summary>
        public MRPPropertyFilter PropertyFilter;

        /// <summary>
        /// Vychozi sklad uzivatele nebo spolecnosti
        /// </summary>
        public string CompanyDefaultWarehouse;

        public BxDictionary<int, List<int>> restrictedDocuments;

        #endregion

        /// <summary>
        /// Konstruktor je chranen proti vytvareni prazdne instance
        /// </summary>
        protected MRPParameters() {}

        /// <summary>
        /// A run cannot proceed without the company holiday code, so an empty code throws.
        /// </summary>
        public void CheckIfValid()
        {
            if (BxCoreUtility.IsEmpty(CompanyHolidaysCode)) throw new Exception(L.CompanyHolidaysCodeIsEmpty);
        }

        /// <summary>
        /// Vrati aktualni datum v rozliseni na minuty
        /// </summary>
        /// <returns></returns>
        protected static DateTime CurrentDateTimeMinutePrecision(BxPPSIDICore app)
        {
            // Without an app instance, the local machine clock is used instead of the
            // application's time.
            DateTime now = (app != null) ? app.GetDateTimeNow() : DateTime.Now;

            // Seconds and smaller parts are dropped. For example, 10:15:42.7 becomes 10:15:00.
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }

        /// <summary>
        /// Vytvori parametry MRP pocitani pro zvoleny production order
        /// </summary>
        /// <param name="prodOrder">Na kterem Production Ordru se to vypocita</param>
        /// <returns></returns>
        public static MRPParameters CreateMRPParametersForProdOrder(BxPPSIDICore app, BxPPSDataSet.ProductionOrdersRow prodOrder)
        {
            MRPParameters result = new MRPParameters();

            result.DateNow = CurrentDateTimeMinutePrecision(app);

            result.FromItem = prodOrder.ItemNoSBO;
            result.ToItem = prodOrder.ItemNoSBO;
            // The window around the due date is widened by the allocator's seek limits, so the MRP
            // covers every date the allocator may look at.
            result.FromDate = prodOrder.DueDateSBO.AddDays(-ResourceAllocator.ALLOCATION_SEEKBACKMAXDAYS);
            result.ToDate = prodOrder.DueDateSBO.AddDays(ResourceAllocator.ALLOCATION_SEEKFORWARDFROMDUEMAXDAYS);
            FillMRPParams(app, result);

            return result;
        }

        public static MRPParameters CreateMRPParametersForProdOrderList(BxPPSIDICore app, List<BxPPSDataObjectSet.ProductionOrdersObjectRow> prodOrderList)
        {
            return CreateMRPParametersForProdOrderList(app, prodOrderList, false, BxCoreUtility.NULL_Date);
        }



        public static MRPParameters CreateMRPParametersForProdOrderList(BxPPSIDICore app, List<BxPPSDataObjectSet.ProductionOrdersObjectRow> prodOrderList, bool dateNowIsFromDate, DateTime startDate)
        {
            MRPParameters result = new MRPParameters();

            // Rejected up front, because the first row is read below for the item and the starting
            // dates.
            if (prodOrderList.Count == 0)
                throw new Exception(L.EmptyProdOrderList);

            result.DateNow = CurrentDateTimeMinutePrecision(app);
            result.StartDate = startDate;

            // Only the first order's item is set as the range. The items of the other orders in
            // the list are not added here.
            result.FromItem = prodOrderList[0].ItemNoSBO;
            result.ToItem = prodOrderList[0].ItemNoSBO;
            DateTime earliestDate, latestDate;
            // Due dates are always counted. Begin and end dates are counted only when they are not
            // the null date, so a missing date cannot stretch the range.
            earliestDate = latestDate = prodOrderList[0].DueDateSBO;
            foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow row in prodOrderList)
            {
                if (!BxCoreUtility.IsNullDate(row.BeginDate) && row.BeginDate < earliestDate)
                    earliestDate = row.BeginDate;
                if (!BxCoreUtility.IsNullDate(row.EndDate) && row.EndDate > latestDate)
                    latestDate = row.EndDate;
                if (row.DueDateSBO <
                    earliestDate)
                    earliestDate = row.DueDateSBO;
                if (row.DueDateSBO >
                    latestDate)
                    latestDate = row.DueDateSBO;
            }


            result.FromDate = earliestDate.AddDays(-ResourceAllocator.ALLOCATION_SEEKBACKMAXDAYS);
            // This runs before the clamp below, so when DateNow takes the widened FromDate, the
            // clamp has no effect.
            if (dateNowIsFromDate)
                result.DateNow = result.FromDate;
            // FromDate is never later than today's date. For example, if the earliest order minus
            // the seek-back days falls after today, the run still starts today.
            if (result.FromDate > result.DateNow.Date)
            {
                result.FromDate = result.DateNow.Date;
            }
            result.ToDate = latestDate.AddDays(ResourceAllocator.ALLOCATION_SEEKFORWARDFROMDUEMAXDAYS);
            FillMRPParams(app, result);
            // These three switches are set after FillMRPParams. They keep their values because
            // FillMRPParams does not touch them.
            result.UseProductionOrderPlanned = false;
            result.UseProductionOrderReleased = false;
            result.UseMinimalStock = false;

            return result;
        }

        public static MRPParameters CreateMRPParametersForMakeToOrderTopOrder(BxPPSIDICore app, DateTime fromDate, DateTime toDate)
        {
            MRPParameters result = new MRPParameters();

            // This run covers only the special make-to-order top orders. Sales orders, purchase
            // orders, stock, minimum stock and the order quantity rules are all switched off, and
            // only production orders are counted.
            result.RunningMRPForSpecialTopOrder = true;
            result.UseProductionOrderMinAndMultipleQuantity = false;
            result.UsePurchaseOrderMinAndMultipleQuantity = false;
            result.GroupRequirementIfOnSameDateTimeMinute = false;
            result.IgnoreOrderCycleSettings = true;
            result.ScenarioID = 0;
            result.DateNow = CurrentDateTimeMinutePrecision(app);
            result.UseSalesOrder = false;
            result.UseProductionOrderReleased = true;
            result.UseProductionOrderPlanned = true;

            result.UsePurchaseOrder = false;
            result.UseStock = false;
            result.UseMinimalStock = false;
            result.SalesForecastAbsId = 0;
            result.FromDate = fromDate;
            result.ToDate = toDate;
            result.UseHolidays = true;
            result.Simulation = false;
            FillMRPParams(app, result);

            return result;
        }

        public static MRPParameters CreateMRPParametersForMRPCheck(BxPPSIDICore app, List<MRPCheckItemEntry> salesList, DateTime fromDate, DateTime toDate)
        {
            MRPParameters result = new MRPParameters();

            result.ScenarioID = 0;
            result.DateNow = CurrentDateTimeMinutePrecision(app);
            result.UseSalesOrder = true;
            result.UseProductionOrderReleased = true;
            result.UseProductionOrderPlanned = true;
            result.UsePurchaseOrder = true;
            result.UseStock = true;
            result.UseMinimalStock = true;
            result.SalesForecastAbsId = 0;
            result.FromDate = fromDate;
            result.ToDate = toDate;
            result.UseHolidays = false;
            result.Simulation = false;

            // The items come from an explicit list here rather than from FromItem and ToItem.
            result.ItemList = new List<string>();
            foreach (MRPCheckItemEntry me in salesList)
                result.ItemList.Add(me.ItemCode);

            FillMRPParams(app, result);

            return result;
        }

        public static MRPParameters CreateMRPParametersForMaterialAccount(BxPPSIDICore app, string itemCode, DateTime fromDate, DateTime toDate)
        {
            MRPParameters result = new MRPParameters();
            result.DateNow = CurrentDateTimeMinutePrecision(app);
            result.IsForMaterialAccount = true;
            result.ScenarioID = 0;
            result.FromItem = itemCode;
            result.ToItem = itemCode;
            result.ItemGroup = 0;
            result.UseSalesOrder = true;
            result.UseProductionOrderReleased = true;
            result.UseProductionOrderPlanned = true;
            result.UsePurchaseOrder = true;
            result.UseStock = true;
            result.UseMinimalStock = true;
            result.SalesForecastAbsId = 0;
            result.FromDate = fromDate;
            result.ToDate = toDate;
            result.UseHolidays = false;
            result.Simulation = false;

            FillMRPParams(app, result);

            return result;
        }


        /// <summary>
        /// Fills the settings shared by every kind of run: the lead time options, the company
        /// holiday code and the default warehouse. Each factory method calls this after setting its
        /// own fields.
        /// </summary>
        protected static void FillMRPParams(BxPPSIDICore app, MRPParameters mparam)
        {
            mparam.LeadTimeIsBackorderTime = app.ServiceManager.ConfigService.MRPAlloc_LeadTimeIsBackorderTime;
            mparam.DefaultOutsourcingLeadTime = app.ServiceManager.ConfigService.DefaultOutsourcingLeadTimeDays;
            mparam.CompanyHolidaysCode = app.BLLModulesManager.GetMasterDataBLLModule().CompanyGetHolidayCode(app.DBConnectionParams);

            mparam.CompanyDefaultWarehouse = app.BLLModulesManager.GetMasterDataBLLModule().UserGetDefaultWarehouse(app.DBConnectionParams, app.DICompany.UserSignature);
            // If the user has no default warehouse, the company's default warehouse is used
            // instead.
            if (BxCoreUtility.IsEmpty(mparam.CompanyDefaultWarehouse)) // nemame
            {
                mparam.CompanyDefaultWarehouse = app.BLLModulesManager.GetMasterDataBLLModule().CompanyGetDefaultWarehouse(app.DBConnectionParams);
            }
        }

        /// <summary>
        /// priznak zda se maji nacist produkcni prikazy, ktere jsou zrusene
        /// </summary>
        public bool LoadCancelledProductionOrders = false;
        /// <summary>
        /// priznak zda se maji nacist produkcni prikazy, ktere jsou uzavrene
        /// </summary>
        public bool LoadClosedProductionOrders = false;

        public bool LoadClosedResourceAllocations = false;


        /// <summary>
        /// Maji se pouzivat prodejni objednavky
        /// </summary>
        public bool UseSalesOrder = true;

        /// <summary>
        /// Maji se pouzivat special sales a production orders WH source, when salesorder has specified it.
        /// </summary>
        public bool UseSpecialWHSourceForSalesAndProdOrders = false;
        /// <summary>
        /// Maji se pouzivat released production ordry
        /// </summary>
        public bool UseProductionOrderReleased = true;

        /// <summary>
        /// Maji se pouzivat planovane produkcni prikazy
        /// </summary>
        public bool UseProductionOrderPlanned = true;

        /// <summary>
        /// Maji se pouzivat nakupni objednavky
        /// </summary>
        public bool UsePurchaseOrder = true;

        /// <summary>
        /// Zda se ma pouzivat existujici sklad
        /// </summary>
        public bool UseStock = true;

        /// <summary>
        /// Zda se ma pouzit minimalni zasoba
        /// </summary>
        public bool UseMinimalStock = true;

        /// <summary>
        /// Whether minimal and multiple quantities are used when planning new production orders.
        /// </summary>
        public bool UseProductionOrderMinAndMultipleQuantity = true;

        /// <summary>
        /// This is PO MOQ (Minimal Order Quantity) and MPQ (Multiple Procurement Quantity) used during planning of new POs.
        /// </summary>
        public bool UsePurchaseOrderMinAndMultipleQuantity = true;

        /// <summary>
        /// Maji se seskupit pozadavky na material se stejnym datem a casem (v minutach)
        /// </summary>
        public bool GroupRequirementIfOnSameDateTimeMinute = true;


        /// <summary>
        /// Ignorovat nastaveni cyklu objednavani
        /// </summary>
        public bool IgnoreOrderCycleSettings = false;


        public bool ChainCollectedProdOrderMaterialsToLines = false;

        public bool RunningMRPForSpecialTopOrder = false;

        public bool RunningForScenario = false;

        /// <summary>
        /// Maji se alokace (kapacity) ulozit
        /// </summary>
        public bool CommitAllocations = true;

        /// <summary>
        /// Jestli se ma pocitat MRP pro konkretni materialovy ucet
        /// </summary>
        public bool IsForMaterialAccount = false;

        public bool DisplayItemsWithoutRequirements = false;

        /// <summary>
        /// lead time used when no actual supplier is selected or missing lead time
        /// </summary>
        public int DefaultOutsourcingLeadTime = 5;
        /// <summary>
        /// flag if lead time is backorder time
        /// </summary>
        public bool LeadTimeIsBackorderTime = false;

        public BxPPSDataSet.VVLeadTimeTypeEnum DefaultOutsourcingLeadTimeType = BxPPSDataSet.VVLeadTimeTypeEnum.Days;


        #region Existing Storage Space
        /// <summary>
        /// warehouses for that "dimension"
        /// </summary>
        public Dictionary<string, string> WarehousesExisting = new Dictionary<string, string>();
        #endregion

        #region Demand

        /// <summary>
        /// warehouses for that "dimension"
        /// </summary>
        public Dictionary<string, string> WarehousesDemand = new Dictionary<string, string>();

		#endregion		


        #region Supply		

        /// <summary>
        /// warehouses for that "dimension"
        /// </summary>
        public Dictionary<string, string> WarehousesSupply = new Dictionary<string, string>();

        #endregion


        #region Specifics (time periods / MRP, calendar, partial consumption)

        /// <summary>
        /// Flag whether to consume sales forecast
        /// </summary>
        public bool ConsumeForecast = false;

        #endregion

        #region Pretty Print (grouping and visual sorting in Dialogs)
        public BxPPSDataSet.VVMRPScenarioTimePeriodEnum GroupDataIntoPeriodsOf = BxPPSDataSet.VVMRPScenarioTimePeriodEnum.Day;

        public BxPPSDataSet.VVMRPScenarioSortByEnum SortBy = BxPPSDataSet.VVMRPScenarioSortByEnum.TotalStockDeficit;

        #endregion Pretty Print


        /// <summary>
        /// Vynechat MTO z normalniho MRP
        /// </summary>
        public bool SkipMTOFromNormalMRP = false;
        /// <summary>
        /// tolerance zpozdeni v sekundach
        /// </summary>
        public int ToleranceTimeSeconds = 0;
        /// <summary>
        /// Flag whether to create purchase requests
        /// </summary>
        public bool CreatePurchaseRequests = false;

        /// <summary>
        /// List of scenario codes that should be considered.
        /// </summary>
        public List<string> ConsideredScenarioCodes = new List<string>();

        public bool IsQuotation = false;

        #region fill parameters from scenario

        /// <summary>
        /// Vytvori MRP parametry na zaklade MRPScenario zaznamu
        /// </summary>
        public static MRPParameters CollectMRPParametersFromScenario(BxPPSIDICore app, string scenario)
        {
            // Only the first matching scenario row is used.
            string flt = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn, scenario);
            BxPPSDataSet.MRPScenarioDataTable scenarioTable = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioQuery(
                    app.DBConnectionParams,
                    flt
                );

            if (scenarioTable == null || scenarioTable.Rows.Count <= 0)
                throw new Exception(L.CannotLoadSBOMRPScenarioFormat(scenario));

            BxPPSDataSet.MRPScenarioRow row = (BxPPSDataSet.MRPScenarioRow)scenarioTable.Rows[0];

            MRPParameters mrpParams = new MRPParameters();

            mrpParams.ScenarioID = row.AbsoluteEntrySBO;
            mrpParams.ScenarioCode = row.MRPScenarioCodeSBO;

            // When the scenario does not recommend purchase orders, purchase requests are created
            // instead.
            mrpParams.CreatePurchaseRequests = !row.RecommendPurchaseOrdersSBO;

            // A result of zero means the scenario defines no warehouses. In that case, every
            // warehouse that is nettable for MRP is used for existing stock, demand and supply
            // alike.
            if (
                app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioWarehousesQuery882(
                    app.DBConnectionParams,
                    row.AbsoluteEntrySBO,
                    mrpParams.WarehousesExisting,
                    mrpParams.WarehousesDemand,
                    mrpParams.WarehousesSupply
                ) == 0
            )
            {
                BxPPSDataSet.WarehousesDataTable warehouses = app.BLLModulesManager.GetBLLModule().WarehousesQueryNettableMRP(app.DBConnectionParams);
                foreach (BxPPSDataSet.WarehousesRow drow in warehouses)
                {
                    mrpParams.WarehousesExisting.Add(drow.WarehouseCodeSBO, drow.WarehouseCodeSBO);
                    mrpParams.WarehousesDemand.Add(drow.WarehouseCodeSBO, drow.WarehouseCodeSBO);
                    mrpParams.WarehousesSupply.Add(drow.WarehouseCodeSBO, drow.WarehouseCodeSBO);
                }
            }

            // The scenario row's minimum stock flag is overwritten from the separate query before
            // UseMinimalStock is read from it further down.
            row.MinimumStockLevelSBO = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioIsMinimumInventoryLevel882(
                app.DBConnectionParams,
                row.AbsoluteEntrySBO
            );

            // From this version on, the scenario holds an explicit item list, which replaces Items
            // entirely. Older versions give only a from and to item code.
            if (app.DBConnectionParams.SBOVersion >= SBOMajorVersion.SBO_PER2005SP1)
            {
                List<string> itemsQ = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioItemsQuery882(
                    app.DBConnectionParams,
                    row.AbsoluteEntrySBO
                );
                mrpParams.Items = itemsQ;
            }
            else
            {
                mrpParams.FromItem = row.ItemsCodesFromSBO;
                mrpParams.ToItem = row.ItemsCodesToSBO;
            }

            mrpParams.ItemGroup = row.ItemsGroupsSBO;
            mrpParams.DateNow = CurrentDateTimeMinutePrecision(app);
            // The conversion from the scenario's period fails for period kinds this add-on does
            // not support. That failure is reported as the days-and-weeks-only message instead.
            try
            {
                mrpParams.GroupDataIntoPeriodsOf = row.GroupDataIntoPeriodsOfSBO;
            }
            catch
            {
                throw new Exception(L.PPSOnlySupportsDaysAndWeeksPeriods);
            }

            mrpParams.SortBy = row.SortBySBO;

            mrpParams.UseSalesOrder = row.ConsiderSalesOrdersSBO;
            mrpParams.UseProductionOrderReleased = row.ConsiderWorkOrdersSBO;
            // Planned production orders can be forced on by configuration even when the scenario
            // excludes work orders. Released orders always follow the scenario.
            mrpParams.UseProductionOrderPlanned = app.ServiceManager.ConfigService.AlwaysConsiderPlannedProductionOrders || row.ConsiderWorkOrdersSBO;
            mrpParams.UsePurchaseOrder = row.ConsiderPurchaseOrdersSBO;
            mrpParams.UseStock = row.ExistStockSBO;
            mrpParams.UseMinimalStock = row.MinimumStockLevelSBO;
            mrpParams.SalesForecastAbsId = row.ForecastAbsoluteEntrySBO;
            mrpParams.FromDate = row.StartDateSBO;
            mrpParams.ToDate = row.EndDateSBO;
            mrpParams.UseHolidays = row.HolidaysForProductionSBO;
            mrpParams.Simulation = row.SimulationSBO;
            mrpParams.DisplayItemsWithoutRequirements = row.ItemsWithoutRequirementSBO;

            mrpParams.PropertyFilter = new MRPPropertyFilter(row.ItmQryGrpSBO);

            mrpParams.ToleranceTimeSeconds = 0;
            FillMRPParams(app, mrpParams);

            // The consumption settings are loaded only when a sales forecast is chosen. Otherwise
            // ConsumeForecast keeps its false default.
            if (mrpParams.SalesForecastAbsId != 0)
            {
                FillConsumeParams(app, mrpParams);
            }

            mrpParams.RunningForScenario = true;
            mrpParams.SkipMTOFromNormalMRP = app.ServiceManager.ConfigService.SkipMTOFromNormalMRP;

            // A scenario run always starts with an empty set of restricted documents. The other
            // factory methods leave this field null.
            mrpParams.restrictedDocuments = new BxDictionary<int, List<int>>();

            return mrpParams;
        }

        /// <summary>
        /// Doplni parametry spotreby do MRP parametru ze systemovych nastaveni
        /// </summary>
        protected static void FillConsumeParams(BxPPSIDICore app, MRPParameters mrpParams)
        {
            // The consumption settings come from the company's inventory planning settings, not
            // from the scenario.
            BxPPSDataSet.CompanyInventoryPlanningSettingsRow companyInventoryPlanningSettingsRow = app.BLLModulesManager.GetBLLModule().CompanyGetInventoryPlanningSettings(app.DBConnectionParams);
            mrpParams.ConsumeForecast = companyInventoryPlanningSettingsRow.ConsumeForecastTrans;
            mrpParams.ConsumeMethod = companyInventoryPlanningSettingsRow.ConsumeMethodTrans;
            mrpParams.ConsumeDaysForward = companyInventoryPlanningSettingsRow.DaysForwardTrans;
            mrpParams.ConsumeDaysBack = companyInventoryPlanningSettingsRow.DaysBackwardTrans;
        }
        #endregion


        #region fill parameters for MRP testing
        /// <summary>
        /// Vytvori MRP parametry pro pocitani na testech
        /// </summary>
        public static MRPParameters CollectMRPParametersTest()
        {
            MRPParameters mrpParams = new MRPParameters();

            // Fixed date, item and range values, so test runs do not depend on the current clock
            // or on a scenario.
            mrpParams.DateNow = new DateTime(2005, 1, 1);
            mrpParams.UseSalesOrder = true;
            mrpParams.UseProductionOrderReleased = true;
            mrpParams.UseProductionOrderPlanned = true;
            mrpParams.UsePurchaseOrder = true;
            mrpParams.UseStock = true;
            mrpParams.UseMinimalStock = true;
            mrpParams.UseMinimalStock = true;
            mrpParams.FromItem = "C87879";
            mrpParams.ToItem = "C87879";
            mrpParams.FromDate = new DateTime(2005, 1, 1);
            mrpParams.ToDate = new DateTime(2005, 7, 20);
            mrpParams.UseHolidays = true;

            return mrpParams;
        }
        #endregion fill parameters for MRP testing

        public class MRPPropertyFilter
        {
            bool IgnoreProperties;

            public enum LinkLogicEnum
            {
                Or = 0,
                And = 1
            };
            LinkLogicEnum LinkLogicType;
            bool ClosedPropertiesRange;


            /// <summary>
            /// Sized 65 so that property numbers 1 to 64 can be used directly as indexes.
            /// </summary>
            bool[] PropertyFilter = new bool[64 + 1];

            public MRPPropertyFilter(string itemQryGroup)
            {
                // An empty query group string means no property filter, and every item passes
                // CheckItem.
                if (BxCoreUtility.IsEmpty(itemQryGroup))
                {
                    IgnoreProperties = true;
                }
                else
                {
                    // The string must hold exactly 67 characters: 64 property flags, then the link
                    // logic, the ignore flag and the closed range flag. Any other length throws
                    // here rather than reading flags from the wrong positions.
                    if (itemQryGroup.Length != 67)
                        throw new Exception("Unknown ItemQryGroup string length, cannot process");

                    // The flags are stored from index 1 to 64, so the array index matches the
                    // property number passed to PropertyNValue. Index 0 is never set or read.
                    for (int i = 0; i < 64; i++)
                        PropertyFilter[i + 1] = (itemQryGroup[i] == 'Y');

                    LinkLogicType = (LinkLogicEnum)((itemQryGroup[64] == 'Y') ? 1 : 0);
                    // An 'N' in position 65 turns filtering off even though flags were given, so
                    // CheckItem then accepts every item.
                    IgnoreProperties = (itemQryGroup[65] == 'N');
                    ClosedPropertiesRange = (itemQryGroup[66] == 'Y');
                }
            }

            /// <summary>
            /// Returns whether an item passes the property filter. Only properties flagged in the
            /// filter are looked at, in order from 1 to 64.
            /// </summary>
            public bool CheckItem(BxPPSDataObjectSet.ItemsObjectRow item)
            {
                if (IgnoreProperties)
                    return true;
                for (int i = 1; i <= 64; i++)
                {
                    if (PropertyFilter[i])
                    {
                        bool itemP = item.PropertyNValue(i);
                        // With a closed range, having any flagged property excludes the item at
                        // once, before the And/Or logic is applied.
                        if (ClosedPropertiesRange && itemP)
                            return false;
                        else
                        {
                            // With And, the first flagged property the item lacks rejects it. With
                            // Or, the first flagged property the item has accepts it.
                            if (LinkLogicType == LinkLogicEnum.And && !itemP)
                                return false;
                            if (LinkLogicType == LinkLogicEnum.Or && itemP)
                                return true;
                        }
                    }
                }
                // Reached only when no flagged property decided the result. And accepts the item
                // because none was missing. Or rejects it because none was present. With no flags
                // set, And therefore accepts everything and Or rejects everything.
                if (LinkLogicType == LinkLogicEnum.And)
                    return true;
                else
                    return false;
            }
        }
    }
}
