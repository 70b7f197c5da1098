/*
 * Supplies the work-center variant of a shared resource-and-feature form. The overridden members
 * point the base form at the work center and work-center-feature tables, the feature grid, the
 * choose-from-list and the captions, while the base form does the loading and saving. Before an
 * update, ValidateFields requires a code and a name, and it blocks clearing the unlimited flag
 * while allocations exist. ItemEvent_ItemPressed runs before the OK action in update mode. It
 * cancels the action when features being turned off are still mandatory for routing operations,
 * open production orders or released allocations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxLib;
using BxLibCore;

namespace ValmeTor
{
    namespace BxPPSForms
    {
        public class Frm_WorkCenter
            : Frm_ResourceAndFeatureBase
        {
            #region const

            /// <summary>
            /// Form type code passed to the base constructor; both constructors use it, so every
            /// instance of this form shares it.
            /// </summary>
            public const string FORM_TYPE_CODE = "BXPPSWcF";

            #endregion

            #region Properties


            /// <summary>
            /// Work-center header table the base form reads and writes; paired with the feature
            /// table below, it keeps the form on work-center data rather than another resource
            /// kind.
            /// </summary>
            protected override BxPPSDataSet.IResourceDataTable ResourceTable
            {
                get { return BxPPSDataSet.Me.WorkCenter; }
            }

            protected override BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureTable
            {
                get { return BxPPSDataSet.Me.WorkCenterFeatures; }
            }

            /// <summary>
            /// Resource type the base form uses for work centers; Grd_WorkCenterFeatures returns
            /// the same value, so form and grid agree.
            /// </summary>
            protected override BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
            {
                get 
                {
                    return BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter; 
                }
            }

            protected override string ResourceFeaturesText
            {
                get 
                {
                    // The caption depends on the multi-dimension allocation setting: when it is
                    // on, the generic resource-features text is shown, otherwise the
                    // work-center-specific one.
                    return (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation) ? BxPPSLocalization.L.ResourceFeatures : BxPPSLocalization.L.WorkCenterFeatures;
                }
            }

            protected override bool IsMaCCAllowed
            {
                get
                {
                    // Always true, so for this form CostAmounts depends only on the module's MaCC
                    // setting.
                    return true;
                }
            }

            #region Constructor

            public Frm_WorkCenter(BxApplication app)
                : this(app, null)
            {
            }

            /// <summary>
            /// Passes the fixed form type code and the work-center caption to the base, together
            /// with the code to load, which is null when the one-argument constructor is used.
            /// </summary>
            public Frm_WorkCenter(BxApplication app, string wcCodeToLoad)
                : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.WorkCenter, wcCodeToLoad)
            {
            }

            #endregion

            /// <summary>
            /// Fixed quantity of one for every work center; nothing in this form varies it.
            /// </summary>
            protected override decimal myQuantityValue { get { return 1.0M; } }

            protected override Grd_ResourceAndFeatureBase CreateGrid(BxApplication app, BxUIComponent parent,
                BxLayoutConditions layoutConditions, int rows)
            {
                // Factory the base form calls, so the feature grid is the work-center variant that
                // queries work-center features.
                return new Grd_WorkCenterFeatures(app, parent, layoutConditions, rows);
            }

            protected override void DisplayResourceChooseFromList(BxIChooseFromListClient clientForm, string editTextUID, string feature, string filterText, string where)
            {
                App.ServiceManager.UIFactory.NewCFL_WorkCenter(clientForm, editTextUID, feature, filterText, where);
            }

            #endregion


            protected override BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
            {
                get
                {
                    // Yields the cost grid's data only when MaCC is enabled in module settings and
                    // allowed here; otherwise it is null, so callers must handle a missing list.
                    return ModuleSettings.MaCCEnabled && IsMaCCAllowed ? myCostAmountGrid.GetData() : null;
                }
            }

            /// <summary>
            /// Builds a fresh one-row work-center table from the current form contents without
            /// touching the shared table: a new row is created, filled from the form, then added,
            /// so the table holds exactly that row on return.
            /// </summary>
            protected override void GetDataTableAndRowFromResource(out BxPPSDataSet.IResourceDataTable table, out BxPPSDataSet.IResourceRow row)
            {
                table = BxPPSDataSet.Me.NewWorkCenterDataTable();
                row = ((BxPPSDataSet.WorkCenterDataTable)table).NewWorkCenterRow();

                // LoseFocus so control would have same DataRow
                this.PressTab();
                GetResourceFormDataIntoDataRowClone(row);
                ((BxPPSDataSet.WorkCenterDataTable)table).AddWorkCenterRow((BxPPSDataSet.WorkCenterRow)row);
            }

            /// <summary>
            /// Checks run in order and stop at the first failure, each showing one error: code,
            /// then name, then, on update only, the unlimited flag; base validation runs only when
            /// all of these pass.
            /// </summary>
            protected override bool ValidateFields(bool update)
            {
                // A missing code is reported first, so a form with neither code nor name shows
                // only the code error.
                if (BxUIComponentBase.IsEmpty(myResourceCodeItem.ValueAsString))
                {
                    App.ShowErrorText(BxPPSLocalization.L.WorkCenterCodeIsMissing);
                    return false;
                } 
                else if (BxUIComponentBase.IsEmpty(myResourceNameItem.ValueAsString))
                {
                    App.ShowErrorText(BxPPSLocalization.L.WorkCenterNameIsMissing);
                    return false;
                } 
                else
                {
                    // Only updates compare against the stored record; new records skip the
                    // allocation check.
                    if (update)
                    {
                        // Reads the saved row by the current row's code, so the check compares the
                        // database state with the checkbox rather than two form values; if no row
                        // is found, the check is skipped.
                        BxPPSDataSet.WorkCenterRow wc = App.BLLModulesManager.GetBLLModule().WorkCenterGetByCode(App.DBConnectionParams, CurrentDataRow.Code);
                        if (wc != null)
                        {
                            // it was unlimited and now unchecked=>don't let the change if there are allocations
                            if (wc.IsUnlimited && myIsUnlimitedCheckBox.ValueAsBool == false)
                            {
                                // Any allocation row for this work center code, of any date, is
                                // enough to refuse; one allocation found gives Count 1 and the
                                // change is rejected.
                                string where = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn, CurrentDataRow.Code);
                                BxPPSDataSet.ResourceAllocationDataTable allocations = App.BLLModulesManager.GetBLLModule().ResourceAllocationQuery(App.DBConnectionParams, where, null);
                                if (allocations.Count > 0)
                                {
                                    App.ShowErrorText(BxPPSLocalization.L.ThereAreAllocationsForThisUnlimitedWorkCent);
                                    return false;
                                }
                            }
                        }

                    }

                    return base.ValidateFields(update);
                }
            }

            /// <summary>
            /// Runs its checks before the OK button's action in update mode; a failure sets
            /// bubbleEvent.Value to false to cancel the save.
            /// </summary>
            public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    if (eventData.ItemUID == OKButtonID)
                    {
                        if (eventData.FormMode == BxFormMode.Update)
                        {
                            #region Features-dependencies check

                            // Feature rows stored in the database for the code now in the form;
                            // they are the baseline the grid is compared against.
                            BxPPSDataSet.WorkCenterFeaturesDataTable existingFeatures = App.BLLModulesManager.GetBLLModule().WorkCenterFeaturesQuery(App.DBConnectionParams, myResourceCodeItem.ValueAsString);

                            // Starts with every active stored feature and removes those still
                            // ticked in the grid, leaving the features being turned off. For
                            // example, stored active A, B and C with A and C ticked leaves B.
                            List<string> LackingFeatures = new List<string>();
                            foreach (BxPPSDataSet.WorkCenterFeaturesRow existingFeature in existingFeatures)
                            {
                                // we are not interested in inactive features
                                if (existingFeature.IsActive)
                                LackingFeatures.Add(existingFeature.Feature);
                            }

                            int FormRowsCount = myResourceFeaturesGrid.RowCount;

                            for (int i = 0; i < FormRowsCount; i++)
                            {
                                bool Selected = myResourceFeaturesGrid.GetValueBool(BxPPSDataSet.Me.WorkCenterFeatures.IsActiveColumn, i);

                                if (Selected)
                                {
                                    string Feature = myResourceFeaturesGrid.GetValueString(BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn, i);

                                    // List.Remove drops only the first match and does nothing for
                                    // a feature not in the list, so newly added features do not
                                    // affect the result.
                                    LackingFeatures.Remove(Feature);
                                }
                            }

                            // When nothing is being deactivated, no queries run and the save goes
                            // on to the base handler.
                            if (LackingFeatures.Count > 0)
                            {
                                // Finds routing requirements that name this work center as
                                // preferred and need one of the removed features as mandatory.
                                string where = BxCoreUtility.ClauseIN<string>(BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.FeatureColumn, LackingFeatures)
                                    + " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.IsMandatoryResourceColumn, true)
                                    + " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.PreferredWorkCenterColumn, myResourceCodeItem.ValueAsString);
                                BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable reqs = App.BLLModulesManager.GetBLLModule().ProductTreeOperationRequirementsQuery(App.DBConnectionParams, where);

                                List<string> treeOpIDs = new List<string>();
                                foreach (BxPPSDataSet.ProductTreeOperationResourceRequirementsRow req in reqs)
                                {
                                    treeOpIDs.Add(req.ProductTreeOperationID);
                                }

                                // Loads the routing operations behind those requirements; the
                                // error depends on operations found, not on requirement rows.
                                BxPPSDataObjectSet.ProductTreeOperationObjectList treeOps = App.BLLModulesManager.GetBLLModule().ProductTreeOperationsGetByCodes(App.DBConnectionParams, treeOpIDs, false, false);
                                if (treeOps.Count > 0)
                                {
                                    //error because there are BOM-RoutingOperations with Mandatory feature removed from the work center
                                    App.ShowErrorText(BxPPSLocalization.L.BoMOpersFeatureWorkCenterMandatory);
                                    // Cancels the save; the production-order checks are skipped
                                    // because they sit in the else branch.
                                    bubbleEvent.Value = false;
                                }
                                else
                                {
                                    where = BxCoreUtility.ClauseIN<string>(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.FeatureColumn, LackingFeatures)
                                        + " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.IsMandatoryResourceColumn, true)
                                        + " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.PreferredWorkCenterColumn, myResourceCodeItem.ValueAsString);
                                    // The same filter is applied to production order operation
                                    // requirements; each requirement contributes its order's
                                    // DocEntry, which may repeat.
                                    BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList reqs2 = App.BLLModulesManager.GetBLLModule().ProdOrderOperationResourceRequirementsQuery(App.DBConnectionParams, where);

                                    List<int> prodOrderOpIDs = new List<int>();
                                    foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow req2 in reqs2)
                                    {
                                        prodOrderOpIDs.Add(req2.ProductionOrderDocEntry);
                                    }
                                    BxPPSDataObjectSet.ProductionOrdersObjectList prodOrds = App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(App.DBConnectionParams, prodOrderOpIDs);
                                    bool IsReleasedProdOrder = false;
                                    foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrder in prodOrds)
                                    {
                                        // Planned or released orders block the change, while any
                                        // other status does not; the first match ends the loop.
                                        if (ProdOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.ProdRel || ProdOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
                                        {
                                            IsReleasedProdOrder = true;
                                            break;
                                        }
                                    }
                                    if (IsReleasedProdOrder)
                                    {
                                        //error because there are planned or released Production Order operations with Mandatory feature removed from the work center
                                        App.ShowErrorText(BxPPSLocalization.L.PlannedReleasedProdOrderOpersFeatureWorkCenterMandatory);
                                        bubbleEvent.Value = false;
                                    }
                                    else
                                    {
                                        // Third check: every allocation of this work center
                                        // between the minimum and maximum dates, which means no
                                        // date limit.
                                        BxPPSDataSet.ResourceAllocationDataTable allocs = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByResourcesAndWithinDays(App.DBConnectionParams, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, new List<string> { myResourceCodeItem.ValueAsString }, BxCoreUtility.MIN_Date, BxCoreUtility.MAX_Date);

                                        List<string> OrderOpers = new List<string>();
                                        foreach (BxPPSDataSet.ResourceAllocationRow alloc in allocs)
                                        {
                                            // Collects distinct operation IDs from those
                                            // allocations, keeping first-seen order.
                                            if (!OrderOpers.Contains(alloc.ProductionOrderOperationID)) OrderOpers.Add(alloc.ProductionOrderOperationID);
                                        }

                                        where = null;
                                        // The where clause is built piece by piece from null,
                                        // adding " AND " only when earlier text exists. It
                                        // combines the allocated operation IDs, the removed
                                        // features and the preferred work center. With no
                                        // allocations, the operation filter is left out.
                                        if (OrderOpers.Count > 0)
                                        {
                                            if (!BxCoreUtility.IsEmpty(where)) where += " AND ";
                                            where += BxCoreUtility.ClauseIN<string>(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.ProductionOrderOperationIDColumn, OrderOpers);
                                        }

                                        if (LackingFeatures.Count > 0)
                                        {
                                            if (!BxCoreUtility.IsEmpty(where)) where += " AND ";
                                            where += BxCoreUtility.ClauseIN<string>(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.FeatureColumn, LackingFeatures);
                                        }
                                        if (!BxCoreUtility.IsEmpty(myResourceCodeItem.ValueAsString))
                                        {
                                            if (!BxCoreUtility.IsEmpty(where)) where += " AND ";
                                            where += BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.PreferredWorkCenterColumn, myResourceCodeItem.ValueAsString);
                                        }

                                        reqs2 = App.BLLModulesManager.GetBLLModule().ProdOrderOperationResourceRequirementsQuery(App.DBConnectionParams, where);

                                        prodOrderOpIDs = new List<int>();
                                        foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow req2 in reqs2)
                                        {
                                            // Duplicate DocEntries are skipped here, unlike the
                                            // list built in the second check.
                                            if (!prodOrderOpIDs.Contains(req2.ProductionOrderDocEntry)) prodOrderOpIDs.Add(req2.ProductionOrderDocEntry);
                                        }
                                        prodOrds = App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(App.DBConnectionParams, prodOrderOpIDs);

                                        bool isReleasedProdOrder = false;
                                        foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrder in prodOrds)
                                        {
                                            // Only released status counts at this stage; planned
                                            // orders were already caught by the second check.
                                            if (ProdOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.ProdRel)
                                            {
                                                isReleasedProdOrder = true;
                                                break;
                                            }
                                        }
                                        // Requires at least one allocation as well as a released
                                        // order, so without allocations this check never blocks
                                        // the save.
                                        if (isReleasedProdOrder && OrderOpers.Count > 0)
                                        {
                                            //error because there are Released Production Orders allocations with missing Mandatory Features
                                            App.ShowErrorText(BxPPSLocalization.L.ThereAreAllocationsReleasedProductionOrderforWorkCenterRemovedFeature);
                                            bubbleEvent.Value = false;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
                // Called whether or not a check above cancelled the event, so the base handler
                // sees bubbleEvent.Value as set here.
                base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            }
        }
    }
}
