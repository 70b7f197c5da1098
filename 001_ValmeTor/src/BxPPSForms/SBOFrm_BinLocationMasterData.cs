/*
 * Extends the system bin location master-data form. When the form is opened with a bin location
 * code, it switches to find mode, enters the code and presses OK, so that record loads. Opened
 * without a code, it behaves as the plain form.
 */
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_BinLocationMasterData : BxPPSSBOForm
    {
        //***********************************
        //Constants
        //***********************************
        public const string FORM_TYPE_CODE = "1470000002";    //Inventory - Storage Locations

        /// <summary>
        /// Item UID of the edit field that takes the bin location code in find mode.
        /// </summary>
        protected const string UID_BINLOCATIONCODE = "1470000031";

        //***********************************
        //Private fields
        //***********************************
        private string myBinLocationCodeToLoad;

        //***********************************
        //Properties
        //***********************************

        public override string OKButtonID { get { return "1470000004"; } }

        //***********************************
        //Methods - Constructors
        //***********************************

        public SBOFrm_BinLocationMasterData(BxApplication app, Form form, string binLocationCode)
            : base(app, form, binLocationCode)
        {
        }

        //***********************************
        //Methods
        //***********************************

        protected override void PreInitialize(object instanceParam)
        {
            // The instance parameter is the bin code passed to the constructor; any non-string
            // value makes this cast throw.
            myBinLocationCodeToLoad = (string)instanceParam;
            base.PreInitialize(instanceParam);
        }

        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);

            if (eventData.BeforeAction == false)
            {
                // A null or empty code leaves the form opened normally.
                if (BxCoreUtility.IsEmpty(myBinLocationCodeToLoad) == false)
                {
                    Select();//To prevent some issue.
                    // Find mode must be set before the code is written, and ClickOKButton then
                    // runs the search.
                    this.FormMode = BxFormMode.FormMode_FIND;
                    ((EditText)FindItem(UID_BINLOCATIONCODE).Specific).Value = myBinLocationCodeToLoad;
                    ClickOKButton();
                }
            }
        }


    }
}
