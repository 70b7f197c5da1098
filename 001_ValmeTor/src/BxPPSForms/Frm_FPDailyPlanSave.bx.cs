/*
 * A dialog that saves a week of daily plans without generating any orders. It reuses the reason
 * box and validation from the preview base class. PreInitialize unpacks the four constructor
 * arguments by position. Pressing OK validates and saves the week, closes the form, and then
 * reloads the parent.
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
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
    public class Frm_FPDailyPlanSave: Frm_FPDailyPlanPreviewBase
    {
        public const string FORM_TYPE_CODE = "BXFPDPPS";

        /// <summary>
        /// The array order must match the indices read in PreInitialize.
        /// </summary>
        public Frm_FPDailyPlanSave(ValmeTor app, BxPPSDataSet.FPDailyPlansDataTable dailyPlans, BxUserTableCustomRowCollection customFieldsForCodes, DateTime weekStartDay, Frm_FPDailyProductionPlan parent) : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.DailyPlanPreview, 450, 300, new object[] { dailyPlans, customFieldsForCodes, weekStartDay, parent }) { }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            object[] p = instanceParam as object[];

            myDailyPlans = (BxPPSDataSet.FPDailyPlansDataTable)p[0];
            myCustomFieldsForCodes = (BxUserTableCustomRowCollection)p[1];
            myWeekStartDay = (DateTime)p[2];
            myParent = (Frm_FPDailyProductionPlan)p[3];
        }

        public override void InitializeComponent()
        {
            base.InitializeComponent();

            this.AddReasonBox();

            SBOForm.AutoManaged = false;

            this.AddOKButton();
            this.AddCancelButton();
        }
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            // Saving runs before the OK press is handled, so a failed validation cancels it
            // through the bubble flag.
            if (eventData.BeforeAction && eventData.ItemUID == OKButtonID)
            {
                if (!this.OnSaveButtonPressed()) bubbleEvent.Value = false;
            }
        }

        protected bool OnSaveButtonPressed()
        {
            if (!this.Validate()) return false;

            App.BLLModulesManager.GetFlexProdModule().FPDailyPlans_SaveWeek(myDailyPlans, myCustomFieldsForCodes, myWeekStartDay, GetChangeReasonCode(), GetComment(), App.DIApplication.GetCurrentUserNew().InternalKeySBO);

            // The form is switched to Find mode before Close, as the preview form also does on
            // close.
            FormMode = BxFormMode.Find;
            Close();

            // The parent reloads after this dialog has closed, so it shows the week just saved.
            myParent.ReloadAfterSave();
            return true;
        }
    }
}
