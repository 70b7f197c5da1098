/*
 * Extends the employee master data form, type code 60100, which uses items 1 and 2 as its OK and
 * Cancel buttons. An employee ID given to the constructor is stored in PreInitialize. After load,
 * a non-zero ID is found through item 33 in find mode. When OK is pressed in add or update mode,
 * the handler reads the shift plan code from the UDF form. It cancels the press if that code is
 * not empty and no shift plan with that code is found.
 */
using System;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_EmployeeMasterData : global::ValmeTor.UISupport.BxPPSSBOForm
    {
        public const string FORM_TYPE_CODE = "60100";

        protected const string UID_EMPID = "33";

        /// <summary>
        /// Overrides the inherited button IDs; the OK check below compares the pressed item against
        /// OKButtonID.
        /// </summary>
        public override string CancelButtonID
        {
            get { return "2"; }
        }

        public override string OKButtonID
        {
            get { return "1"; }
        }

        private int myEmployeeIDToLoad;

        public SBOFrm_EmployeeMasterData(BxApplication app, Form form, int employeeID)
            : base(app, form, employeeID)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The cast throws unless the parameter is a boxed int.
            myEmployeeIDToLoad = (int)instanceParam;
            base.PreInitialize(instanceParam);
        }

        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                // An ID of zero means no employee was requested, so nothing is searched.
                if (myEmployeeIDToLoad != 0)
                {
                    Select();
                    FormMode = BxFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)(FindItem(UID_EMPID).Specific)).Value = BxCoreUtility.IntToString(myEmployeeIDToLoad);
                    ClickOKButton();
                }
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            // Validation runs on the before-action pass, where setting bubbleEvent.Value can still
            // stop the press.
            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == OKButtonID)
                {
                    // In find or OK mode the press passes without any shift plan check.
                    if (FormMode == BxFormMode.fm_ADD_MODE || FormMode == BxFormMode.fm_UPDATE_MODE)
                    {
                        // Starts valid, so an empty shift plan field is accepted.
                        bool bShiftPlanValid = true;
                        //check shift plan exits
                        string sortPlanCode, originalUDFFormState;
                        bool bUDFFormOpen;

                        // The UDF form is opened with all categories so the shift plan column can
                        // be read. Its previous open state and mode are captured here and restored
                        // right after the read.
                        OpenUDFFormAllCategories(out bUDFFormOpen, out originalUDFFormState);

                        sortPlanCode = GetFieldValueFromUDFForm(BxLibCore.BxCoreUtility.DBTableName(BxPPSDataSet.Me.Employees), BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Employees.ShiftPlanColumn));
                        // Trimming makes a value of only spaces count as empty in the check below.
                        sortPlanCode = sortPlanCode.Trim();

                        RestoreUDFFormState(bUDFFormOpen, originalUDFFormState);

                        // Only a non-empty code is looked up; a lookup that returns null marks the
                        // plan invalid.
                        if (!BxLibCore.BxCoreUtility.IsEmpty(sortPlanCode))
                        {
                            var shiftPlan = App.BLLModulesManager.GetBLLModule().ShiftPlanGetByCode(App.DBConnectionParams, sortPlanCode);
                            if (shiftPlan == null)
                            {
                                bShiftPlanValid = false;
                            }
                        }
                        if (!bShiftPlanValid)
                        {
                            App.ShowErrorText(L.InvalidShiftPlan);
                        }
                        // False cancels the OK press, so the employee is not saved and the error
                        // text stays on screen.
                        bubbleEvent.Value = bShiftPlanValid;
                    }
                }
            }
        }
    }
}
