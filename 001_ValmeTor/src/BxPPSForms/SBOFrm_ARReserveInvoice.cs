/*
 * Makes the form with type code 60091 open a given document by itself. It finds that document the
 * same way, through find mode, item 8 and OK. It also adds the UID U_BXPUndon to an inherited list
 * before the base PreInitialize runs. After an add that succeeded, it calls two inherited cleanup
 * steps for quote item properties and sales quotation recommendation data.
 */
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_ARReserveInvoice : global::ValmeTor.UISupport.BxPPSSBOForm
    {
        public const string FORM_TYPE_CODE = "60091";

        protected const string UID_DOCNUM = "8";

        private int myDocNumToFind;

        public SBOFrm_ARReserveInvoice(BxApplication app, Form form, int docNum)
            : base(app, form, docNum)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The cast throws if the parameter is not a boxed int; a value of zero later means no
            // document is loaded.
            myDocNumToFind = (int)instanceParam;
            // Added before the base PreInitialize call, so that call already finds this UID in the
            // inherited list.
            myUIDsToDisableAndNotUsedInUDFForm.Add("U_BXPUndon");
            base.PreInitialize(instanceParam);
        }

        protected override void OnLoadCompleted()
        {
            App.StopProgressBar();
            base.OnLoadCompleted();
        }

        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                // Only a non-zero number triggers the find; the form is otherwise left as opened.
                if (myDocNumToFind != 0)
                {
                    Select();
                    // Find mode has to be set before item 8 is filled, so that OK runs a search
                    // for the number.
                    FormMode = BxFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)(FindItem(UID_DOCNUM).Specific)).Value = BxCoreUtility.IntToString(myDocNumToFind);
                    ClickOKButton();
                }
            }
        }

        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);
            // Cleanup runs only if no earlier handler cancelled the event, only on the
            // after-action pass, and only if the add succeeded. DeselectQuoteItemPropertyX always
            // runs before RemoveSalesQuotationRecommendationData.
            if (bubbleEvent.Value)
                if (!eventData.BeforeAction)
                    if (eventData.ActionSuccess)
                    {
                        DeselectQuoteItemPropertyX();
                        RemoveSalesQuotationRecommendationData();
                    }
        }

    }
}
