/*
 * Builds a resource code/name field pair whose kind of resource depends on a separate
 * resource-type control on the same form. ResourceType reads that control on each access.
 * ResourceTable and OnLinkPressed both switch on that value to choose among work center, employee,
 * tool and constraint. ResourceTable returns a data table, while OnLinkPressed opens a form. The
 * field lengths, however, always come from the work center code and name columns. Any other type
 * value makes either member throw. SetValuesForResource accepts any row exposing a code and a name
 * through IResourceRow.
 */
using System;

using BxLib;

using ValmeTor;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    public class BxPPSResourceFKFieldSet : BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;
        /// <summary>
        /// The control that decides the resource kind. Only BxLabeledItem, read as an integer, and
        /// BxOptionButtonGroup, read as its selected string, are understood; any other type makes
        /// ResourceType return 0.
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
        /// Prefixes "RI" to form the right-hand uid, so "RES" gives "RIRES".
        /// </summary>
        public BxPPSResourceFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : this(app, box, resourceTypeItem, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton) { }

		/// <summary>
		/// Lengths are always taken from the WorkCenter columns, whatever type is selected later.
		/// With bindToUDS false, both aliases are null.
		/// </summary>
		public BxPPSResourceFKFieldSet(global::ValmeTor.ValmeTor app, BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) : base(app, box, 0, caption, leftUid, rightUid, BxFormItemTypes.ifEditText, BxFormItemTypes.ifEditText, withCFLButton ? (uint)0 : (uint)1024, BxLinkedObject.loGridsWorkCenters, bindToUDS ? leftUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.CodeColumn), bindToUDS ? rightUid : null, null, BxDataType.dtAlphanumeric, BxLibCore.BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.NameColumn), null, 0.60, false)
		{
			myIsBoundToUDS = bindToUDS;
			myIsMandatory = isMandatory;
			myResourceTypeItem = resourceTypeItem;
		}

        /// <summary>
        /// Not cached. Each read consults the control again, so the result follows what the user
        /// has currently selected.
        /// </summary>
        public virtual BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get
			{
				if (myResourceTypeItem is BxLabeledItem)
					return BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToEnum(((BxLabeledItem)myResourceTypeItem).ValueAsInt);
				else if (myResourceTypeItem is BxOptionButtonGroup)
					return BxPPSDataSets.BxPPSDataSet.GetResourceTypeEnumFromString(((BxOptionButtonGroup)myResourceTypeItem).Selected);
				// Returns the enum's zero value. The switches below throw for it unless it equals
				// one of their four cases.
				return 0;
			}
		}

        /// <summary>
        /// Each read re-evaluates ResourceType and calls the matching factory again, so repeated
        /// reads do not share one table.
        /// </summary>
        public virtual BxPPSDataSets.BxPPSDataSet.IResourceDataTable ResourceTable
		{
			get
			{
				switch(ResourceType)
				{
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtWorkCenter: return BxPPSDataSets.BxPPSDataSet.Me.NewWorkCenterDataTable();
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtEmployee: return BxPPSDataSets.BxPPSDataSet.Me.NewEmpResourceDataTable();
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtTool: return BxPPSDataSets.BxPPSDataSet.Me.NewToolDataTable();
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtConstraint: return BxPPSDataSets.BxPPSDataSet.Me.NewConstraintDataTable();
					// Any value other than the four handled kinds, including the fallback 0 above
					// if it is not one of them, raises an exception naming that value.
					default: throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceType.ToString()));
				}
			}
		}
        
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Starts as null and is filled by one of the two reads below.
            string transactionValue = null;
            // Without an alias there is nothing to read, so the method throws with the item uid
            // before looking at the resource type.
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

            // ResourceType is read again at click time, so the form opened follows the type
            // selected now. The code read above is passed to that form.
            switch(ResourceType)
			{
				case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtWorkCenter:
		            App.ServiceManager.UIFactory.NewFrm_WorkCenter(transactionValue);
		            break;
				case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtEmployee:
                    App.ServiceManager.UIFactory.NewFrm_EmpResource(transactionValue);
		            break;
				case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtTool:
					App.ServiceManager.UIFactory.NewFrm_Tool(transactionValue);
		            break;
				case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.rtConstraint:
                    App.ServiceManager.UIFactory.NewFrm_Constraint(transactionValue);
                    break;
                default:
                    // Throws before base handling, so the base never sees an event with an
                    // unhandled type.
                    throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceType.ToString()));
            }

            // Reached only after one of the four forms was requested.
            base.OnLinkPressed(bubbleEvent);
        }

        public virtual void SetValuesForResource(BxPPSDataSets.BxPPSDataSet.IResourceRow res)
        {
            // Works for all four resource kinds, because only the shared Code and Name members of
            // the interface are used.
            SetValues(res.Code, res.Name);
        }
    }
}
