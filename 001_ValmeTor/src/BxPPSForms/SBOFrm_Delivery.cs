/*
 * Hooks into the system form of type 140. After a delivery is successfully added, it clears the
 * quote-item property X selection and removes the stored sales-quotation recommendation data.
 */
using BxLib;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_Delivery : BxPPSSBOForm
    {
        //*************************
        //Constants 
        //*************************
        public const string FORM_TYPE_CODE = "140";

        //*************************
        //Event handlers
        //*************************

        public SBOFrm_Delivery(BxApplication app, SAPbouiCOM.Form form)
            : base(app, form)
        {
        }

        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);

            // Acts only after a successful add that the base handler left uncancelled.
            if (bubbleEvent.Value && eventData.BeforeAction == false && eventData.ActionSuccess)
            {
                DeselectQuoteItemPropertyX();
                RemoveSalesQuotationRecommendationData();
            }
        }
    }

}
