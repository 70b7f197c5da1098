/*
 * Builds a business partner field pair, with the code on the left and the name on the right, and
 * keeps the owning container informed when a partner is chosen. The constructor configures the
 * base field set with two edit texts. Their maximum lengths come from the business partner code
 * and name columns, and they are bound to user data sources only when requested. The constructor
 * then attaches a choose-from-list on "CardCode". SetValuesForBusinessPartner fills both fields
 * from a row and then calls back into the container, so the container's handler is where a
 * selection takes effect.
 */
using BxLib;

using ValmeTor;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    public class BxPPSBusinessPartnerFKFieldSet : BxFKFieldSet
    {
        /// <summary>
        /// Target of the callback made by SetValuesForBusinessPartner. It is assigned once in the
        /// constructor and kept apart from the inherited ContainerForm.
        /// </summary>
        protected BxPPSBusinessPartnerFKFieldSetContainer myContainerForm;
        /// <summary>
        /// In the shown code this is only stored and exposed through CardType, for callers to read.
        /// </summary>
        protected BxPPSDataSets.BxPPSDataSet.VVCardTypesEnum myCardType;
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;
        
        public BxPPSDataSets.BxPPSDataSet.VVCardTypesEnum CardType
        {
            get { return myCardType; }
        }
        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }
        public new global::ValmeTor.ValmeTor App
        {
            get { return (global::ValmeTor.ValmeTor)base.App; }
        }
        
        /// <summary>
        /// Derives the right-hand item uid by prefixing "RI", so a leftUid of "BP" gives a rightUid
        /// of "RIBP".
        /// </summary>
        public BxPPSBusinessPartnerFKFieldSet(global::ValmeTor.ValmeTor app, BxPPSBusinessPartnerFKFieldSetContainer containerForm, BxItemBox box, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, BxPPSDataSets.BxPPSDataSet.VVCardTypesEnum cardType) : this(app, containerForm, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton, cardType) { }

		/// <summary>
		/// When bindToUDS is true, the two item uids double as user data source aliases; otherwise
		/// null is passed for both. withCFLButton true passes 0 and false passes 1024.
		/// </summary>
		public BxPPSBusinessPartnerFKFieldSet(global::ValmeTor.ValmeTor app, BxPPSBusinessPartnerFKFieldSetContainer containerForm, BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, BxPPSDataSets.BxPPSDataSet.VVCardTypesEnum cardType) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loBusinessPartner, bindToUDS ? leftUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.BusinessPartners.CardNameSBOColumn), null, 0.60, false)
		{
			myContainerForm = containerForm;
			myCardType = cardType;
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
			// Runs after the base constructor has finished, so the inherited ContainerForm is
			// available here.
			AddChooseFromList(ContainerForm, 2, "CardCode", null);
		}

        public virtual void SetValuesForBusinessPartner(BxPPSDataSets.BxPPSDataSet.BusinessPartnersRow bp)
        {
            SetValues(bp.CardCodeSBO, bp.CardNameSBO);
            // The container is notified only after SetValues has run with the new code and name.
            // Its handler therefore runs after the fields were set.
            myContainerForm.OnBusinessPartnerFKFieldSetValueChanged(this, bp);
        }
    }
}
