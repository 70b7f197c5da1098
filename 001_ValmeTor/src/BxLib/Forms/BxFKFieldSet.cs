using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A field for a foreign key: the code (the labeled item's data entry item, with the linked
    /// arrow to the referenced object and a choose-from-list button unless FLAG_NOCHOOSEFROMLIST)
    /// and, beside it, the referenced object's name, which the user does not edit.
    /// </summary>
    public class BxFKFieldSet : BxLabeledItem
    {
        private readonly SAPbouiCOM.Item myRightItem;
        private readonly double myLeftRatio;

        /// <param name="leftRatio">The part of the entry width the code takes; the name gets the rest.</param>
        public BxFKFieldSet(BxApplication app, BxItemBox box, int position, string caption, string leftUid, string rightUid,
            BxFormItemTypes leftType, BxFormItemTypes rightType, uint flags, BxLinkedObject linkedObject,
            string leftDataSourceUID, string leftTable, BxDataType leftDataType, int leftLength,
            string rightDataSourceUID, string rightTable, BxDataType rightDataType, int rightLength,
            string lookAheadLabel, double leftRatio, bool oneLine)
            : base(app, box, position, caption, leftUid, leftType, flags, linkedObject, leftDataSourceUID, leftTable, leftDataType, leftLength, lookAheadLabel, oneLine)
        {
            myLeftRatio = leftRatio <= 0 || leftRatio >= 1 ? 0.5 : leftRatio;
            myRightItem = box.NewItem(rightUid, (BoFormItemTypes)rightType);
            myRightItem.Enabled = false;
            myRightItem.AffectsFormMode = false;
            if (rightDataSourceUID != null)
            {
                Form form = box.ContainerForm.SBOForm;
                bool exists = false;
                foreach (UserDataSource uds in form.DataSources.UserDataSources)
                    exists |= uds.UID == rightDataSourceUID;
                if (!exists)
                    form.DataSources.UserDataSources.Add(rightDataSourceUID, BoDataType.dt_SHORT_TEXT, rightLength > 0 ? rightLength : 254);
                ((EditText)myRightItem.Specific).DataBind.SetBound(true, "", rightDataSourceUID);
            }
        }

        /// <summary>A field set has a choose-from-list button unless the flags say otherwise.</summary>
        protected override bool HasChooseFromListButton(uint flags)
        {
            return (flags & FLAG_NOCHOOSEFROMLIST) == 0;
        }

        /// <summary>A field set links to its object whenever it has one.</summary>
        protected override bool HasLinkedButton(uint flags, BxLinkedObject linkedObject)
        {
            return linkedObject != BxLinkedObject.None || (flags & FLAG_LINKEDBUTTON) != 0;
        }

        public SAPbouiCOM.Item RightDataEntryItem { get { return myRightItem; } }

        public string RightValueAsString
        {
            get { return ((EditText)myRightItem.Specific).Value; }
            set { ((EditText)myRightItem.Specific).Value = value ?? ""; }
        }

        /// <summary>Shows a referenced object: its code and its name.</summary>
        public void SetValues(string code, string name)
        {
            ValueAsString = code;
            RightValueAsString = name;
        }

        /// <summary>Clears the name (the code no longer names an object).</summary>
        public virtual void EmptyRightDataEntryItem()
        {
            RightValueAsString = "";
        }

        protected internal override void Place(int left, int top, int labelWidth, int entryWidth)
        {
            int leftWidth = (int)(entryWidth * myLeftRatio);
            base.Place(left, top, labelWidth, leftWidth);
            SetBounds(myRightItem, left + labelWidth + leftWidth + 2, top, entryWidth - leftWidth - 2);
        }
    }
}
