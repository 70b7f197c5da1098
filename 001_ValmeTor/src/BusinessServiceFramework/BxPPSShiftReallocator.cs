using System.Collections.Generic;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using System.Data;
using System;
using ValmeTor.BxPPSForms;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPS_DAL;
using BxPPSDALModules;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Recalculates resource capacities after a change to a shift plan, a shift day type or a
    /// single resource. In test mode it only reports the affected capacities in the shift change
    /// report form.
    /// </summary>
    public class BxPPSShiftReallocator
    {
        #region MEMBERS

        protected ValmeTor myApplication;
        protected ShiftChangeConfirmResultCallback myShiftChangeCallback;

        #endregion MEMBERS

        #region PROPERTIES

        /// <summary>
        /// Gets the App.
        /// </summary>
        /// <value>The App.</value>
        public ValmeTor App
        {
            get { return myApplication; }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="BxPPSShiftReallocator"/> class.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <param name="shiftChangeCallback">The shift change callback.</param>
        public BxPPSShiftReallocator(ValmeTor app, ShiftChangeConfirmResultCallback shiftChangeCallback)
        {
            this.myApplication = app;
            this.myShiftChangeCallback = shiftChangeCallback;
        }

        #endregion CONSTRUCTORS

        #region METHODS

        #region LoadDatasetFromResources

        /// <summary>
        /// Loads/fills the shift plan data set with the needed work center/emp. resources or constraints.
        /// </summary>
        /// <param name="workCenterCodes">The work centers codes queried from database.</param>
        /// <param name="employeeCodes">The emp. resources queried from database.</param>
        /// <param name="toolCode">The resources queried from database.</param>
        /// <param name="constraintCodes">The constraint codes queried from database.</param>
        /// <returns></returns>
        protected BxPPSDataSet LoadDatasetFromResources(List<string> workCenterCodes, List<string> employeeCodes, List<string> toolCode, List<string> constraintCodes)
        {
            DateTime startDate = App.GetDateTimeNow().Date;
            // The window runs from today to January 1st four years ahead; e.g. from 2021-06-10 it
            // ends on 2025-01-01.
            DateTime endDate = new DateTime(startDate.Year + 4, 1, 1);

            BxPPSDataSet ds = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().LoadShiftGenerationBaseDataWithResources(App.DBConnectionParams, workCenterCodes, employeeCodes, toolCode, constraintCodes, startDate, endDate);

            return ds;
        }

        #endregion LoadDatasetFromResources 

        #region UpdateShiftPlan

        /// <summary>
        /// Updates the shift plan.
        /// </summary>
        /// <param name="shiftPlanCode">The shift plan code.</param>
        /// <param name="shiftPlanDayTable">The shift plan day table.</param>
        /// <param name="year">The year.</param>
        /// <param name="parentForm">The parent form.</param>
        /// <param name="isTest">if set to <c>true</c> [is test].</param>
        internal void UpdateShiftPlan(string shiftPlanCode, BxPPSDataSet.ShiftPlanDayDataTable shiftPlanDayTable, int year, BxFormUI parentForm, bool isTest)
        {
            List<string> workCenterCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftModel(App.DBConnectionParams, shiftPlanCode, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            List<string> employeeCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftModel(App.DBConnectionParams, shiftPlanCode, BxPPSDataSet.VVOperationResourceTypeEnum.Employee);
            List<string> toolCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftModel(App.DBConnectionParams, shiftPlanCode, BxPPSDataSet.VVOperationResourceTypeEnum.Tool);
            List<string> constraintCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftModel(App.DBConnectionParams, shiftPlanCode, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint);

            BxPPSDataSet shiftDataSet = LoadDatasetFromResources(workCenterCodes, employeeCodes, toolCodes, constraintCodes);
            // Days of this plan that fall in other years are dropped first, so only the edited
            // year is recalculated.
            RemoveOtherYearPlans(shiftDataSet.ShiftPlanDay, shiftPlanCode, year);
            // Every day of this plan in the loaded set is then replaced by the rows being edited.
            ReplaceShiftPlanDaysInDataSet(shiftPlanCode, shiftPlanDayTable, shiftDataSet);

            bool wasSignificantChange = false;
            // Every resource type runs its own MRP passes; wasSignificantChange collects the
            // result across all four.
            UpdateResources(workCenterCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, year, ref wasSignificantChange);
            UpdateResources(constraintCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, year, ref wasSignificantChange);
            UpdateResources(employeeCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.Employee, year, ref wasSignificantChange);
            UpdateResources(toolCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.Tool, year, ref wasSignificantChange);

            if (isTest)
            {
                // The callback runs only when no type showed a significant change; otherwise the
                // report form handles the confirmation.
                if (!wasSignificantChange)
                    if (myShiftChangeCallback != null)
                        myShiftChangeCallback();
            }
        }

        #endregion UpdateShiftPlan

        #region RemoveOtherYearPlans

        /// <summary>
        /// Removes the other year plans.
        /// </summary>
        /// <param name="shiftPlanDayDataTable">The shift plan day data table.</param>
        /// <param name="year">The year.</param>
        private void RemoveOtherYearPlans(BxPPSDataSet.ShiftPlanDayDataTable shiftPlanDayDataTable, string shiftPlanCode, int year)
        {
            List<BxPPSDataSet.ShiftPlanDayRow> rowsToBeRemoved = new List<BxPPSDataSet.ShiftPlanDayRow>();
            foreach (BxPPSDataSet.ShiftPlanDayRow shiftPlanDayRow in shiftPlanDayDataTable)
            {
                // Only rows of the given plan are touched; days of other plans stay in the table.
                if (shiftPlanDayRow.ShiftPlan == shiftPlanCode && shiftPlanDayRow.Date.Year != year)
                    rowsToBeRemoved.Add(shiftPlanDayRow);
            }

            foreach (BxPPSDataSet.ShiftPlanDayRow shiftPlanDayRow in rowsToBeRemoved)
            {
                shiftPlanDayDataTable.RemoveShiftPlanDayRow(shiftPlanDayRow);
            }
        }

        #endregion RemoveOtherYearPlans

        #region ReplaceShiftPlanDaysInDataSet

        /// <summary>
        /// Replaces the shift plan days in data set.
        /// </summary>
        /// <param name="shiftPlanCode">The shift plan code.</param>
        /// <param name="shiftPlanDayTable">The shift plan day table.</param>
        /// <param name="newShiftDataSet">The new shift data set.</param>
        private static void ReplaceShiftPlanDaysInDataSet(string shiftPlanCode, BxPPSDataSet.ShiftPlanDayDataTable shiftPlanDayTable, BxPPSDataSet newShiftDataSet)
        {
            // remove all days of given plan
            List<BxPPSDataSet.ShiftPlanDayRow> removedList = new List<BxPPSDataSet.ShiftPlanDayRow>();
            foreach (BxPPSDataSet.ShiftPlanDayRow day in newShiftDataSet.ShiftPlanDay)
            {
                if (day.ShiftPlan == shiftPlanCode)
                    removedList.Add(day);
            }
            foreach (BxPPSDataSet.ShiftPlanDayRow day in removedList)
            {
                newShiftDataSet.ShiftPlanDay.RemoveShiftPlanDayRow(day);
            }
            // import new days from current form
            foreach (BxPPSDataSet.ShiftPlanDayRow day in shiftPlanDayTable)
            {
                // ImportRow copies the rows, so the caller's table is left unchanged.
                newShiftDataSet.ShiftPlanDay.ImportRow(day);
            }
        }

        #endregion ReplaceShiftPlanDaysInDataSet

        #region IsSignificantChange

        /// <summary>
        /// Determines whether [is significant change] [the specified change results].
        /// </summary>
        /// <param name="changeResults">The change results.</param>
        protected bool IsSignificantChange(BxPPSDataSet.ShiftChangeReportDataTable changeResults)
        {
            int significantChangeCount = 0;
            foreach (BxPPSDataSet.ShiftChangeReportRow row in changeResults)
            {
                // A row is insignificant only if both hour deltas are zero and the status is
                // SafeChange; anything else counts.
                if (row.ProductiveHoursDeltaTrans == decimal.Zero && row.OvertimeHoursDeltaTrans == decimal.Zero && row.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.SafeChange)
                {
                    // do not count not a significant change
                }
                else // this is significant change
                    significantChangeCount = significantChangeCount + 1;
            }
            return (significantChangeCount > 0);
        }

        #endregion IsSignificantChange

        #region UpdateResources

        /// <summary>
        /// Updates the resources.
        /// </summary>
        /// <param name="resCodes">The res codes.</param>
        /// <param name="parentForm">The parent form.</param>
        /// <param name="isTest">If set to <c>true</c> [is test].</param>
        /// <param name="shiftDataSet">The shift data set.</param>
        /// <param name="resourceType">Type of the resource.</param>
        /// <param name="wasSignificantChange">if set to <c>true</c> [was significant change].</param>
        private void UpdateResources(List<string> resCodes, BxFormUI parentForm, bool isTest, BxPPSDataSet newShiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, int year, ref bool wasSignificantChange)
        {
            // Checked before the progress bar starts, so the finally block never stops a bar that
            // was not started.
            if (newShiftDataSet == null)
                throw new Exception("shiftDataSet is null parameter!");

            BxPPSDataSet.ShiftChangeReportDataTable updatingResultsDataTable;
            bool toBeContinued;

            try
            {
                App.StartProgressBar(isTest ? L.CheckingWhetherChangesAffectWorkCenterCapaci : L.ApplyingShiftOrWorkCenterChangesToCapacitie, 6);
                List<int> docEntriesOfReleased = new List<int>();
                if (!isTest)
                {
                    //Step 1.1.: Run Run_ChangeShiftPlanAdvanced as a test run to find the affected Production Orders
                    App.ServiceManager.OpenBxPPSBSMRP().Run_ChangeShiftPlanAdvanced(
                        resCodes, true,
                        out updatingResultsDataTable, out toBeContinued, newShiftDataSet, resourceType, year);
                    App.IncrementProgressBar();
                    //Step 1.2.: Collect all those released production orders' BO keys(AbsoluteEntry), for which the operation has been planned
                    docEntriesOfReleased = App.ServiceManager.OpenBxPPSBSMRP().GetReleasedProductionOrderDocEntriesFromChangeResult(updatingResultsDataTable);
                    App.IncrementProgressBar();
                    //Step 1.3.: Remove all the operation data from the collected production orders
                    if (docEntriesOfReleased.Count != 0)
                    {
                        foreach (int docEntry in docEntriesOfReleased)
                        {
                            // Allocations are removed before the real run, so the new capacities
                            // are computed without these orders; Step 3.1 allocates them again.
                            App.ServiceManager.OpenBxPPSBSMRP().RemoveAllocationsForReleasedProductionOrder(docEntry);
                        }
                    }
                    App.IncrementProgressBar();
                }

                //Step 2.: Run Run_ChangeShiftPlanAdvanced (with isTest true if this is a test run) again                
                App.ServiceManager.OpenBxPPSBSMRP().Run_ChangeShiftPlanAdvanced(
                    resCodes, isTest,
                    out updatingResultsDataTable, out toBeContinued, newShiftDataSet, resourceType, year);
                App.IncrementProgressBar();

                //Step 3.: If it's not a scope test run (isTest=false)
                // - Reallocate all those released production orders whos operation data was set to null
                // - Chain the resource to update the datetime columns of the resource table
                if (!isTest)
                {
                    //Step 3.1.: Finally, re-run MRP algorithm for those production orders whose operations were removed before running the ChangeShiftPlan-update
                    App.ServiceManager.ScheduledReallocator.ReAllocateByDocEntries(docEntriesOfReleased);
                    foreach (string resCode in resCodes)
                        App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceCapacitySegmentReChain(App.DBConnectionParams, resourceType, resCode);
                }

            }
            finally
            {
                App.StopProgressBar();
            }

            // These checks run after the finally block, so an exception from an MRP run skips both
            // reporting and the toBeContinued check.
            if (isTest)
            {
                bool newWasSignificantChange = IsSignificantChange(updatingResultsDataTable);
                wasSignificantChange |= newWasSignificantChange;
                if (newWasSignificantChange)
                {
                    //Step 2.2.: Deliver the test results to the shift change report form
                    BxFormUI reportFrm = App.GetBxFormUIByFormTypeEx("BXPSHCRP");
                    if (reportFrm != null)
                    {
                        Frm_ShiftChangeReport frm = (Frm_ShiftChangeReport)reportFrm;
                        // If the report form is already open, results are merged into it, so each
                        // resource type adds its rows to one report.
                        frm.ShiftChangeResults.Merge(updatingResultsDataTable);
                        frm.FillGrid();
                    }
                    else
                    {
                        // A new report form is created only when none is open.
                        App.ServiceManager.UIFactory.NewFrm_ShiftChangeReport(updatingResultsDataTable, parentForm, myShiftChangeCallback);
                    }
                }
            }
            else
            {
                // In a real run, a result marked to be continued means the change could not
                // finish, and the caller receives an exception.
                if (toBeContinued)
                    throw new Exception("Work Center shift change had errors, couldn't finish");
            }
        }

        #endregion UpdateResources

        #region Update Resource

        /// <summary>
        /// Updates the resource.
        /// </summary>
        /// <param name="resourceRow">The resource row.</param>
        /// <param name="parentForm">The parent form.</param>
        /// <param name="isTest">if set to <c>true</c> [is test].</param>
        /// <param name="resourceType">Type of the resource.</param>
        internal void UpdateResource(BxPPSDataSet.IResourceRow resourceRow, BxFormUI parentForm, bool isTest, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            DateTime dateTimeNow = App.GetDateTimeNow();

            List<string> resCodes = new List<string>();
            resCodes.Add(resourceRow.Code);

            BxPPSDataSet shiftDataSet = new BxPPSDataSet();
            switch (resourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                    shiftDataSet.Constraint.ImportRow((BxPPSDataSet.ConstraintRow)resourceRow);
                    break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                    shiftDataSet.EmpResource.ImportRow((BxPPSDataSet.EmpResourceRow)resourceRow);
                    break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                    shiftDataSet.Tool.ImportRow((BxPPSDataSet.ToolRow)resourceRow);
                    break;
                case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                    shiftDataSet.WorkCenter.ImportRow((BxPPSDataSet.WorkCenterRow)resourceRow);
                    break;
            }

            // Capacity is generated from the later of now and the resource's last capacity date; a
            // null date counts as now.
            DateTime startDate = BxCoreUtility.IsNullDate(resourceRow.LastCapacityDate) || resourceRow.LastCapacityDate < dateTimeNow ? dateTimeNow : resourceRow.LastCapacityDate;
            App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().LoadShiftGenerationBaseDataIntoDataSet(App.DBConnectionParams, resourceType, dateTimeNow, startDate, shiftDataSet);

            bool wasUpdated = false;
            // NULL_Int is passed as the year, so this path is not limited to one plan year.
            UpdateResources(resCodes, parentForm, isTest, shiftDataSet, resourceType, BxCoreUtility.NULL_Int, ref wasUpdated);
            if (isTest)
            {
                if (!wasUpdated)
                    if (myShiftChangeCallback != null)
                        myShiftChangeCallback();
            }
        }

        #endregion Update Resource

        #region UpdateShiftDayType

        /// <summary>
        /// Updates the shift day type.
        /// </summary>
        /// <param name="shiftDayTypeCode">The shift day type code.</param>
        /// <param name="shiftsTable">The shifts table.</param>
        /// <param name="parentForm">The parent form.</param>
        /// <param name="isTest">if set to <c>true</c> [is test].</param>
        internal void UpdateShiftDayType(string shiftDayTypeCode, BxPPSDataSet.ShiftDataTable shiftsTable, BxFormUI parentForm, bool isTest)
        {
            List<string> resCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftDayTypeAndDateFrom(App.DBConnectionParams, shiftDayTypeCode, DateTime.Today, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            List<string> empResCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftDayTypeAndDateFrom(App.DBConnectionParams, shiftDayTypeCode, DateTime.Today, BxPPSDataSet.VVOperationResourceTypeEnum.Employee);
            List<string> toolResCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftDayTypeAndDateFrom(App.DBConnectionParams, shiftDayTypeCode, DateTime.Today, BxPPSDataSet.VVOperationResourceTypeEnum.Tool);
            List<string> constraintResCodes = App.BLLModulesManager.GetBLLModule().ResourcesQueryByShiftDayTypeAndDateFrom(App.DBConnectionParams, shiftDayTypeCode, DateTime.Today, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint);

            BxPPSDataSet shiftDataSet = LoadDatasetFromResources(resCodes, empResCodes, toolResCodes, constraintResCodes);
            ReplaceShiftForDailyInDataSet(shiftDayTypeCode, shiftsTable, shiftDataSet);

            bool wasUpdated = false;
            // Every resource type is recalculated here; wasUpdated collects the result across all
            // four.
            UpdateResources(resCodes, 
                            parentForm,
                            isTest, 
                            shiftDataSet, 
                            BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, 
                            year: BxCoreUtility.NULL_Int, 
                            wasSignificantChange: ref wasUpdated);
            UpdateResources(constraintResCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint, year: BxCoreUtility.NULL_Int, wasSignificantChange: ref wasUpdated);
            UpdateResources(empResCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.Employee, year: BxCoreUtility.NULL_Int, wasSignificantChange: ref wasUpdated);
            UpdateResources(toolResCodes, parentForm, isTest, shiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum.Tool, year: BxCoreUtility.NULL_Int, wasSignificantChange: ref wasUpdated);

            if (isTest)
            {
                if (!wasUpdated)
                    if (myShiftChangeCallback != null)
                        myShiftChangeCallback();
            }
        }

        /// <summary>
        /// Replaces the shift for daily in data set.
        /// </summary>
        /// <param name="shiftDayTypeCode">The shift day type code.</param>
        /// <param name="shiftsTable">The shifts table.</param>
        /// <param name="shiftDataSet">The shift data set.</param>
        private static void ReplaceShiftForDailyInDataSet(string shiftDayTypeCode, BxPPSDataSet.ShiftDataTable shiftsTable, BxPPSDataSet shiftDataSet)
        {
            // remove all shifts with given shift day type
            List<BxPPSDataSet.ShiftRow> removedList = new List<BxPPSDataSet.ShiftRow>();
            foreach (BxPPSDataSet.ShiftRow shift in shiftDataSet.Shift)
                if (shift.ShiftDayType == shiftDayTypeCode)
                    removedList.Add(shift);

            // Removing is done in a second loop, because rows cannot be removed from the table
            // while it is being enumerated.
            foreach (BxPPSDataSet.ShiftRow shift in removedList)
                shiftDataSet.Shift.RemoveShiftRow(shift);
            // import new shifts from current form
            foreach (BxPPSDataSet.ShiftRow shift in shiftsTable)
                shiftDataSet.Shift.ImportRow(shift);
        }

        #endregion UpdateShiftDayType

        #endregion METHODS
    }        
}
