/*
 * Builds the shared part of the daily-plan approval dialogs. This part is a box with a read-only
 * summary of the week's plan changes, a combo of change reasons and a free-text comment.
 * Subclasses supply the plan table, parent form and week start in PreInitialize. Once the form has
 * loaded, the summary and the reason list are filled from the FlexProd module, and Validate then
 * requires a non-blank reason before anything is saved.
 */
using BxLib;
using BxLibCore;
using ValmeTor;
using ValmeTor.BxPPSForms.FlexProd;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;
using SAPbouiCOM;
using System;

namespace ValmeTor.BxPPSForms
{
    public class Frm_FPDailyPlanPreviewBase: global::ValmeTor.UISupport.BxPPSFormDA
    {

        public const string UID_CHANGESUMMARY = "CHGSM";
        public const string UID_CHANGEREASON = "CHGRES";
        public const string UID_COMMENT = "COMM";

        /// <summary>
        /// Subclasses set these in PreInitialize. OnLoadCompleted reads myDailyPlans and
        /// myWeekStartDay, so both must be set before the form finishes loading.
        /// </summary>
        protected Frm_FPDailyProductionPlan myParent;
        protected BxPPSDataSet.FPDailyPlansDataTable myDailyPlans;
        protected BxUserTableCustomRowCollection myCustomFieldsForCodes;
        protected BxLabeledItem myReasonCombo;

        protected DateTime myWeekStartDay;

        public Frm_FPDailyPlanPreviewBase(ValmeTor app, string formTypeCode, string caption, int width, int height, object instanceParam) : base(app, formTypeCode, caption, width, height, BxFormMode.Add, null, instanceParam) { }

        protected BxItemBox AddReasonBox()
        {
            BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5));

            itemBox.AddLabeledExtEdit(BxPPSLocalization.L.ChangeSummary, UID_CHANGESUMMARY).Enable = false;

            // The combo is kept in a field so that OnLoadCompleted can fill its valid values once
            // the form items exist.
            myReasonCombo = itemBox.AddLabeledComboBox(BxPPSLocalization.L.ChangeReason, UID_CHANGEREASON, 0, BxLinkedObject.None, UID_CHANGEREASON, null, BxDataType.Code, 20);
            myReasonCombo.ComboNoTranslation = true;

            itemBox.AddLabeledExtEdit(BxPPSLocalization.L.Comment, UID_COMMENT);

            return itemBox;
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            bool changed;

            // Only the returned summary text is used here; the changed flag is discarded.
            string summary = App.BLLModulesManager.GetFlexProdModule().FPDailyPlans_WeekGetChanges(myDailyPlans, myWeekStartDay, out changed, false);

            SetFieldValue(UID_CHANGESUMMARY, summary);

            BxPPSDataSet.FPDailyPlanChangeReasonsDataTable reasonRows = App.BLLModulesManager.GetFlexProdModule().DailyPlanChangeReasons_QueryAll();

            BxValidValues reasons = new BxValidValues();
            // Index 0 is selected below, so this blank first entry makes the reason start empty
            // and Validate rejects approval until the user picks a real code.
            reasons.Add("", "");

            foreach (BxPPSDataSet.FPDailyPlanChangeReasonsRow row in reasonRows)
            {
                reasons.Add(row.Code, row.Name);
            }

            myReasonCombo.SetValidValues(reasons, false);
            myReasonCombo.ComboBox.Select(0, BoSearchKey.psk_Index);
        }

        protected string GetChangeReasonCode()
        {
            // Returns an empty string when nothing is selected, and Validate treats that as a
            // missing reason.
            if (((ComboBox)SBOFormItems.Item(UID_CHANGEREASON).Specific).Selected == null) return "";
            else return ((ComboBox)SBOFormItems.Item(UID_CHANGEREASON).Specific).Selected.Value;
        }

        protected string GetComment()
        {
            return ((EditText)SBOFormItems.Item(UID_COMMENT).Specific).Value;
        }

        protected bool Validate()
        {
            if (BxCoreUtility.IsEmpty(GetChangeReasonCode()))
            {
                // Returning false lets callers cancel the button press before any save runs.
                App.ShowErrorText(BxPPSLocalization.L.ChangeReasonMustNotBeEmpty);
                return false;
            }

            return true;
        }
    }
}
