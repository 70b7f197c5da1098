/*
 * Builds a work center code/name field pair for a form. The constructor configures the base field
 * set with two edit texts sized from the WorkCenter code and name columns, bound to user data
 * sources only when requested. OnLinkPressed resolves the current code from whichever data source
 * the item is bound to. It opens the work center form with that code and then passes the event to
 * the base class. SetValuesForWorkCenter copies code and name from a WorkCenterRow.
 */
using System;

using BxLib;

using ValmeTor;
using BxPPSDataSets.BxPPSDataSetTableAdapters;

namespace ValmeTor.UISupport
{
    public class BxPPSWorkCenterFKFieldSet : BxFKFieldSet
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
        /// Right-hand uid is "RI" plus leftUid, so "WC" yields "RIWC".
        /// </summary>
        public BxPPSWorkCenterFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton) { }

		/// <summary>
		/// withCFLButton true passes 0 and false passes 1024. When bindToUDS is false, both aliases
		/// are null.
		/// </summary>
		public BxPPSWorkCenterFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loGridsWorkCenters, bindToUDS ? leftUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.CodeColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.NameColumn), null, 0.60, false)
		{
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
		}
        
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Starts as null and is filled by one of the two reads below.
            string transactionValue = null;
            // With no alias there is nothing to read, so the method throws with the item uid and
            // no form is opened.
            if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.Alias))
            {
                // A table name on the binding means the database data source; otherwise the value
                // comes from the user data source by alias.
                if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.TableName))
                    transactionValue = ContainerForm.GetDBDSValue(DataEntryAsEditText.DataBind.TableName, DataEntryAsEditText.DataBind.Alias);
                else
                    transactionValue = ContainerForm.GetUDSStringValue(DataEntryAsEditText.DataBind.Alias);
            } else
                throw new Exception(BxPPSLocalization.L.ItemIsNotBoundToDatasourceFormat(DataEntryItemUniqueID));
            // The code read above is handed to the work center form.
            App.ServiceManager.UIFactory.NewFrm_WorkCenter(transactionValue);

            // Base handling runs only after the form has been requested.
            base.OnLinkPressed(bubbleEvent);
        }

        public virtual void SetValuesForWorkCenter(BxPPSDataSets.BxPPSDataSet.WorkCenterRow wc)
        {
            // Code goes to the left item and Name to the right item.
            SetValues(wc.Code, wc.Name);
        }
    }
}
