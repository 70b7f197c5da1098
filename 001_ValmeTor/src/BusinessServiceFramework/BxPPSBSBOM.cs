/*
 * Business service for bills of materials. It walks BoM usage upward from an item, builds Choose
 * From List filters for each BoM row type, builds or duplicates the operation object attached to a
 * BoM line, and runs database housekeeping on the BoM operation tables. Item, operation, resource
 * and supplier data come from BLL modules reached through App.BLLModulesManager. Each new
 * operation, resource requirement, supplier and parameter row built here gets its Code and Name
 * from GetNextSequence. Child rows point to their operation by setting ProductTreeOperationID to
 * the operation's Code. The housekeeping methods build SQL text from dataset table and column
 * metadata and run it against the database.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Windows.Forms;
using System.Data;
using BxLib;
using BxLibCore;
using System.Linq;
using BxPPSDALModules;
using BxPPSLocalization;
using BxPPSDataSets;


// ------------------------------------------------------------------------------
namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Exposes SERVICE_NAME through ServiceName; every lookup goes through the App given to the
    /// base constructor.
    /// </summary>
    public class BxPPSBSBOM : BxPPSService
    {
        //------------------------------------------------------

        public const string SERVICE_NAME = "BOM";

        //------------------------------------------------------

        #region Constructor

        //------------------------------------------------------

        public BxPPSBSBOM(BxPPSIDICore app) : base(app)
        {
        }

        //------------------------------------------------------

        #endregion

        #region Standard Properties

        //------------------------------------------------------

        public BxPPSIDICore App { get { return base.App; } }
        /// <summary>
        /// Each icon path is read from the BLL module on every access and is not cached here.
        /// ValidateBoMConsistency writes the material and operation paths into BoM line rows.
        /// </summary>
        public string PICPATH_OperationIcon { get { return App.BLLModulesManager.GetBLLModule().PICPATH_OperationIcon; } }
        public string PICPATH_OperationOutsourcedIcon { get { return App.BLLModulesManager.GetBLLModule().PICPATH_OperationOutsourcedIcon; } }
        public string PICPATH_MaterialIcon { get { return App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIcon; } }
        public string PICPATH_SupplierMaterialIcon { get { return App.BLLModulesManager.GetBLLModule().PICPATH_SupplierMaterialIcon; } }
        public string PICPATH_UnfinishedMaterialIcon { get { return App.BLLModulesManager.GetBLLModule().PICPATH_UnfinishedMaterialIcon; } }

        //------------------------------------------------------

        public override string ServiceName { get { return SERVICE_NAME; } }

        //------------------------------------------------------

        public string GetNextSequence()
        {
            // Each call takes a new number from the sequence service, so numbers are used up even
            // if the caller later discards the object. DuplicateBOMLineOperation, for example,
            // draws one number for the operation plus one per copied requirement, supplier and
            // parameter: 2 requirements, 1 supplier and 3 parameters use 7 numbers.
            return BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetNextNumber();
        }

        //------------------------------------------------------

        #endregion

        #region BoM Helpers

        //------------------------------------------------------

        public virtual BxPPSBSBoMTrees.ParentChild[] GetBoMUsageTreeForItem(string itemCode, BxPPSBSBoMTrees boms)
        {
            // Walks upward from itemCode. Each BoM family that has the item as a child yields one
            // pair of the item and that family's parent, followed at once by the pairs found by
            // recursing on the parent. The same boms instance is passed down, so every level
            // queries one tree object. Returns null, not an empty array, when the item is used in
            // no BoM; this is also where the recursion stops at a top-level product.
            if (boms == null)
                boms = new BxPPSBSBoMTrees(App);
            BxPPSBSBoMFamily[] boMFamily = boms.GetBoMFamiliesForChild(itemCode);
            if (boMFamily != null && boMFamily.Length > 0)
            {
                List<BxPPSBSBoMTrees.ParentChild> result = new List<BxPPSBSBoMTrees.ParentChild>();
                // Example: if A is a child of B and B is a child of C, the call for A adds the A–B
                // pair, then recurses on B, which returns the B–C pair. If an item is used by two
                // parents that share an ancestor, that ancestor's chain appears once per parent,
                // so the array may hold repeated pairs.
                foreach (BxPPSBSBoMFamily f in boMFamily)
                {
                    result.Add(new BxPPSBSBoMTrees.ParentChild(itemCode, f.Parent));
                    BxPPSBSBoMTrees.ParentChild[] rr = GetBoMUsageTreeForItem(f.Parent, boms);
                    // A null result from the recursive call only means the parent has no further
                    // users.
                    if (rr != null && rr.Length > 0)
                    {
                        result.AddRange(rr);
                    }
                }
                return result.ToArray();
            }
            else
                return null;
        }

        //----------------------------------------------------

        public virtual SAPbouiCOM.Conditions GetCFLConditionsForBoMRowType(BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum rowType)
        {
            // Builds the filter for a Choose From List on a BoM row. Row type None returns an
            // empty Conditions collection, so the list is not filtered.
            SAPbouiCOM.Conditions result = new ConditionsClass();

            if (rowType != BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.None)
            {
                // The first condition is added once, before the switch. Each case fills it in;
                // where two tests are needed, the case sets cr_AND on it and adds a second
                // condition.
                SAPbouiCOM.Condition c = result.Add();
                switch (rowType)
                {
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation:
                        // Only items whose role column holds the integer value of the Operation
                        // role are offered.
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.ItemRoleColumn); c.Operation = BoConditionOperation.co_EQUAL; c.CondVal = BxPPSDataSets.BxPPSDataSet.VVItemRole.ToInt(BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation).ToString();
                        break;
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.NonFinishedMaterial:
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.SupplierNonFinishedMaterial:
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.UnknownMaterial:
                        // cr_AND joins this condition with the next one. The filter then reads:
                        // IsUnfinishedProduct = 'N' AND ItemRole <> Operation.
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.IsUnfinishedProductColumn); c.Operation = BoConditionOperation.co_EQUAL; c.CondVal = "N"; c.Relationship = BoConditionRelationship.cr_AND;
                        c = result.Add();
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.ItemRoleColumn); c.Operation = BoConditionOperation.co_NOT_EQUAL; c.CondVal = BxPPSDataSets.BxPPSDataSet.VVItemRole.ToInt(BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation).ToString();
                        break;
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Parameter:
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.UnfinishedProduct:
                        // Parameter rows and unfinished product rows both accept only items
                        // flagged as unfinished products.
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.IsUnfinishedProductColumn); c.Operation = BoConditionOperation.co_EQUAL; c.CondVal = "Y";
                        break;
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.VolatileMaterial:
                        // Volatile material reads: not an inventory item AND not an operation item.
                        // The two conditions are joined by cr_AND.
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.InventoryItemSBOColumn); c.Operation = BoConditionOperation.co_EQUAL; c.CondVal = "N"; c.Relationship = BoConditionRelationship.cr_AND;
                        c = result.Add();
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.ItemRoleColumn); c.Operation = BoConditionOperation.co_NOT_EQUAL; c.CondVal = ((int)BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation).ToString();
                        break;
                    case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.RowGroup:
                        // Row groups accept only items flagged as phantom.
                        c.Alias = BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Items.IsPhantomSBOColumn); c.Operation = BoConditionOperation.co_EQUAL; c.CondVal = "Y";
                        break;
                }
            }

            return result;
        }

        //------------------------------------------------------

        /// <summary>
        /// Duplicates Operations and child objects.
        /// Resets Name and Code so they are not same as orig. ones 
        /// Copies resource requirements, suppliers and parameters with new codes.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow DuplicateBOMLineOperation(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow origOperation)
        {
            // The scalar fields are copied through a scratch data row. The original saves every
            // property into a row from a new table, the copy loads them back, and the scratch row
            // is then deleted. The copy therefore gets exactly the properties that both the Save
            // and Load methods handle.
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow operation =
                new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow();
            BxPPSDataSets.BxPPSDataSet.ProductTreeOperationRow row = BxPPSDataSets.BxPPSDataSet.Me.NewProductTreeOperationDataTable().NewProductTreeOperationRow();
            origOperation.SaveToDataRowWithAllProperties(row);
            operation.LoadFromDataRowWithAllProperties(row);
            row.Delete();
            row = null;

            // The copy's child collections are replaced with new empty lists, so it shares no
            // child list with the original. They are refilled below with copies.
            operation.ResourceRequirements = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();

            operation.Suppliers = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();

            operation.Parameters = new List<BxPPSDataSets.BxPPSDataSet.ProductTreeOperationParametersRow>();

            // The copy gets a fresh Code and Name from the sequence and has no main product;
            // setting MainProductCode is left to the caller.
            operation.Name = operation.Code = GetNextSequence();
            operation.MainProductCode = null;

            // Each requirement is copied through its own scratch row, given a new sequence Code
            // and Name, and linked to the copy through ProductTreeOperationID = operation.Code. If
            // the original's list is null, the copy keeps an empty list.
            if (origOperation.ResourceRequirements != null)
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow r in origOperation.ResourceRequirements)
                {
                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow r2 =
                        new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow();
                    BxPPSDataSets.BxPPSDataSet.ProductTreeOperationResourceRequirementsRow row2 =
                        BxPPSDataSets.BxPPSDataSet.Me.NewProductTreeOperationResourceRequirementsDataTable().NewProductTreeOperationResourceRequirementsRow();
                    r.SaveToDataRowWithAllProperties(row2);
                    ((BxPPSDataSets.BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable)row2.Table).AddProductTreeOperationResourceRequirementsRow(row2);
                    // The scratch row is added to its table so that a row state can be set on it.
                    // An Added original marks it as added and a Modified original marks it as
                    // modified, so the copy is loaded from a row whose state matches the
                    // original's.
                    if (r.RowState == DataRowState.Added)
                        BxCoreUtility.SetRowStateAddedOrModified(row2, false);
                    else if (r.RowState == DataRowState.Modified)
                        BxCoreUtility.SetRowStateAddedOrModified(row2, true);
                    r2.LoadFromDataRowWithAllProperties(row2);
                    row2.Delete();
                    row2 = null;
                    // Code and Name are set after loading, so the values copied from the original
                    // are overwritten.
                    r2.Name = r2.Code = GetNextSequence();
                    r2.ProductTreeOperationID = operation.Code;
                    operation.ResourceRequirements.Add(r2);
                }

            // Suppliers go through the same scratch-row copy, state matching and re-keying as
            // resource requirements.
            if (origOperation.Suppliers != null)
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow r in origOperation.Suppliers)
                {
                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow r2 =
                        new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow();
                    BxPPSDataSets.BxPPSDataSet.ProductTreeOperationSuppliersRow row2 =
                        BxPPSDataSets.BxPPSDataSet.Me.NewProductTreeOperationSuppliersDataTable().NewProductTreeOperationSuppliersRow();
                    r.SaveToDataRowWithAllProperties(row2);
                    ((BxPPSDataSets.BxPPSDataSet.ProductTreeOperationSuppliersDataTable)row2.Table).AddProductTreeOperationSuppliersRow(row2);
                    if (r.RowState == DataRowState.Added)
                        BxCoreUtility.SetRowStateAddedOrModified(row2, false);
                    else if (r.RowState == DataRowState.Modified)
                        BxCoreUtility.SetRowStateAddedOrModified(row2, true);
                    r2.LoadFromDataRowWithAllProperties(row2);
                    row2.Delete();
                    row2 = null;
                    r2.Name = r2.Code = GetNextSequence();
                    r2.ProductTreeOperationID = operation.Code;
                    operation.Suppliers.Add(r2);
                }

            // Parameters are plain dataset rows. Each is cloned with CloneRowTyped into a new row
            // that is not added to any table, then re-keyed like the other children.
            if (origOperation.Parameters != null)
                foreach (BxPPSDataSets.BxPPSDataSet.ProductTreeOperationParametersRow r in origOperation.Parameters)
                {
                    BxPPSDataSets.BxPPSDataSet.ProductTreeOperationParametersRow r2 = BxPPSDataSets.BxPPSDataSet.Me.NewProductTreeOperationParametersDataTable().NewProductTreeOperationParametersRow();
                    BxCoreUtility.CloneRowTyped(r, r2);
                    r2.Name = r2.Code = GetNextSequence();
                    r2.ProductTreeOperationID = operation.Code;
                    operation.Parameters.Add(r2);
                }


            return operation;
        }

        //------------------------------------------------------

        /// <summary>
        /// Sets a new unique Code for operation.
        /// </summary>
        public void InitializeBOMLineFromOperationItem(BxPPSDataSets.BxPPSDataSet.ItemsRow operationItem,
            ref BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine,
            string productCode, decimal bomQuantity)
        {
            // Passing null as operationCode makes the full overload draw a new code from
            // GetNextSequence.
            InitializeBOMLineFromOperationItem(operationItem, ref bomLine, productCode,
                bomQuantity, null);
        }

        //------------------------------------------------------

        /// <summary>
        /// Sets a new specified Code for operation.
        /// </summary>
        /// <param name="operationCode">if null then a new unique Code will be set for the operation</param>
        public void InitializeBOMLineFromOperationItem(BxPPSDataSets.BxPPSDataSet.ItemsRow operationItem, ref BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine, string productCode, decimal bomQuantity, string operationCode)
        {
            // The product item is read before operationItem is checked. Its ItemNameSBO is used
            // later as MainProductNameTrans.
            BxPPSDataSets.BxPPSDataSet.ItemsRow ProductItem = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, productCode);

            // If operationItem is null or its role is not Operation, a localized exception is
            // thrown before anything is written to bomLine.
            if (operationItem == null)
                throw new Exception(BxPPSLocalization.L.NoOperationItemDefined);
            if (operationItem.ItemRole != BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation)
                throw new Exception(L.ItemIsNotOperationFormat(operationItem.ItemCodeSBO));

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow operation =
                new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow();
            // The new operation is attached to bomLine before it is filled. If a later lookup
            // throws, bomLine is left holding a partly filled operation.
            bomLine.Operation = operation;
            // A supplied operationCode is used as it is, and Name always mirrors Code.
            if (operationCode != null)
                operation.Code = operationCode;
            else
                operation.Code = GetNextSequence();
            operation.Name = operation.Code;
            BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow manufacturingOperationRow = App.BLLModulesManager.GetMasterDataBLLModule().
                ManufacturingOperationGetByItemCode(App.DBConnectionParams, operationItem.ItemCodeSBO);
            // Every operation item needs a manufacturing operation master record, which supplies
            // the times and limits copied below.
            if (manufacturingOperationRow == null)
                throw new Exception(L.OperationItemDoesntHaveManufacturingOperatio);
            operation.OperationTimeUoM = manufacturingOperationRow.OperationTimeUoM;
            operation.JobTimeInSeconds = manufacturingOperationRow.JobTimeInSeconds;
            operation.BeforeTimeInSeconds = manufacturingOperationRow.BeforeTimeInSeconds;
            operation.SetupTimeInSeconds = manufacturingOperationRow.SetupTimeInSeconds;
            operation.SafetyTimeInSeconds = manufacturingOperationRow.SafetyTimeInSeconds;
            operation.TeardownTimeInSeconds = manufacturingOperationRow.TeardownTimeInSeconds;
            operation.AfterTimeInSeconds = manufacturingOperationRow.AfterTimeInSeconds;
            operation.TimeBase = manufacturingOperationRow.TimeBase;
            // A stored TimeBase of 0 becomes 1 on the operation, so a master record without a time
            // base acts as a base of one unit.
            if (operation.TimeBase == 0.0M)
                operation.TimeBase = 1.0M;
            operation.OperationBreak = manufacturingOperationRow.OperationBreak;
            operation.IsParallelOperation = manufacturingOperationRow.IsParallelOperation;
            operation.MaxParallelOperations = manufacturingOperationRow.MaxParallelOperations;
            operation.AllocationWindow = manufacturingOperationRow.AllocationWindow;
            operation.AllocationWindowUoM = manufacturingOperationRow.AllocationWindowUoM;
            operation.MinJobQuantity = manufacturingOperationRow.MinJobQuantity;
            operation.IsOverlappingOperation = false;
            // Overlapping is switched off for a new line, while OverlappingQuantity starts at the
            // minimum job quantity; for example, 5 when MinJobQuantity is 5.
            operation.OverlappingQuantity = operation.MinJobQuantity;
            operation.OperationCode = operationItem.ItemCodeSBO;
            operation.OperationName = operationItem.ItemNameSBO;
            operation.MainProductCode = productCode;
            operation.MainProductNameTrans = ProductItem.ItemNameSBO;
            operation.OperationDescription = operationItem.User_TextSBO;
            operation.PictureName = operationItem.PictureSBO;
            operation.OperationQuantity = bomQuantity;
            // A null lead time on the item becomes 0 instead of being copied.
            operation.OutsourcingLeadTime = (BxCoreUtility.IsNullInt(operationItem.LeadTimeSBO) ? 0 : operationItem.LeadTimeSBO);

            // The item is read a second time through the general BLL module. Its purchase unit
            // replaces OutsourcingUoM only when it is not empty; otherwise the operation keeps its
            // existing value.
            BxPPSDataSets.BxPPSDataSet.ItemsRow operationitemrow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, operation.OperationCode);
            if (!BxCoreUtility.IsEmpty(operationitemrow.PurchaseUnitSBO))
                operation.OutsourcingUoM = operationitemrow.PurchaseUnitSBO;

            bomLine.RowType = BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            bomLine.MilestoneType = BxPPSDataSets.BxPPSDataSet.VVMilestoneTypeEnum.None;

            // A second manufacturing operation lookup, with an extra true argument, supplies the
            // job time used for the line quantity.
            BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow operationRow =
                App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, operationItem.ItemCodeSBO, true);

            BxPPSBLLModules.BxUnitConversionModule ucm = App.BLLModulesManager.GetUnitConversionModule();
            // The line quantity is the BoM quantity times the operation's job time, converted from
            // base time into the item's inventory unit. Example: with bomQuantity 2 and a job time
            // of 1800 seconds that converts to 0.5 in an hour unit, QuantitySBO is 1.0.
            bomLine.QuantitySBO = bomQuantity * ucm.ConvertFromBaseTime(operationRow.JobTimeInSeconds, operationItem.InventoryUOMSBO);

            string opCode = operationItem.ItemCodeSBO;
            // Resource requirements come from the operation master's requirement rows, filtered by
            // the operation item code.
            string opWhere = BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.OperationResourceRequirements.OperationCodeColumn, opCode);
            BxPPSDataSets.BxPPSDataSet.OperationResourceRequirementsDataTable OperationResourceRequirements =
                App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().OperationResourceRequirementsQuery(App.DBConnectionParams, opWhere, null);

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList operationResourceRequirementsObjectList =
                new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
            // The operation gets a new requirement list. Each master row becomes a new requirement
            // with its own sequence Code and Name and with ProductTreeOperationID pointing at this
            // operation's Code. Every other listed field is copied one to one.
            bomLine.Operation.ResourceRequirements = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
            foreach (BxPPSDataSets.BxPPSDataSet.OperationResourceRequirementsRow row in OperationResourceRequirements)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow operationResourceRequirementsObjectRow =
                     new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow();

                operationResourceRequirementsObjectRow.Name = operationResourceRequirementsObjectRow.Code = GetNextSequence();
                operationResourceRequirementsObjectRow.ProductTreeOperationID = operation.Code;
                operationResourceRequirementsObjectRow.OperationCode = row.OperationCode;
                operationResourceRequirementsObjectRow.ResourceType = row.ResourceType;
                operationResourceRequirementsObjectRow.Feature = row.Feature;
                operationResourceRequirementsObjectRow.FeatureNameTrans = row.FeatureNameTrans;
                operationResourceRequirementsObjectRow.SetupTimeInheritType = row.SetupTimeInheritType;
                operationResourceRequirementsObjectRow.SetupTimeSnap = row.SetupTimeSnap;
                operationResourceRequirementsObjectRow.SetupTimeOffset = row.SetupTimeOffset;
                operationResourceRequirementsObjectRow.SetupTimeValue = row.SetupTimeValue;
                operationResourceRequirementsObjectRow.JobTimeInheritType = row.JobTimeInheritType;
                operationResourceRequirementsObjectRow.JobTimeSnap = row.JobTimeSnap;
                operationResourceRequirementsObjectRow.JobTimeOffset = row.JobTimeOffset;
                operationResourceRequirementsObjectRow.JobTimeValue = row.JobTimeValue;
                operationResourceRequirementsObjectRow.TeardownTimeInheritType = row.TeardownTimeInheritType;
                operationResourceRequirementsObjectRow.TeardownTimeSnap = row.TeardownTimeSnap;
                operationResourceRequirementsObjectRow.TeardownTimeOffset = row.TeardownTimeOffset;
                operationResourceRequirementsObjectRow.TeardownTimeValue = row.TeardownTimeValue;
                operationResourceRequirementsObjectRow.PreferredWorkCenter = row.PreferredWorkCenter;
                operationResourceRequirementsObjectRow.PreferredResourceNameTrans = row.PreferredResourceNameTrans;
                operationResourceRequirementsObjectRow.IsMandatoryResource = row.IsMandatoryResource;
                operationResourceRequirementsObjectRow.SetupConstraintValue = row.SetupConstraintValue;
                operationResourceRequirementsObjectRow.JobConstraintValue = row.JobConstraintValue;
                operationResourceRequirementsObjectRow.TeardownConstraintValue = row.TeardownConstraintValue;
                operationResourceRequirementsObjectRow.TimeUoMTrans = row.TimeUoMTrans;
                operationResourceRequirementsObjectRow.ConstraintUoMTrans = row.ConstraintUoMTrans;
                operationResourceRequirementsObjectRow.Amount = row.Amount;
                operationResourceRequirementsObjectRow.IsNeededForSetup = row.IsNeededForSetup;
                operationResourceRequirementsObjectRow.IsNeededForJob = row.IsNeededForJob;
                operationResourceRequirementsObjectRow.IsNeededForTeardown = row.IsNeededForTeardown;
                bomLine.Operation.ResourceRequirements.Add(operationResourceRequirementsObjectRow);
            }

            BxPPSDataSets.BxPPSDataSet.ManufacturingOperationParametersDataTable OperationParameters =
                 App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().OperationParametersGetByOperationCode(App.DBConnectionParams, operationItem.ItemCodeSBO);
            // Parameter rows are created from one new table but never added to it, and the
            // operation's parameter list is replaced with a new one.
            BxPPSDataSets.BxPPSDataSet.ProductTreeOperationParametersDataTable operationParametersObjectList = BxPPSDataSets.BxPPSDataSet.Me.NewProductTreeOperationParametersDataTable();
            bomLine.Operation.Parameters = new List<BxPPSDataSets.BxPPSDataSet.ProductTreeOperationParametersRow>();
            foreach (BxPPSDataSets.BxPPSDataSet.ManufacturingOperationParametersRow row in OperationParameters)
            {
                // Parameters marked as deleted on the master are skipped, so each copied row
                // carries IsDeleted as false.
                if (row.IsDeleted) continue;
                BxPPSDataSets.BxPPSDataSet.ProductTreeOperationParametersRow operationParametersObjectRow = operationParametersObjectList.NewProductTreeOperationParametersRow();
                operationParametersObjectRow.Name = operationParametersObjectRow.Code = GetNextSequence();
                operationParametersObjectRow.ProductTreeOperationID = operation.Code;
                operationParametersObjectRow.DefaultValue = row.DefaultValue;
                operationParametersObjectRow.IsDeleted = row.IsDeleted;
                operationParametersObjectRow.MaximumValue = row.MaximumValue;
                operationParametersObjectRow.MinimumValue = row.MinimumValue;
                operationParametersObjectRow.Number = row.Number;
                operationParametersObjectRow.OperationCode = row.OperationCode;
                operationParametersObjectRow.ParameterName = row.ParameterName;
                operationParametersObjectRow.PDCState = row.PDCState;
                operationParametersObjectRow.PDCStateMandatory = row.PDCStateMandatory;
                operationParametersObjectRow.QualityAssurance = row.QualityAssurance;
                operationParametersObjectRow.QualityAssuranceMandatory = row.QualityAssuranceMandatory;
                operationParametersObjectRow.Type = row.Type;
                operationParametersObjectRow.ValidValues = row.ValidValues;
                bomLine.Operation.Parameters.Add(operationParametersObjectRow);
            }

            // A supplier row is made only when the item names a main supplier. That supplier must
            // exist as a business partner, or a localized exception is thrown. If there is no main
            // supplier, Suppliers is not assigned here.
            if (!BxCoreUtility.IsEmpty(operationItem.MainsupplierSBO))
            {
                BxPPSDataSets.BxPPSDataSet.BusinessPartnersRow orow = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, operationItem.MainsupplierSBO);
                if (orow == null)
                    throw new Exception(L.NoSupplierFoundForCodeFormat(operationItem.MainsupplierSBO));
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList suppliersList =
                    new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
                // The supplier list is replaced with one that holds only the main supplier, with
                // PlannedQuantity starting at 0.
                bomLine.Operation.Suppliers = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow suppliersObjectRow = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow();
                suppliersObjectRow.Name = suppliersObjectRow.Code = GetNextSequence();
                suppliersObjectRow.ProductTreeOperationID = operation.Code;
                suppliersObjectRow.OperationCode = operationItem.ItemCodeSBO;
                suppliersObjectRow.PlannedQuantity = 0.0M;
                suppliersObjectRow.SupplierCode = operationItem.MainsupplierSBO;
                suppliersObjectRow.SupplierNameTrans = orow.CardNameSBO;

                bomLine.Operation.Suppliers.Add(suppliersObjectRow);
            }
        }

        //------------------------------------------------------

        /// <summary>
        /// Gets all items in the bom for a tree parent child view.
        /// </summary>
        /// <returns>array of itemCodes</returns>
        public static string[] GetItemCodesFromBoMTree(BxPPSBSBoMTrees.ParentChild[] tree)
        {
            // Collects each distinct item code from the pairs in first-seen order, child before
            // parent within each pair. Example: pairs with Child A, Parent B and Child B, Parent C
            // give [A, B, C]. Null or empty input returns null. List.Contains makes a linear scan
            // for each code checked.
            if (tree != null && tree.Length > 0)
            {
                List<string> distinctItems = new List<string>();
                foreach (BxPPSBSBoMTrees.ParentChild pc in tree)
                {
                    if (!distinctItems.Contains(pc.Child)) distinctItems.Add(pc.Child);
                    if (!distinctItems.Contains(pc.Parent)) distinctItems.Add(pc.Parent);
                }
                return distinctItems.ToArray();
            }
            else
                return null;
        }

        //------------------------------------------------------

        #endregion


        #region Housekeeping

        //------------------------------------------------------

        public virtual void RemoveUnreferencedBoMOperationsAndRelatedResourceRequirementsAndSuppliers()
        {
            // Does nothing on HANA; the statements below are built and run only for other database
            // types.
            if (BxCoreUtility.DBTYPE_HANA) return;

            // Each statement deletes the rows whose operation key matches no BoM line BxID. Every
            // table here, including the operation table, is checked directly against
            // ProductTrees_Lines, so the order the statements run in does not change which rows
            // match.
            string sql1 = "DELETE FROM " +
                BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperationResourceRequirements) +
                " WHERE NOT EXISTS " +
                "(SELECT 1 FROM " +
                BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + " WHERE " +
                BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn) +
                " = " +
                BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperationResourceRequirements) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.ProductTreeOperationIDColumn) + ")";

            string sql2 = "DELETE FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperationSuppliers) +
    " WHERE NOT EXISTS " +
    "(SELECT 1 FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + " WHERE " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn) +
    " = " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperationSuppliers) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTreeOperationSuppliers.ProductTreeOperationIDColumn) + ")";


            string sql3 = "DELETE FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperationParameters) +
    " WHERE NOT EXISTS " +
    "(SELECT 1 FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + " WHERE " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn) +
    " = " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperationParameters) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTreeOperationParameters.ProductTreeOperationIDColumn) + ")";


            // Cost amount rows with an empty or null operation reference are excluded, so costs
            // not tied to an operation are kept.
            string sql4 = "DELETE FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.MaCCCostAmount) +
    " WHERE " +
    BxCoreUtility.ClauseNE(BxPPSDataSet.Me.MaCCCostAmount.ProductTreeOperationColumn, "") +
    " AND " +
    BxCoreUtility.ClauseIsNotNull(BxPPSDataSet.Me.MaCCCostAmount.ProductTreeOperationColumn) +
    " AND NOT EXISTS " +
    "(SELECT 1 FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + " WHERE " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn) +
    " = " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.MaCCCostAmount) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.MaCCCostAmount.ProductTreeOperationColumn) + ")";


            string sql5 = "DELETE FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperation) +
    " WHERE NOT EXISTS " +
    "(SELECT 1 FROM " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + " WHERE " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn) +
    " = " +
    BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTreeOperation) + "." + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTreeOperation.CodeColumn) + ")";

            // All five deletes run in one transaction, in this order: parameters, resource
            // requirements, suppliers, cost amounts, and finally the operations. Any failure rolls
            // back every delete and rethrows with the same message, keeping the original exception
            // as the inner exception.
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(App.DBConnectionParams, false))
            {
                try
                {
                    tx.ExecuteSQL(sql3);
                    tx.ExecuteSQL(sql1);
                    tx.ExecuteSQL(sql2);
                    tx.ExecuteSQL(sql4);
                    tx.ExecuteSQL(sql5);
                    tx.Commit();
                }
                catch (Exception e)
                {
                    tx.Rollback();
                    throw new Exception(e.Message, e);
                }
            }
        }

        //------------------------------------------------------

        public virtual string ValidateBoMConsistency(bool performCorrections)
        {
            // Corrections run only when performCorrections is true; otherwise nothing is changed
            // and null is returned.
            string result = null;

            if (performCorrections)
            {
                // Lines whose BxID holds the literal "?" have BxID set through ClauseEQForUpdate
                // with a null value.
                string DML = "update " + BxCoreUtility.TableName(BxPPSDataSet.Me.ProductTrees_Lines) + " set " +
                    BxCoreUtility.ClauseEQForUpdate(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn, null)
                    + " where " +
                    BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn, "?");
                // Each statement runs by constructing a BxSQLRecordset on the DML and closing it
                // at once; no rows are read back.
                new BxLib.BxSQLRecordset(App, DML).Close();


                // Lines of type UnknownMaterial or None get the material icon path as their row
                // image.
                DML = "update " + BxCoreUtility.TableName(BxPPSDataSet.Me.ProductTrees_Lines) + " set " +
                   BxCoreUtility.ClauseEQForUpdate(BxPPSDataSet.Me.ProductTrees_Lines.RowImageColumn, PICPATH_MaterialIcon)
                    + " where " +
                    BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn, BxPPSDataSet.VVBOMRowTypeEnum.UnknownMaterial) +
                    " or " +
                    BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn, BxPPSDataSet.VVBOMRowTypeEnum.None);
                new BxLib.BxSQLRecordset(App, DML).Close();

                // Operation lines get the operation icon path, which keeps their row image in line
                // with their row type.
                DML = "update " + BxCoreUtility.TableName(BxPPSDataSet.Me.ProductTrees_Lines) + " set " +
                   BxCoreUtility.ClauseEQForUpdate(BxPPSDataSet.Me.ProductTrees_Lines.RowImageColumn, PICPATH_OperationIcon)
                   + " where " +
                    BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn, BxPPSDataSet.VVBOMRowTypeEnum.Operation);
                new BxLib.BxSQLRecordset(App, DML).Close();
            }

            return result;
        }

        //------------------------------------------------------

        #endregion

    }
}
