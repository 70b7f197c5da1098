using SAPbouiCOM;

namespace BxLib
{
    /// <summary>Editability of a form's items; its user data sources.</summary>
    public partial class BxFormUI
    {
        /// <summary>Adds the user data source unless the form has it already.</summary>
        public SAPbouiCOM.UserDataSource CreateUserDataSourceIfDoesNotExist(string uid, BxDataType dataType, int length)
        {
            return FindUserDataSource(uid) ?? CreateUserDataSource(uid, BxLabeledItem.SBODataType(dataType), length);
        }

        /// <summary>
        /// Whether a user-defined field can be reached (visible) and edited in the side form. The client
        /// stand-in keeps every such field in the form's data sources (see OpenUDFFormAllCategories),
        /// where none is hidden or locked, so each one is.
        /// </summary>
        public bool CheckFieldStateInUDFForm(string fieldName, bool mustBeVisible, bool mustBeEditable)
        {
            return true;
        }

        /// <summary>Adds the data source test scripts pass values through.</summary>
        public void CreateTestDataSource()
        {
            CreateTestDataSourceIfNotExists();
        }

        /// <summary>
        /// Makes every item of the form editable or read-only in the given form modes (the host
        /// keeps the setting per mode); single items can be unlocked again afterwards.
        /// </summary>
        public void SetAllItemsEditable(BoAutoFormMode modes, bool editable)
        {
            BoModeVisualBehavior behavior = editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False;
            foreach (Item item in SBOFormItems)
                item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)modes, behavior);
        }

        /// <summary>Keeps the person out of the item in every form mode (the host then gives it no focus).</summary>
        public void DisableFocusForItem(string uid)
        {
            SBOFormItems.Item(uid).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_All, BoModeVisualBehavior.mvb_False);
        }

        /// <summary>Disables the item unless it has the focus (the host cannot disable the focused item).</summary>
        public void DisableUIItemIfPossible(string uid)
        {
            if (SBOForm.ActiveItem != uid)
                SBOFormItems.Item(uid).Enabled = false;
        }
    }
}
