using System;
using BxLib;
using BxPPSDataSets;
using BxLibCore;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Fremdschlüssel-Datenkomponente für Geschäftspartner.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Diese Klasse bildet eine <c>BxFKFieldSet</c> mit einem Fremdschlüsselfeld ab,
	/// das Geschäftspartner adressiert. Es handelt sich um die Spalte Geschäftspartner-Stammdatennummer/Kundencode der Tabelle OCRD.
	/// </para>
	/// </remarks>
	public class BxMTOBusinessPartnerFKFieldSet : BxFKFieldSet
	{
		#region Private/protected data
		/// <summary>
		/// Die Eingabemaske.
		/// </summary>
		protected BxMTOBusinessPartnerFKFieldSetContainer myContainerForm;
		
		/// <summary>
		/// When set, both edit fields are bound to user data sources named after their UIDs. The
		/// field lengths come from the dataset's code and name columns.
		/// </summary>
		protected bool myIsBoundToUDS;
		
		protected bool myIsMandatory;
		
		#endregion
		
		#region Properties
		public bool IsBoundToUDS {
			get {
				return myIsBoundToUDS;
			}
		}
		
		public bool IsMandatory {
			get {
				return myIsMandatory;
			}
		}
		
		/// <summary>
		/// Anwendungsklasse.
		/// </summary>
		public new ValmeTor App
		{
			get {
				return (ValmeTor) base.App;
			}
		}
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// The right field's UID defaults to "RI" plus the left UID, so two field sets on one form
		/// need distinct left UIDs.
		/// </summary>
		public BxMTOBusinessPartnerFKFieldSet(
			ValmeTor app,
			BxMTOBusinessPartnerFKFieldSetContainer containerForm,
			BxItemBox box,
			String leftUid,
			String caption,
			bool bindToUDS,
			bool isMandatory,
			bool withCFLButton
			) : this(app, containerForm, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton)
		{}
		
		public BxMTOBusinessPartnerFKFieldSet(
			ValmeTor app,
			BxMTOBusinessPartnerFKFieldSetContainer containerForm,
			BxItemBox box,
			String leftUid,
			String rightUid,
			String caption,
			bool bindToUDS,
			bool isMandatory,
			bool withCFLButton
		)
		:
			base(
				app, box, 0, caption,
				leftUid, rightUid,
				BxFormItemTypes.kBxFormItemEdittext, BxFormItemTypes.kBxFormItemEdittext, 1024,
				BxLinkedObject.kBxLinkedBusinessPartners,
				bindToUDS ? leftUid : null,
				null, // we neither bind a left field nor a right field to an ORM field here
				BxDataType.kBxDTText,
				BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn),
				bindToUDS ? rightUid : null,
				null,
				BxDataType.kBxDTText,
				BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.BusinessPartners.CardNameSBOColumn),
				null,
				0.6, false
			)
		{
			// These fields are set only after the base constructor has run, so base code that
			// calls overrides during construction sees them unset.
			myContainerForm = containerForm;
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
			
			// The choose-from list is keyed on CardCode of the linked business partner object. It
			// is attached only when withCFLButton is set.
			if (withCFLButton)
				AddChooseFromList(
					ContainerForm, (int) BxLinkedObject.kBxLinkedBusinessPartners, "CardCode", null
				);
		}
		#endregion
		
		#region Public interface
		public virtual void SetValuesForBusinessPartner(BxPPSDataSet.BusinessPartnersRow bp)
		{
			// Sets both the code and the name, then tells the container, so listeners see the new
			// partner.
			SetValues(bp.CardCodeSBO, bp.CardNameSBO);
			myContainerForm.OnBusinessPartnerFKFieldSetValueChanged(this, bp);
		}
		#endregion
		
		#region Overrides
		public override void EmptyRightDataEntryItem()
		{
			base.EmptyRightDataEntryItem();
			// Clearing notifies the container with null, which it must accept as "no partner
			// selected".
			myContainerForm.OnBusinessPartnerFKFieldSetValueChanged(this, null);
		}
		#endregion
	}
}
