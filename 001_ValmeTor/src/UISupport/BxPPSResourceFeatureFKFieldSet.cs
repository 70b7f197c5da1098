/*
 * Builds a resource feature code/name field pair that also tracks a separate resource-type
 * control. The constructor sizes both edit texts from the ResourceFeature code and name columns
 * and binds them to user data sources only on request. ResourceType reads the type control each
 * time, and ResourceFeatureTable switches on it to return the feature table for work centers,
 * employees, tools or constraints. OnLinkPressed does not depend on the type: it reads the bound
 * code and opens the resource feature form with it. SetValuesForResourceFeature copies code and
 * name from a ResourceFeatureRow.
 */
using System;

using BxLib;

using ValmeTor;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    public class BxPPSResourceFeatureFKFieldSet : BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;
        /// <summary>
        /// Either a BxLabeledItem, read as an integer, or a BxOptionButtonGroup, read as its
        /// selected string. Any other type yields 0 from ResourceType.
        /// </summary>
        protected BxUIComponent myResourceTypeItem;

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
        /// Right-hand uid is "RI" plus leftUid, so "FT" becomes "RIFT".
        /// </summary>
        public BxPPSResourceFeatureFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : this(app, box, resourceTypeItem, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton) { }

		/// <summary>
		/// withCFLButton true passes 0 and false passes 1024. With bindToUDS false, null aliases
		/// leave both items unbound.
		/// </summary>
		public BxPPSResourceFeatureFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loGridsResourceFeatures, bindToUDS ? leftUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.CodeColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.NameColumn), null, 0.60, false)
		{
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
			myResourceTypeItem = resourceTypeItem;
		}

        /// <summary>
        /// Re-read on every access, so it follows the control's current selection.
        /// </summary>
        public virtual BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get
			{
				if (myResourceTypeItem is BxLabeledItem)
					return BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToEnum(((BxLabeledItem)myResourceTypeItem).ValueAsInt);
				else if (myResourceTypeItem is BxOptionButtonGroup)
					return BxPPSDataSets.BxPPSDataSet.GetResourceTypeEnumFromString(((BxOptionButtonGroup)myResourceTypeItem).Selected);
				// Fallback for unrecognised control types. ResourceFeatureTable throws for it
				// unless this zero value is one of its cases.
				return 0;
			}
		}

        /// <summary>
        /// Each read evaluates ResourceType and calls the matching factory anew, so a new result is
        /// fetched on every access.
        /// </summary>
        public virtual BxPPSDataSets.BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureTable
		{
			get
			{
				switch(ResourceType)
				{
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtWorkCenter: return BxPPSDataSets.BxPPSDataSet.Me.NewWorkCenterFeaturesDataTable();
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtEmployee: return BxPPSDataSets.BxPPSDataSet.Me.NewEmployeeFeaturesDataTable();
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtTool: return BxPPSDataSets.BxPPSDataSet.Me.NewToolFeaturesDataTable();
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtConstraint: return BxPPSDataSets.BxPPSDataSet.Me.NewConstraintFeaturesDataTable();
					// Any value outside the four handled kinds raises an exception naming that
					// value.
					default: throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceType.ToString()));
				}
			}
		}
        
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Starts as null and is filled by one of the two reads below.
            string transactionValue = null;
            // Throws with the item uid when the code item has no alias, before any form is opened.
            if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.Alias))
            {
                // A bound table name selects the database data source; otherwise the user data
                // source is read by alias.
                if (!BxLibCore.BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.TableName))
                    transactionValue = ContainerForm.GetDBDSValue(DataEntryAsEditText.DataBind.TableName, DataEntryAsEditText.DataBind.Alias);
                else
                    transactionValue = ContainerForm.GetUDSStringValue(DataEntryAsEditText.DataBind.Alias);
            } else
                throw new Exception(BxPPSLocalization.L.ItemIsNotBoundToDatasourceFormat(DataEntryItemUniqueID));
            // The same form is opened for every resource type; only the code read above is passed.
            App.ServiceManager.UIFactory.NewFrm_ResourceFeature(transactionValue);

            // Base handling runs after the feature form has been requested.
            base.OnLinkPressed(bubbleEvent);
        }

        public virtual void SetValuesForResourceFeature(BxPPSDataSets.BxPPSDataSet.ResourceFeatureRow feat)
        {
            SetValues(feat.Code, feat.Name);
        }
    }
}
