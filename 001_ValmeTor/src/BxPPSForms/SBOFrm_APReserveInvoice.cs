/*
 * Makes the form with type code 60092 open a given document by itself. The constructor hands the
 * document number to the base class, and PreInitialize casts its parameter to int and stores it.
 * After the form has loaded, a non-zero number is looked up: the form is put in find mode, the
 * number is typed into item 8, and OK is pressed.
 */
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_APReserveInvoice : global::ValmeTor.UISupport.BxPPSSBOForm
    {
        public const string FORM_TYPE_CODE = "60092";

        protected const string UID_DOCNUM = "8";

        private int myDocNumToFind;

        public SBOFrm_APReserveInvoice(BxApplication app, Form form, int docNum)
            : base(app, form, docNum)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The cast throws if the parameter is not a boxed int, for example if it is null.
            myDocNumToFind = (int)instanceParam;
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
            // Acts only on the after-action pass of the load event, not before it.
            if (!eventData.BeforeAction)
            {
                // Zero means no document was requested, so the form stays as it was opened.
                if (myDocNumToFind != 0)
                {
                    Select();
                    // Find mode is set before the number is written, so pressing OK searches for
                    // that document instead of adding or updating one.
                    FormMode = BxFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)(FindItem(UID_DOCNUM).Specific)).Value = BxCoreUtility.IntToString(myDocNumToFind);
                    ClickOKButton();
                }
            }
        }
    }
}
