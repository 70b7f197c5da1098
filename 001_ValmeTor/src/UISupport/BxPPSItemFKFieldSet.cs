/*
 * A foreign-key field pair for an item: the item code is on the left and the item name on the
 * right. Both are linked to the Items object, with a choose-from-list on ItemCode and lengths
 * taken from the item data set's columns. SetValuesForItem writes the code and name, then notifies
 * the container form. When the pair is flagged as an operation, the link arrow opens the
 * manufacturing operation form instead of the standard item link.
 */
using System;

using BxLibCore;
using BxLib;
using BxPPSDataSets;
using BxPPSLocalization;

using SAPbouiCOM;


namespace ValmeTor.UISupport
{
    public class BxPPSItemFKFieldSet :
        BxFKFieldSet
    {
        protected BxPPSItemFKFieldSetContainer myContainerForm;

        protected bool myIsOperation;
        public bool IsOperation
        {
            get
            {
                return myIsOperation;
            }
        }

        protected bool myIsBoundToUDS;
        public bool IsBoundToUDS
        {
            get
            {
                return myIsBoundToUDS;
            }
        }

        protected bool myIsMandatory;
        public bool IsMandatory
        {
            get
            {
                return myIsMandatory;
            }
        }

        public ValmeTor App
        {
            get
            {
                return (ValmeTor)base.App;
            }
        }

        /// <summary>
        /// When no right UID is given, it is "RI" + leftUid. For example, "Itm" gives "RIItm".
        /// </summary>
        public BxPPSItemFKFieldSet(ValmeTor app, BxPPSItemFKFieldSetContainer containerForm,
            BxItemBox box, string leftUid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation)
            :
            this(app, containerForm, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory,
            withCFLButton, isOperation)
        {
        }

        /// <summary>
        /// Both item-type ternaries yield edit, so withCFLButton only decides whether the data
        /// entry field is read-only (it is read-only without the button). With bindToUDS, each
        /// field uses a user data source named after its own UID.
        /// </summary>
        public BxPPSItemFKFieldSet(ValmeTor app, BxPPSItemFKFieldSetContainer containerForm,
            BxItemBox box, string leftUid, string rightUid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation)
            :
            base(app, box, 0, caption,
            leftUid, rightUid,
            withCFLButton ? BxFormItemTypes.edit : BxFormItemTypes.edit,
            withCFLButton ? BxFormItemTypes.edit : BxFormItemTypes.edit,
            withCFLButton ? (uint)0 : (uint)BxFlags.DataEntryReadOnly,
            BxLinkedObject.Items,
            bindToUDS ? leftUid : null, null,
            BxDataType.Alpha_String,
            BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.ItemCodeSBOColumn),
            bindToUDS ? rightUid : null, null,
            BxDataType.Alpha_String,
            BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.ItemNameSBOColumn),
            null,
            0.6, false)
        {
            myContainerForm = containerForm;

            // Only OnLinkPressed reads this flag; layout and binding are the same either way.
            myIsOperation = isOperation;
            myIsBoundToUDS = bindToUDS;
            myIsMandatory = isMandatory;

            AddChooseFromList(ContainerForm, (int)SAPbouiCOM.BoLinkedObject.lf_Items, "ItemCode");
        }

        public virtual void SetValuesForItem(BxPPSDataSet.ItemsRow item)
        {
            SetValues(item.ItemCodeSBO, item.ItemNameSBO);
            // The fields are written first, so the container's handler reads the updated code and
            // name.
            myContainerForm.OnItemFKFieldSetValueChanged(this, item);
        }

        /// <summary>
        /// In operation mode, the ID is read from the data source behind the entry field rather
        /// than from the field's text. A set TableName means a DB data source, where TableName and
        /// Alias name the column. Otherwise, Alias names a user data source.
        /// </summary>
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            if (myIsOperation)
            {
                string bxid = null;

                if (!BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.Alias))
                {
                    if (!BxCoreUtility.IsEmpty(DataEntryAsEditText.DataBind.TableName))
                    {
                        bxid = ContainerForm.GetDBDSValue(DataEntryAsEditText.DataBind.TableName,
                            DataEntryAsEditText.DataBind.Alias);
                    }
                    else
                    {
                        bxid = ContainerForm.GetUDSStringValue(DataEntryAsEditText.DataBind.Alias);
                    }
                }
                else
                {
                    // An entry field with no bound alias has no source to read an ID from, so
                    // pressing the link fails with a message naming the field's UID.
                    throw new Exception(BxPPSLocalization.L.ItemIsNotBoundToDatasourceFormat(this.DataEntryItemUniqueID));
                }

                App.ServiceManager.UIFactory.NewFrm_ManufacturingOperation(bxid);

                // Setting bubbleEvent.Value to false stops the standard link handling, so only the
                // operation form opens.
                bubbleEvent.Value = false;
            }
            else
            {
                base.OnLinkPressed(bubbleEvent);
            }
        }
    }
}
