/*
 * Builds a feature code/name field pair backed by the ResourceFeature columns and the resource
 * features link type. The constructor sizes both edit texts from the ResourceFeature code and name
 * columns and binds them to user data sources only on request. Unlike the resource feature field
 * set, it has no resource-type control. OnLinkPressed resolves the bound code, opens the resource
 * feature form with it, and then lets the base class handle the event. SetValuesForResourceFeature
 * fills the pair from a ResourceFeatureRow.
 */
using System;
using BxLib;
using ValmeTor;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    public class BxPPSWorkCenterFeatureFKFieldSet : BxFKFieldSet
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
        /// Derives the right-hand uid as "RI" plus leftUid, so "WF" gives "RIWF".
        /// </summary>
        public BxPPSWorkCenterFeatureFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton) { }

		/// <summary>
		/// withCFLButton true passes 0 and false passes 1024. With bindToUDS false, both items are
		/// left without a user data source alias.
		/// </summary>
		public BxPPSWorkCenterFeatureFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loGridsResourceFeatures, bindToUDS ? leftUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.CodeColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.NameColumn), null, 0.60, false)
		{
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
		}
        
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Starts as null and is filled by one of the two reads below.
            string transactionValue = null;
            // An unbound code item throws with its uid before any form is opened.
            if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.Alias))
            {
                // A table name on the binding selects the database data source; otherwise the user
                // data source is read by alias.
                if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.TableName))
                    transactionValue = ContainerForm.GetDBDSValue(DataEntryAsEditText.DataBind.TableName, DataEntryAsEditText.DataBind.Alias);
                else
                    transactionValue = ContainerForm.GetUDSStringValue(DataEntryAsEditText.DataBind.Alias);
            }
            else
                throw new Exception(BxPPSLocalization.L.ItemIsNotBoundToDatasourceFormat(DataEntryItemUniqueID));
            // The code read above is passed to the resource feature form.
            App.ServiceManager.UIFactory.NewFrm_ResourceFeature(transactionValue);
            // Base handling follows the form request, so the base sees the event only after the
            // form was requested.
            base.OnLinkPressed(bubbleEvent);
        }

        public virtual void SetValuesForResourceFeature(BxPPSDataSets.BxPPSDataSet.ResourceFeatureRow feat)
        {
            // Writes Code to the left item and Name to the right item.
            SetValues(feat.Code, feat.Name);
        }
    }
}
