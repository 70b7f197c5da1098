using System;
using SAPbouiCOM;
using BxLibCore;
using BxLib;
using BxDALInterfacesModule;
using BxPPSDataSets;
using BxPPSDALModules;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServices.Interfaces.SAP;
using System.Windows.Forms;
using BxLib.Localization;
#if SAP_DI_API_Available
using BxDALForSBODIAPIModule;
using SAPbobsCOM;
#endif

namespace ValmeTor.UISupport
{
	public partial class BxPPSForm: BxForm,
		BxIChooseFromListClient
	{
		// +
		// Constants
		// +

		public const string BxFormPrefix = "BXP";

		public const int FORM_NormalWidth  = 800;
		public const int FORM_NormalHeight = 400;
		public const int FORM_SmallWidth   = 400;
		public const int FORM_SmallHeight  = 200;

		public const int FORM_BigWidth     = 1000;
		public const int FORM_BigHeight    = 500;

		// +
		// Constructor
		// +

		public BxPPSForm(
			BxApplication app, string typeID, string caption, int width, int height, int boxStacks, string udo = null, 
			object instanceParam = null
			):
			this(app, typeID, caption, width, height, boxStacks, udo, false, instanceParam)
		{
        }
		public BxPPSForm(
			BxApplication app, BxFormBorderStyle borderStyle, string typeID, string caption, int width, int height, int boxStacks, string udo,
			object instanceParam
			):
			base(app, borderStyle, typeID, caption, width, height, boxStacks, udo, instanceParam)
		{
        }
		public BxPPSForm(
			BxApplication app, string typeID, string caption, int width, int height, int boxStacks, string udo, bool maximized,
			object instanceParam
			):
			this(app, 
				maximized? BxFormBorderStyle.bfbsDefault /* default sizeable; and will be maximized by BxForm */
						 : BxFormBorderStyle.bfbsFixedSmall,
				typeID, caption, width, height, 
				boxStacks, udo, instanceParam)
		{
        }

		// +
		// Properties
		// +

		public new ValmeTor App
		{
			get
			{
				return (ValmeTor)base.App;
			}
		}

		protected override void PreInitialize(object instanceParam)
		{
			myBxPPSFormCommon = new BxPPSFormCommon(App, this);
			base.PreInitialize(instanceParam);
		}

		// +
		// Common-functionality support
		// +

		protected BxPPSFormCommon myBxPPSFormCommon;

		public BxPPSFormCommon Common
		{
			get
			{
				return myBxPPSFormCommon;
			}
		}
	
		public static bool IsButtonPressedEvent(BxItemEvent eventData, String buttonID)
		{
			return !eventData.BeforeAction && eventData.ItemUID == buttonID;
		}

		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();
			if (!LoadedFromSRF)
			{
				// " ALL these are set in the SRF if the form is declared through a SRF. "
				EnableMatrixAddRowMenu       = true; 
				EnableMatrixDeleteRowMenu    = true; 
				EnableAddModeMenu            = true; 
				EnableFindModeMenu           = true; 
				EnableNavigationButtons      = true;
			}
		}

		// +
		// Correspondance with the server
		// +

		public BxPPSServiceManager ServiceManager
		{
			get
			{
				return App.ServiceManager;
			}
		}

		// +
		// Class specifics
		// +

		protected bool myIsCancelButtonPressed = false;

		// +
		// Event handling
		// +

		public override void ItemEvent_ItemPressed(
			BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == CancelButtonID) myIsCancelButtonPressed = true;
			}
			else
			{
				if (myBxPPSFormCommon != null) myBxPPSFormCommon.OnItemPressed(eventData, bubbleEvent);
			}

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			myBxPPSFormCommon.OnChooseFromList(eventData, bubbleEvent);
			base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
		}

		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			myBxPPSFormCommon.OnValidate(eventData, bubbleEvent);
			base.ItemEvent_Validate(eventData, bubbleEvent);
		}

		public override void FormEvent_FormClose(
			BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
      if (eventData.BeforeAction)
      {
				// * BxForm wants to know if close-with-datalos is granted
				if (myIsCancelButtonPressed)
				{
					myIsCancelButtonPressed = false;
				}
				else
				{
					if (!CanGoOnWithDataLoss())
					{
						bubbleEvent.Value = false;
						return;
					}
				}
			}

			base.FormEvent_FormClose(eventData, bubbleEvent);
		}

		// +
		// BxIChooseFromListClient implementation
		// +

		public override void OnChooseFromListBeingTriggered(
			string editTextUID, bool triggeredByEditText, bool tabPressedBefore, bool controlPressedWithTab,
			ref string currentText, ref bool doCFLPopupForm)
		{
			if (this.myUpdatingInProgress)
			{
				doCFLPopupForm = false;
			}
			else
			{
				myBxPPSFormCommon.OnChooseFromListBeingTriggered(editTextUID, triggeredByEditText, tabPressedBefore, controlPressedWithTab, 
					ref currentText, ref doCFLPopupForm);
			}
			base.OnChooseFromListBeingTriggered(editTextUID, triggeredByEditText, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
		}

		public override void OnChooseFromListFormRequested(
			string editTextUID, bool triggeredByEditText, string currentText)
		{
			myBxPPSFormCommon.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
			base.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
		}

		// +
		// Camp for virtual methods; these are NOT to be regarded as HOOKS allowed to the inheriting form;
		// " they just invoke the method on THEIR fieldsets, as these do not subscribe for the form events,
		//   unlike Common does. "
		// + 

		public virtual void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
		{
			myBxPPSFormCommon.OnCFLElementsPicked(result, context);
		}

		public virtual string WorkCenterGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}

		public virtual string ResourceGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}

		public virtual string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}

		public virtual string ResourceFeatureGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}

		public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(
			BxItemBox box,
			string leftUid, string rightUid, string caption,
			bool bindToUDS, bool isMandatory)
		{
			return AddWorkCenterFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
		}

		public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(
			BxItemBox box,
			string leftUid, string rightUid, string caption,
			bool bindToUDS, bool isMandatory, bool withCFLButton)
		{
			return myBxPPSFormCommon.AddWorkCenterFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
		}

		public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(
			BxItemBox box,
			BxLabeledItem resourceTypeItem,
			string uid, string caption,
			bool bindToUDS = true, bool isMandatory = false)
		{
			return AddResourceFKFieldSet(box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, true);
		}

		public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(
			BxItemBox box,
			BxLabeledItem resourceTypeItem,
			string leftUid, string rightUid, string caption,
			bool bindToUDS, bool isMandatory)
		{
			return AddResourceFKFieldSet(box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
		}

		public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(
			BxItemBox box,
			BxLabeledItem resourceTypeItem,
			string uid, string caption,
			bool bindToUDS, bool isMandatory, bool withCFLButton)
		{
			return myBxPPSFormCommon.AddResourceFKFieldSet(box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, withCFLButton);
		}

		public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(
			BxItemBox box,
			BxLabeledItem resourceTypeItem,
			string leftUid, string rightUid, string caption,
			bool bindToUDS, bool isMandatory, bool withCFLButton)
		{
			return myBxPPSFormCommon.AddResourceFKFieldSet(box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
		}

		public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(
			BxItemBox box,
			string leftUid, string rightUid, string caption,
			bool bindToUDS, bool isMandatory)
		{
			return AddWorkCenterFeatureFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
		}

		public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(
			BxItemBox box,
			string leftUid, string rightUid, string caption,
			bool bindToUDS, bool isMandatory, bool withCFLButton)
		{
			return myBxPPSFormCommon.AddWorkCenterFeatureFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
		}

		public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(
			BxItemBox box,
			BxLabeledItem resourceTypeItem,
			string uid, string caption,
			bool bindToUDS = true, bool isMandatory = false)
		{
			return AddResourceFeatureFKFieldSet(box, resourceTypeItem, uid, caption,
				 bindToUDS, isMandatory, true);
		}

		public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(
			BxItemBox box,
			BxLabeledItem resourceTypeItem,
			string uid, string caption,
			bool bindToUDS, bool isMandatory, bool withCFLButton)
		{
			return myBxPPSFormCommon.AddResourceFeatureFKFieldSet(box, resourceTypeItem, uid, caption, 
				bindToUDS, isMandatory, withCFLButton);
		}
	}
}
