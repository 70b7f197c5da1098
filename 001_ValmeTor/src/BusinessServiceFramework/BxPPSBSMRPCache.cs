/*
 * Per-run lookup caches for MRP planning: items, item groups, BOMs, operations, work centers,
 * employees, resources, holiday calendars and vendor holiday codes are each read from the
 * master-data or BLL modules on the first request and kept in dictionaries for later calls.
 * ClearItemAndBOMCaches must run before the lookups, because it allocates the dictionaries and
 * resets the temporary numbering. ReleaseItemAndBOMCaches drops them again afterwards. Date
 * helpers combine the item, vendor and company holiday codes with AddWorkDay to shift due dates by
 * lead times. Once LoadAllBOMData has filled myMRPDataSet, BOM questions are answered in memory;
 * until then each call queries the database.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using BxPPS_BLL;
using static ValmeTor.BusinessServiceFramework.MRP.ResourceAllocator;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP
    {
        /// <summary>
        /// Resets every per-run cache and the temporary numbering so a new run reads fresh master
        /// data; it must run before any lookup below, since it is what allocates the dictionaries.
        /// </summary>
        protected void ClearItemAndBOMCaches()
        {
			// Existing dictionaries are emptied before new instances replace them, so any other
			// holder of an old instance also sees it empty.
			if (myItemRowCache != null)
                myItemRowCache.Clear();
			if (myItemsDataTableDummy != null)
                myItemsDataTableDummy.Clear();
			if (myManufOperationRowCache != null)
                myManufOperationRowCache.Clear();
			if (myProductTreeCache != null)
                myProductTreeCache.Clear();
			if (myWCByFeatureCache != null)
                myWCByFeatureCache.Clear();
			if (myWorkCentersByCodeCache != null)
                myWorkCentersByCodeCache.Clear();
			if (myVendorHolidayCodes != null)
                myVendorHolidayCodes.Clear();
			if (myHolidayCache != null)
                myHolidayCache.Clear();
			if (myWorkCenterScalingCache != null)
                myWorkCenterScalingCache.Clear();
			if (myResourceCache != null)
                myResourceCache.Clear();
			if (myInventoryCycleCache != null)
                myInventoryCycleCache.Clear();
			if (myProdTreeOperationResourceRequirementsByProductTreeOperation != null)
				myProdTreeOperationResourceRequirementsByProductTreeOperation.Clear();

			// The item group cache is only replaced here, never emptied first.
			myItemGroupRowCache = new BxDictionary<int, BxPPSDataSet.ItemGroupRow>();
			// Item, product tree, work center and feature caches take the shared equality comparer
			// for their string keys; the vendor, holiday, scaling and operation caches use the
			// default one.
			myItemRowCache = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
			myItemsDataTableDummy = BxPPSDataSet.Me.NewItemsDataTable();
			myManufOperationRowCache = new BxDictionary<string, BxPPSDataSet.ManufacturingOperationRow>();
            myProductTreeCache = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
            myWCByFeatureCache = new BxDictionary<string, List<string>>(BxCoreUtility.DictionaryEqualityComparer);
            myWorkCentersByCodeCache = new BxDictionary<string, BxPPSDataSet.WorkCenterRow>(BxCoreUtility.DictionaryEqualityComparer);
            myVendorHolidayCodes = new BxDictionary<string, string>();
            myHolidayCache = new BxDictionary<string, BxPPSHolidays>();
            myWorkCenterScalingCache = new BxDictionary<string, WCScalingTable>();
            myResourceCache = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, BxDictionary<string, BxPPSDataSet.IResourceRow>>();
			myInventoryCycleCache = new BxDictionary<int, BxPPSDataSet.InventoryCyclesRow>();
			myProdTreeOperationResourceRequirementsByProductTreeOperation = new BxDictionary<string, BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList>();

			// With the BOM data set set to null, ItemHasBOM and BOMsContainingItemCode fall back
			// to per-item database queries until LoadAllBOMData runs again.
			myMRPDataSet = null;

			// Temporary document entries and sequence numbers start in the negative range (-1000
			// and -100).
			myGetTempDocEntry = -1000;

			// The sequence counter is stored in the module's sequence form, built from -100 by
			// LongToSequence.
			myTempSequenceNumber = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).LongToSequence(-100)
				;

			// The temporary code numbering of SResPlan is reset together with the local counters,
			// so all temporary numbering restarts at the same point.
			MRP.SResPlan.ResetCodeTempNumber();
        }

        /// <summary>
        /// Ends a run: the caches are cleared and then dropped, so every lookup below that reads
        /// one of these fields fails until ClearItemAndBOMCaches allocates them again.
        /// </summary>
        protected void ReleaseItemAndBOMCaches()
        {
            ClearItemAndBOMCaches();

			myItemRowCache = null;
			myItemsDataTableDummy = null;
			myManufOperationRowCache = null;
			myProductTreeCache = null;
			myWCByFeatureCache = null;
			myWorkCentersByCodeCache = null;
			myVendorHolidayCodes = null;
			myHolidayCache = null;
			myWorkCenterScalingCache = null;
			myResourceCache = null;
			myInventoryCycleCache = null;
			myProdTreeOperationResourceRequirementsByProductTreeOperation = null;

			if (myMRPDataSet != null)
			{
				myMRPDataSet.Clear();
				myMRPDataSet.Tables.Clear();
				myMRPDataSet = null;
			}
        }

		/// <summary>
		/// Passes -1 as the step to IncrementSequence on the shared counter and returns the updated
		/// value, so successive calls yield a descending series below the start set by
		/// ClearItemAndBOMCaches.
		/// </summary>
		protected string GetTempSequenceNumber()
		{
			BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref myTempSequenceNumber, -1);
			return myTempSequenceNumber;
		}

		/// <summary>
		/// Reads an operation by its code through the master-data module; only rows that are found
		/// are cached, so an unknown code is queried again on every call.
		/// </summary>
		public BxPPSDataSet.ManufacturingOperationRow GetManufacturingOperationRow(string operationCode)
		{
			if (myManufOperationRowCache.ContainsKey(operationCode))
				return myManufOperationRowCache[operationCode];

			BxPPSDataSet.ManufacturingOperationRow manufOperationRow = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, operationCode);
			if (manufOperationRow == null)
				return null;

			myManufOperationRowCache.Add(operationCode, manufOperationRow);
			return manufOperationRow;
		}

        /// <summary>
        /// Bulk-loads every item whose planning system is MRP in one query, so later GetItemRow
        /// calls for those items need no database access.
        /// </summary>
        protected void PreloadAllMRPItemRows()
        {
            string whereClause = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.Items.PlaningSysColumn, BxPPSDataSet.VVPlanningSystem.ToString(BxPPSDataSet.VVPlanningSystemEnum.MRP));
            BxPPSDataSets.BxPPSDataSet.ItemsDataTable itemsTable = App.BLLModulesManager.GetMasterDataBLLModule().ItemsQuery(App.DBConnectionParams, false, whereClause);
            ItemsAddToCache(itemsTable);
        }

        /// <summary>
        /// Items already cached keep their earlier entry, because the single-item overload skips
        /// known codes.
        /// </summary>
        public void ItemsAddToCache(BxPPSDataSet.ItemsDataTable items)
        {
            foreach (BxPPSDataSet.ItemsRow itemRow in items)
            {
                ItemAddToCache(itemRow.ItemCodeSBO, itemRow);
            }
        }

        /// <summary>
        /// Copies the data-set row into a detached object row, so the cached entry does not depend
        /// on the source table.
        /// </summary>
        public void ItemAddToCache(string itemCode, BxPPSDataSet.ItemsRow item)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow itemRow = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow();
            // A null source row is cached as null, so the code is not read again and every later
            // lookup also finds no item.
            if (item != null)
                itemRow.LoadFromDataRow(item);
            ItemAddToCache(itemCode, item != null ? itemRow : null);
        }

        /// <summary>
        /// The first entry for a code wins; a later call for the same code, even with different
        /// data, changes nothing.
        /// </summary>
        public void ItemAddToCache(string itemCode, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item)
        {
            if (myItemRowCache.ContainsKey(itemCode))
                return;
			if (item != null)
			{
				// Null fields are replaced with defaults on the row being cached: an empty UOM, a
				// lead time of 0 and a safety lead time of 0. Later date arithmetic can then read
				// them without null checks.
				if (item.InventoryUOMSBO == null)
					item.InventoryUOMSBO = "";
				if (BxCoreUtility.IsNullInt(item.LeadTimeSBO))
					item.LeadTimeSBO = 0;
				if (BxCoreUtility.IsEmpty(item.SafetyLeadTime))
					item.SafetyLeadTime = 0;
			}
            myItemRowCache.Add(itemCode, item);
        }

        /// <summary>
        /// Both found and missing (null) groups are cached, so each group number is queried at most
        /// once per cache lifetime.
        /// </summary>
        public BxPPSDataSet.ItemGroupRow GetItemGroupRow(int itemGroupCode)
        {
            BxPPSDataSet.ItemGroupRow itemGroupRow;
            if (!myItemGroupRowCache.TryGetValue(itemGroupCode, out itemGroupRow))
            {
                itemGroupRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemGroupGetByNumber(App.DBConnectionParams, itemGroupCode);
                myItemGroupRowCache.Add(itemGroupCode, itemGroupRow);
            }
            return itemGroupRow;
        }

        /// <summary>
        /// Returns the cached object row, loading and caching it on a miss.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow GetItemRow(string itemCode)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow itemRow;
            if (!myItemRowCache.TryGetValue(itemCode, out itemRow))
            {
                BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
                
				// A missing item is cached as null, so later lookups return null as this one does.
				ItemAddToCache(itemCode, item);

				// if we got a NULL value just return it
				if (item == null)
					return null;
				
				// The source row's table is disposed only after ItemAddToCache has copied its
				// values into the object row; reversing these steps would cache an empty copy.
				BxPPSDataSet.ClearDisposeNullDataTable(item.Table);

                // The row is read back from the cache because the cached object, not the data row,
                // is the result.
                myItemRowCache.TryGetValue(itemCode, out itemRow);
            }
            return itemRow;
        }

        /// <summary>
        /// Resolves the holiday calendar code of the item's main supplier. An item that cannot be
        /// loaded, or a supplier missing from the database, raises an exception. An item without a
        /// main supplier returns null.
        /// </summary>
        public string GetDefaultVendorHolidayCodeForItem(string itemcode)
        {
            string retVal = null;
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow itemsRow = GetItemRow(itemcode);
            if (itemsRow == null)
                throw new Exception(BxPPSLocalization.L.CannotLoadItemFormat(itemcode));
            if (BxCoreUtility.IsEmpty(itemsRow.MainsupplierSBO))
                return retVal;
            // Codes are cached per supplier, so items sharing a supplier cause one business
            // partner query.
            if (myVendorHolidayCodes.ContainsKey(itemsRow.MainsupplierSBO))
                return myVendorHolidayCodes[itemsRow.MainsupplierSBO];
            BxPPSDataSet.BusinessPartnersRow bpRow = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, itemsRow.MainsupplierSBO);
            if (bpRow == null)
                throw new Exception("Cannot load MainSupplier(BusinessPartner) " + itemsRow.MainsupplierSBO + " for ItemCode=" + itemcode + " (Business Partner not in database)");
            myVendorHolidayCodes.Add(itemsRow.MainsupplierSBO, bpRow.HolidaysNameSBO);
            return bpRow.HolidaysNameSBO;
        }

        /// <summary>
        /// Builds, for one feature, the setup, job and teardown time scales of each work center
        /// that has it. A feature with no rows still caches an empty table, so it is not queried
        /// again.
        /// </summary>
        public WCScalingTable GetWCScalingTableForFeature(string feature)
        {
            WCScalingTable result;
            if (!myWorkCenterScalingCache.TryGetValue(feature, out result))
            {
                result = new WCScalingTable();

                string featureWhere = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn, feature);
                BxPPSDataSet.WorkCenterFeaturesDataTable features = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule().WorkCenterFeaturesQueryWhere(App.DBConnectionParams, featureWhere);
                foreach (BxPPSDataSet.WorkCenterFeaturesRow wcFeatures in features)
                {
                    result.Add(
                        wcFeatures.WorkCenter,
                        new WCScaling(
                            wcFeatures.SetupTimeScale,
                            wcFeatures.JobTimeScale,
                            wcFeatures.TeardownTimeScale
                        ));
                }
                myWorkCenterScalingCache[feature] = result;
            }
            return result;
        }

        /// <summary>
        /// Two-level cache: the outer key is the resource type and the inner dictionary is keyed by
        /// code. A missing resource is cached as null, so it is queried only once.
        /// </summary>
        protected BxPPSDataSet.IResourceRow GetResource(string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            // get resource type cache
            BxDictionary<string, BxPPSDataSet.IResourceRow> resourceTypedCache;
            if (!myResourceCache.TryGetValue(resourceType, out resourceTypedCache))
            {
                resourceTypedCache = new BxDictionary<string, BxPPSDataSet.IResourceRow>(BxCoreUtility.DictionaryEqualityComparer);
                myResourceCache.Add(resourceType, resourceTypedCache);
            }

            // search cache
            BxPPSDataSet.IResourceRow resource;
            if (!resourceTypedCache.TryGetValue(resourceCode, out resource))
            {
                resource = App.BLLModulesManager.GetBLLModule().ResourceGetByCode(App.DBConnectionParams, resourceCode, resourceType);
                resourceTypedCache.Add(resourceCode, resource);
            }

            return resource;
        }

        /// <summary>
        /// A resource that cannot be found comes back as null, and reading IsActive then raises
        /// NullReferenceException; that case is reported with the localized "cannot find resource"
        /// text. Any other failure is rethrown with its message and kept as the inner exception.
        /// </summary>
        protected bool IsResourceAllocatable(string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            try
            {
				return GetResource(resourceCode, resourceType).IsActive;
            }
            catch (Exception e)
            {
                if (e is NullReferenceException)
                    throw new Exception(BxPPSLocalization.L.CannotFindResource);
                else
                    throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Lists the codes of work centers that have the feature, are active and allocatable, and
        /// whose unlimited flag equals isUnlimited, in work center code order.
        /// </summary>
        public List<string> GetActiveAndAllocatableWCIDsForResourceFeatures(BxIDIApplication app, string feature, bool isUnlimited)
        {
            // The key joins the feature and the flag, e.g. feature "F1" with isUnlimited true
            // gives "F1|True", so limited and unlimited lists are cached apart.
            string catCode = feature + "|" + isUnlimited;
            List<string> retVal;
            if (!myWCByFeatureCache.TryGetValue(catCode, out retVal))
            {
                string whereClause = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn, feature);
                string orderClause = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.WorkCenter.CodeColumn);
                BxPPSDataSet.WorkCenterFeaturesDataTable wcDataTable = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule().WorkCenterFeaturesQueryWhereOrderBy(app.DBConnectionParams, whereClause, orderClause);
                retVal = new List<string>();
                foreach (BxPPSDataSet.WorkCenterFeaturesRow row in wcDataTable)
                {
                    // The allocatable test comes first and throws for an unknown work center code
                    // before the row's own IsActive is read.
                    if (IsResourceAllocatable(row.WorkCenter, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter) && row.IsActive)
                    {
                        BxPPSDataSet.WorkCenterRow wcRow = null;
                        if (!myWorkCentersByCodeCache.TryGetValue(row.WorkCenter, out wcRow))
                        {
                            wcRow = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule().WorkCenterGetByCode(app.DBConnectionParams, row.WorkCenter);
                            myWorkCentersByCodeCache.Add(row.WorkCenter, wcRow);
                        }
                        // A missing work center row aborts the whole lookup; since the list is
                        // added to the cache only at the end, nothing is cached and the next call
                        // queries again.
                        if (wcRow == null)
                            throw new Exception(BxPPSLocalization.L.CannotLoadWorkcenterFormat(row.WorkCenter));
                        if (isUnlimited == wcRow.IsUnlimited)
                            retVal.Add(row.WorkCenter);
                    }
                }
                myWCByFeatureCache.Add(catCode, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Employee counterpart of the work center lookup, keyed by feature alone and without an
        /// unlimited filter; employee rows are fetched on every miss and not cached individually.
        /// </summary>
        public List<string> GetActiveAndAllocatableEmpIDsForResourceFeatures(BxIDIApplication app, string feature)
        {
			string catCode = feature;
            List<string> retVal;
			if (myEmpByFeatureCache.TryGetValue(catCode, out retVal))
				return retVal;
			string whereClause = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.EmployeeFeatures.FeatureColumn, feature);
			string orderClause = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.EmpResource.CodeColumn);
			BxPPSDataSet.EmployeeFeaturesDataTable tbl = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule().EmployeeFeaturesQueryWhereOrderBy(app.DBConnectionParams, whereClause, orderClause);
			retVal = new List<string>();
			foreach (BxPPSDataSet.EmployeeFeaturesRow row in tbl)
			{
				if (IsResourceAllocatable(row.EmployeeResCode, BxPPSDataSet.VVOperationResourceTypeEnum.Employee) && row.IsActive)
				{
					BxPPSDataSet.EmpResourceRow wcRow = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule().EmpResourceGetByCode(app.DBConnectionParams, row.EmployeeResCode);

					// A missing employee resource row raises the load error with the employee
					// code, and no list is cached for the feature.
					if (wcRow == null)
						throw new Exception(BxPPSLocalization.L.CannotLoadWorkcenterFormat(row.EmployeeResCode));

					retVal.Add(row.EmployeeResCode);
				}
			}
			myEmpByFeatureCache.Add(catCode, retVal);
			return retVal;
        }

		/// <summary>
		/// Each holiday calendar is built once per code and then shared by all later date
		/// calculations.
		/// </summary>
		protected BxPPSHolidays GetHolidays(string holidayCode)
		{
			if (myHolidayCache.ContainsKey(holidayCode))
				return myHolidayCache[holidayCode];

			BxPPSHolidays h = new BxPPSHolidays(App.BLLModulesManager, App.DBConnectionParams, holidayCode);
			myHolidayCache.Add(holidayCode, h);
			return h;
		}

        /// <summary>
        /// Shifts dueDate by leadTime days; a negative leadTime moves it earlier. With an empty
        /// holidayCode the company code is used, and if that is empty too the shift is plain
        /// calendar days whatever the lead time type.
        /// </summary>
        public DateTime AddWorkDay(string holidayCode, int leadTime, BxPPSDataSet.VVLeadTimeTypeEnum leadTimeType, DateTime dueDate)
        {
            // if lead time is zero we don't need to calculate anything
            if (leadTime == 0 || leadTime == BxCoreUtility.NULL_Int)
                return dueDate;
			// if we have an empty holiday code try to use the company holiday code
			if (BxCoreUtility.IsEmpty(holidayCode))
			{
				holidayCode = App.BLLModulesManager.GetMasterDataBLLModule().CompanyGetHolidayCode(App.DBConnectionParams);
				// do not use holiday calendar
				if (BxCoreUtility.IsEmpty(holidayCode))
					return dueDate.AddDays(leadTime);
			}
			
			// get the holiday
			DateTime calcDate;
			// Only the Workdays type consults the calendar; e.g. a lead time of -3 with calendar
			// days returns a date three days before dueDate.
			if (leadTimeType == BxPPSDataSet.VVLeadTimeTypeEnum.Workdays)
				calcDate = GetHolidays(holidayCode).GetWorkdayFrom(dueDate, leadTime);
			else // calendar days
				calcDate = dueDate.AddDays(leadTime);

			return calcDate;
		}

        /// <summary>
        /// Signed day count: add true with lead time 5 gives 5, add false gives -5, and a completed
        /// outsourcing gives 0, which AddWorkDay returns as dueDate unchanged.
        /// </summary>
        private int GetDayCountForOutsourcing(bool add, int leadTime, bool completedOutsourcing)
        {
            return (add ? 1 : -1) * (completedOutsourcing ? 0 : leadTime);
        }

        /// <summary>
        /// Uses the default outsourcing lead time, its type and the company calendar from the MRP
        /// parameters.
        /// </summary>
        public DateTime AddOrSubtractWorkTimeOutsourcing(MRP.MRPParameters mrpParams, DateTime dueDate, bool add, bool completedOutsourcing)
        {
            int dayCount = GetDayCountForOutsourcing(add, mrpParams.DefaultOutsourcingLeadTime, completedOutsourcing);
            return AddWorkDay(mrpParams.CompanyHolidaysCode, dayCount, mrpParams.DefaultOutsourcingLeadTimeType, dueDate);
        }

        /// <summary>
        /// Uses the item's own lead time type with the calendar of its main supplier; the company
        /// calendar is the fallback only when mrpParam is not null.
        /// </summary>
        public DateTime AddOrSubtractLeadTimeOutsourcing(MRP.MRPParameters mrpParam, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow operationItem, int leadTime, DateTime dueDate, bool add, bool completedOutsourcing)
        {
            int dayCount = GetDayCountForOutsourcing(add, leadTime, completedOutsourcing);
            string holidayCode = GetDefaultVendorHolidayCodeForItem(operationItem.ItemCodeSBO);
            if(mrpParam != null && BxCoreUtility.IsEmpty(holidayCode))
                holidayCode = mrpParam.CompanyHolidaysCode;
            return AddWorkDay(holidayCode, dayCount, operationItem.LeadTimeType, dueDate);
        }

        /// <summary>
        /// The Workdays type is always passed, but AddWorkDay still falls back to calendar days
        /// when neither the vendor nor the company has a holiday code.
        /// </summary>
        public DateTime AddOrSubtractHolidayPurchasedItem(string itemCode, DateTime dueDate, int days, bool add, MRP.MRPParameters mrpParam)
        {
            string holidayCode = GetDefaultVendorHolidayCodeForItem(itemCode);
            if (mrpParam != null && BxCoreUtility.IsEmpty(holidayCode))
                holidayCode = mrpParam.CompanyHolidaysCode;
            return AddWorkDay(holidayCode, (add ? 1 : -1) * days, BxPPSDataSet.VVLeadTimeTypeEnum.Workdays, dueDate);
        }

        /// <summary>
        /// Returns dueDate unchanged when lead time counts as backorder time. An empty company
        /// holiday code throws before the item's lead time is looked at. A null lead time also
        /// leaves the date unchanged.
        /// </summary>
        public DateTime AddOrSubtractLeadTimeProducedItem(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow prodItem, DateTime dueDate, string companyHolidayCode, bool add, MRP.MRPParameters mrpParam)
        {
            if (mrpParam.LeadTimeIsBackorderTime)
                return dueDate;
            if (BxCoreUtility.IsEmpty(companyHolidayCode))
                throw new Exception(BxPPSLocalization.L.CompanyHolidayCodeIsEmpty);
            if (BxCoreUtility.IsNullInt(prodItem.LeadTimeSBO))
                return dueDate;
            // The sign follows add: a lead time of 4 gives +4 when adding and -4 when subtracting.
            int daysToAdd = (add ? 1 : -1) * prodItem.LeadTimeSBO;
            DateTime rDuedate;
            if (prodItem.LeadTimeType == BxPPSDataSet.VVLeadTimeTypeEnum.Workdays)
                rDuedate = GetHolidays(companyHolidayCode).GetWorkdayFrom(dueDate, daysToAdd);
            else // calendar days
                rDuedate = dueDate.AddDays(daysToAdd);
            return rDuedate;
        }

        /// <summary>
        /// Loads all BOMs into myMRPDataSet; after this, ItemHasBOM and BOMsContainingItemCode
        /// answer from memory instead of the database.
        /// </summary>
        public void LoadAllBOMData(BxPPSIDICore app)
        {
            myMRPDataSet = app.BLLModulesManager.GetMasterDataBLLModule().BoMQuery(app.DBConnectionParams);
        }

        /// <summary>
        /// Without the loaded data set the product tree is queried per call; with it, the answer
        /// comes from the data set's product tree dictionary.
        /// </summary>
        public bool ItemHasBOM(string itemCode)
        {
            if (myMRPDataSet == null)
            {
				BxPPSDataObjectSet.ProductTreesObjectRow bomRow = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams, itemCode);
                return bomRow != null;
            }
            return myMRPDataSet.ProductTreesDictionary.ContainsKey(itemCode);
        }

        /// <summary>
        /// The planning system is checked first, so only MRP items reach the BOM lookup.
        /// </summary>
        public bool ItemHasBOMAndPlanningIsMRP(string itemCode)
        {
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item = GetItemRow(itemCode);
			if (item.PlanningSystemSBO != BxPPSDataSets.BxPPSDataSet.VVPlanningSystemEnum.MRP)
				return false;
			return ItemHasBOM(itemCode);
        }

        /// <summary>
        /// Returns the parent product codes of every BOM that has a line with this item, as keys of
        /// a sorted list.
        /// </summary>
        public SortedList<string, bool> BOMsContainingItemCode(string itemCode)
        {
            SortedList<string, bool> itemCodes = new SortedList<string, bool>();
            // Database path: a new list is filled on each call and nothing is cached.
            if (myMRPDataSet == null)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList bomLines = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreesLinesQueryByItemCode(App.DBConnectionParams, itemCode);
                foreach(BxLibCore.BxDataObjectRow<BxPPSDataSet.ProductTrees_LinesRow> objR in bomLines)
                {
					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow r = (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow)objR;
                    itemCodes[r.ParentItemSBO] = true;
                }
                return itemCodes;
            }
            else
            {
                // In-memory path: the returned list is the cached instance itself, so callers
                // share it.
                if (myProductTreeCodesByLineItemCodes.ContainsKey(itemCode))
                {
                    itemCodes = myProductTreeCodesByLineItemCodes[itemCode];
                }
                else
                {
                    SortedList<string, bool> lineItemCodes;
                    // One full pass indexes the parents of every line item. For example, trees A
                    // (lines X, Y) and B (line X) give X→{A, B} and Y→{A}.
                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow tree in myMRPDataSet.ProductTreesDictionary.Values)
                    {
						foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine in tree.ProductTrees_Lines)
                        {
                            if (!myProductTreeCodesByLineItemCodes.TryGetValue(bomLine.ItemCodeSBO, out lineItemCodes))
                            {
                                lineItemCodes = new SortedList<string, bool>(BxCoreUtility.SortedListComparer);
                                myProductTreeCodesByLineItemCodes.Add(bomLine.ItemCodeSBO, lineItemCodes);
                            }
                            // The index entry of the line's item lists the trees that contain
                            // it, so later calls for any line item are answered from the index.
                            lineItemCodes[bomLine.ParentItemSBO] = true;
                            // The match is case-insensitive and culture-invariant; a parent tree
                            // is listed once even if the item appears on several of its lines.
                            if (String.Compare(bomLine.ItemCodeSBO, itemCode, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                itemCodes[bomLine.ParentItemSBO] = true;
                            }
                        }
                    }
                    // The matched result is stored under the requested code, replacing the entry
                    // the pass built for it; an item found on no line caches an empty list.
                    myProductTreeCodesByLineItemCodes[itemCode] = itemCodes;
                }
                return itemCodes;
            }
        }

        /// <summary>
        /// Empties and replaces the line-item index, so the next in-memory lookup rebuilds it from
        /// the current BOM data.
        /// </summary>
        public void ClearProductTreeCodesByLineItemCodesCache()
        {
            myProductTreeCodesByLineItemCodes.Clear();
            myProductTreeCodesByLineItemCodes = new BxDictionary<string, SortedList<string, bool>>();
        }


		/// <summary>
		/// Merges one line of a phantom BOM into the main tree: the line is scaled by the main
		/// line's quantity over the phantom tree's quantity, re-parented to the main item and
		/// appended. The phantom line object itself is modified.
		/// </summary>
		protected void LoadBOM_ImportPhantomLine(string mainItemCode, BxPPSDataObjectSet.ProductTreesObjectRow bomTree, BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine, BxPPSDataObjectSet.ProductTreesObjectRow phantomTree, BxPPSDataObjectSet.ProductTrees_LinesObjectRow phantomLine)
		{
			if (phantomLine.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)
			{
				try
				{
					// Operation lines scale their job time rather than a quantity. Multiplication
					// comes before division; e.g. 60 seconds × 3 / 2 gives 90.
					phantomLine.Operation.JobTimeInSeconds = phantomLine.Operation.JobTimeInSeconds * bomLine.QuantitySBO / phantomTree.QuantitySBO;
				}
				catch (Exception ex)
				{
					// Failures are rethrown with the tree codes, item codes and quantities
					// involved, keeping the original exception as the inner one.
					throw new Exception("Error in LoadBOM_ImportPhantomLine: " +
						"BoM - ProductCode: " + bomTree.TreeCodeSBO +
						" Line - ItemCode: " + bomLine.ItemCodeSBO +
						" Phantom - ProductCode: " + phantomTree.TreeCodeSBO +
						" Line - ItemCode: " + phantomLine.ItemCodeSBO +
						" BoM - Line - Quantity: " + bomLine.QuantitySBO.ToString() +
						" Phantom - Quantity: " + phantomTree.QuantitySBO.ToString() +
						" Phantom - Line - Operation - JobTimeInSeconds: " + phantomLine.Operation.JobTimeInSeconds.ToString(),
						ex);
				}

			}
			else
			{
				try
				{
					// Material lines scale their quantity; e.g. phantom tree quantity 2, phantom
					// line quantity 4 and main line quantity 3 give 4 × 3 / 2 = 6.
					phantomLine.QuantitySBO = phantomLine.QuantitySBO * bomLine.QuantitySBO / phantomTree.QuantitySBO;
				}
				catch (Exception ex)
				{
					throw new Exception("Error in LoadBOM_ImportPhantomLine: " +
						"BoM - ProductCode: " + bomTree.TreeCodeSBO +
						" Line - ItemCode: " + bomLine.ItemCodeSBO +
						" Phantom - ProductCode: " + phantomTree.TreeCodeSBO +
						" Line - ItemCode: " + phantomLine.ItemCodeSBO +
						" BoM - Line - Quantity: " + bomLine.QuantitySBO.ToString() +
						" Phantom - Quantity: " + phantomTree.QuantitySBO.ToString() +
						" Phantom - Line - Quantity: " + phantomLine.QuantitySBO.ToString(),
						ex);
				}
			}
			// Re-parenting makes the imported line appear as a direct line of the main item.
			phantomLine.ParentItemSBO = mainItemCode;
			bomTree.ProductTrees_Lines.Add(phantomLine);
		}

        /// <summary>
        /// Builds the item's BOM from the loaded data set, with phantom lines optionally merged in.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow LoadBOMFromMRPDataSet(string itemCode, bool includePhantom)
        {
			BxPPSDataObjectSet.ProductTreesObjectRow resultBomTree = LoadBOMFromMRPDataSetWithOperationsInner(itemCode, itemCode, includePhantom);
            // Lines are renumbered 0 to n-1 in list order, so appended phantom lines continue the
            // sequence; e.g. three own lines plus two phantom lines are numbered 0 through 4.
            for (Int32 treeIndex = 0; treeIndex < resultBomTree.ProductTrees_Lines.Count; treeIndex++)
            {
                resultBomTree.ProductTrees_Lines[treeIndex].LineNumberSBO = treeIndex;
            }
            return resultBomTree;
		}
    }
}
