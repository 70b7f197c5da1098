/*
 * Builds a reason code field pair, with the code on the left and the name on the right, backed by
 * the base foreign-key field set. The constructor sizes both edit texts from the reason code
 * columns and binds them to user data sources only on request. OnLinkPressed first checks that the
 * code item is bound, throwing otherwise. It then asks the UI factory for the reasons form and
 * passes the event to the base class. SetValuesForReason copies code and name from a
 * ReasonCodesRow.
 */
using System;

using BxLib;

using ValmeTor;
using BxPPSDataSets.BxPPSDataSetTableAdapters;

namespace ValmeTor.UISupport
{
    public class BxPPSReasonCodeFKFieldSet : BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;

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
        /// Derives the right-hand uid as "RI" plus leftUid, so "RC" yields "RIRC".
        /// </summary>
        public BxPPSReasonCodeFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton) { }

		/// <summary>
		/// withCFLButton true passes 0 and false passes 1024. With bindToUDS false, both aliases
		/// are null.
		/// </summary>
		public BxPPSReasonCodeFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loGridsReasonCodes, bindToUDS ? leftUid : null, null, BxLib.BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ReasonCodes.CodeColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ReasonCodes.NameColumn), null, 0.60, false)
		{
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
		}
        
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Starts as null and is filled by one of the two reads below.
            string transactionValue = null;
            // The read is resolved before any form is opened, so an unbound item throws without
            // opening anything.
            if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.Alias))
            {
                // A table name on the binding selects the database data source; otherwise the user
                // data source is read by alias.
                if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.TableName))
                    transactionValue = ContainerForm.GetDBDSValue(DataEntryAsEditText.DataBind.TableName, DataEntryAsEditText.DataBind.Alias);
                else
                    transactionValue = ContainerForm.GetUDSStringValue(DataEntryAsEditText.DataBind.Alias);
            } else
                throw new Exception(BxPPSLocalization.L.ItemIsNotBoundToDatasourceFormat(DataEntryItemUniqueID));
            // NewFrm_Reasons is called without arguments, so the code read above is not handed to
            // it here.
            App.ServiceManager.UIFactory.NewFrm_Reasons();

            // Base handling runs only after the reasons form has been requested.
            base.OnLinkPressed(bubbleEvent);
        }

        public virtual void SetValuesForReason(BxPPSDataSets.BxPPSDataSet.ReasonCodesRow rc)
        {
            // Writes Code to the left item and Name to the right item.
            SetValues(rc.Code, rc.Name);
        }
    }
}
