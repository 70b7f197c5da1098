/*
 * Wraps the platform's inventory transfer form. When it is opened with a nonzero document number,
 * it switches to find mode, writes that number into the document-number field and presses OK to
 * bring up that document.
 */
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms {
	public class SBOFrm_InventoryTransfer : BxPPSSBOForm {
		public const string FORM_TYPE_CODE = "940";

		protected const string UID_DOCNUM = "11";

		private int myDocNumToFind;

		public SBOFrm_InventoryTransfer( BxLib.BxApplication app, SAPbouiCOM.Form form, int docNum ) : base( app, form, docNum ) {

		}

		protected override void PreInitialize(object instanceParam) {
			// The instance parameter must be a boxed int, or this cast throws.
			myDocNumToFind = (int)instanceParam;
			base.PreInitialize(instanceParam);
		}

		protected override void OnLoadCompleted() {
			App.StopProgressBar();
			base.OnLoadCompleted();
		}

		public override void FormEvent_FormLoad(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			base.FormEvent_FormLoad(eventData, bubbleEvent);
			if ( !eventData.BeforeAction ) {
				// Zero means no document was asked for, so the form opens normally.
				if ( myDocNumToFind != 0 ) {
					Select();
					FormMode = BxLib.BxFormMode.fm_FIND_MODE;
					
					( FindItem(UID_DOCNUM).Specific as SAPbouiCOM.EditText ).Value = BxLibCore.BxCoreUtility.IntToString( myDocNumToFind );

					ClickOKButton();
				}
			}
		}
	}
}
