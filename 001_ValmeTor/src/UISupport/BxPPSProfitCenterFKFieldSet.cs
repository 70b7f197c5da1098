/*
 * Builds a profit center code/name field pair whose link arrow hands the current code to another
 * screen. The constructor configures the base field set with two edit texts and optional user data
 * source binding. Their lengths are taken from dataset columns. OnLinkPressed reads the bound
 * value and stores it on the service manager's PostOffice. It then activates menu item "1793" and
 * finally lets the base class handle the event. SetValuesForProfitCenter copies the code and name
 * from a ProfitCenterRow into the two fields.
 */
using System;
using BxLib;
using ValmeTor;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    public class BxPPSProfitCenterFKFieldSet: BxFKFieldSet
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
        /// The right-hand uid is "RI" plus leftUid; for example, "PC" becomes "RIPC".
        /// </summary>
        public BxPPSProfitCenterFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton) { }

		/// <summary>
		/// With bindToUDS false, null aliases leave both items unbound. OnLinkPressed then finds no
		/// alias and throws when the link is pressed.
		/// </summary>
		public BxPPSProfitCenterFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loAdmin, bindToUDS ? leftUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ReasonCodes.CodeColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ReasonCodes.NameColumn), null, 0.60, false)
		{
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
		}
        
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Starts as null and is filled only by one of the two reads below.
            string transactionValue = null;
            // An empty alias means there is nothing to read, so the method throws with the item's
            // uid before any shared state is touched.
            if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.Alias))
            {
                // A bound table name selects the database data source; otherwise the alias is read
                // as a user data source.
                if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.TableName))
                    transactionValue = ContainerForm.GetDBDSValue(DataEntryAsEditText.DataBind.TableName, DataEntryAsEditText.DataBind.Alias);
                else
                    transactionValue = ContainerForm.GetUDSStringValue(DataEntryAsEditText.DataBind.Alias);
            }
            else
                throw new Exception(BxPPSLocalization.L.ItemIsNotBoundToDatasourceFormat(DataEntryItemUniqueID));
            // Stored before the menu item is activated, so the new value is already on PostOffice
            // when the activation runs. If the order were swapped, the activation would see
            // whatever value was stored before.
            App.ServiceManager.PostOffice.PrC_ProfitCenterToDisplayWhenPrCFormOpened = transactionValue;
            App.ActivateMenuItem("1793");
            
            // Base handling runs last, after the value has been handed over and the menu item
            // activated.
            base.OnLinkPressed(bubbleEvent);
        }

        public virtual void SetValuesForProfitCenter(BxPPSDataSets.BxPPSDataSet.ProfitCenterRow row)
        {
            // Sets the code first and the name second, matching the left and right items.
            SetValues(row.PrcCodeSBO, row.PrcNameSBO);
        }
    }
}
