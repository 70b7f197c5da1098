using System;
using BxLib;
using BxPPSDataSets;
using BxLibCore;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Fremdschlüssel-Datenkomponente für Artikel.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Diese Klasse bildet eine <c>BxFKFieldSet</c> mit einem Fremdschlüsselfeld ab,
	/// das Artikel adressiert. Es handelt sich um die Spalte Artikelnummer/Artikelcode der Tabelle OITM.
	/// </para>
	/// </remarks>
	public class BxMTOItemFKFieldSet : BxFKFieldSet
	{
		#region Private/protected data
		/// <summary>
		/// Die Eingabemaske.
		/// </summary>
		protected BxMTOItemFKFieldSetContainer myContainerForm;
		
		/// <summary>
		/// When set, both edit fields are bound to user data sources named after their UIDs.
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
		public BxMTOItemFKFieldSet(
			ValmeTor app,
			BxMTOItemFKFieldSetContainer containerForm,
			BxItemBox box,
			String leftUid,
			String caption,
			bool bindToUDS,
			bool isMandatory,
			bool withCFLButton
			) : this(app, containerForm, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton)
		{}
		
		public BxMTOItemFKFieldSet(
			ValmeTor app,
			BxMTOItemFKFieldSetContainer containerForm,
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
				BxLinkedObject.kBxLinkedItems,
				bindToUDS ? leftUid : null,
				null, // we neither bind a left field nor a right field to an ORM field here
				BxDataType.kBxDTText,
				BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.ItemCodeSBOColumn),
				bindToUDS ? rightUid : null,
				null,
				BxDataType.kBxDTText,
				BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.ItemNameSBOColumn),
				null,
				0.6, false
			)
		{
			// These fields are set only after the base constructor has run, so base code that
			// calls overrides during construction sees them unset.
			myContainerForm = containerForm;
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
			
			// The choose-from list is keyed on ItemCode of the linked item object. It is
			// attached only when withCFLButton is set.
			if (withCFLButton)
				AddChooseFromList(
					ContainerForm, (int) BxLinkedObject.kBxLinkedItems, "ItemCode", null
				);
		}
		#endregion
		
		#region Public interface
		public virtual void SetValuesForItem(BxPPSDataSet.ItemsRow item)
		{
			// Sets both the code and the name, then tells the container, so listeners see the new
			// row.
			SetValues(item.ItemCodeSBO, item.ItemNameSBO);
			myContainerForm.OnItemFKFieldSetValueChanged(this, item);
		}
		#endregion
		
		#region Overrides
		public override void EmptyRightDataEntryItem()
		{
			base.EmptyRightDataEntryItem();
			// Clearing notifies the container with null, which it must accept as "no item
			// selected".
			myContainerForm.OnItemFKFieldSetValueChanged(this, null);
		}
		#endregion
	}
}
