/*
 * Hooks into the system form of type 133. After an invoice is successfully added, it clears the
 * quote-item property X selection and removes the stored sales-quotation recommendation data.
 */
using BxLib;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_ARInvoice : BxPPSSBOForm
    {
        //*************************
        //Constants 
        //*************************
        public const string FORM_TYPE_CODE = "133";

        //*************************
        //Event handlers
        //*************************

        public SBOFrm_ARInvoice(BxApplication app, SAPbouiCOM.Form form)
            : base(app, form)
        {
        }

        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);

            // Runs only after a successful add that the base handler did not cancel.
            if (bubbleEvent.Value && eventData.BeforeAction == false && eventData.ActionSuccess)
            {
                DeselectQuoteItemPropertyX();
                RemoveSalesQuotationRecommendationData();
            }
        }
    }

}
