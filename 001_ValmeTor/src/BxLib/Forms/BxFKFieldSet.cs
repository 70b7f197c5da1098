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
        private readonly SAPbouiCOM.Item mySeriesItem;

        /// <summary>
        /// A field set for the number of a document: besides the number (left) and the description
        /// (right) a combo box offers the numbering series of the object type (NNM1), so a
        /// number is taken in its series.
        /// </summary>
        public BxFKFieldSet(BxApplication app, BxItemBox box, int position, string caption, string leftUid, string rightUid,
            BxFormItemTypes leftType, BxFormItemTypes rightType, uint flags, BxLinkedObject linkedObject,
            string leftDataSourceUID, string leftTable, BxDataType leftDataType, int leftLength,
            string rightDataSourceUID, string rightTable, BxDataType rightDataType, int rightLength,
            string lookAheadLabel, double leftRatio, bool oneLine, bool rightEditable, SAPbobsCOM.BoObjectTypes seriesObjectType, bool withSeriesComboBox)
            : this(app, box, position, caption, leftUid, rightUid, leftType, rightType, flags, linkedObject, leftDataSourceUID, leftTable, leftDataType, leftLength,
                rightDataSourceUID, rightTable, rightDataType, rightLength, lookAheadLabel, leftRatio, oneLine)
        {
            myRightItem.Enabled = rightEditable;
            if (!withSeriesComboBox)
                return;
            mySeriesItem = box.NewItem("S" + leftUid, BoFormItemTypes.it_COMBO_BOX);
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(app.DBConnectionParams, true))
            {
                System.Data.DataTable series = tx.Query("SELECT \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" = @o ORDER BY \"Series\"",
                    "@o", ((int)seriesObjectType).ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (!box.ContainerForm.CreatedFromSRFFile)
                    foreach (System.Data.DataRow r in series.Rows)
                        SeriesComboBox.ValidValues.Add(System.Convert.ToString(r["Series"], System.Globalization.CultureInfo.InvariantCulture),
                            System.Convert.ToString(r["SeriesName"], System.Globalization.CultureInfo.InvariantCulture));
                // Like the client's own documents, the field opens on the object's default series (ONNM).
                System.Data.DataTable dflt = tx.Query("SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @o",
                    "@o", ((int)seriesObjectType).ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (dflt.Rows.Count > 0 && !(dflt.Rows[0][0] is System.DBNull))
                    SeriesComboBox.Select(System.Convert.ToString(dflt.Rows[0][0], System.Globalization.CultureInfo.InvariantCulture), BoSearchKey.psk_ByValue);
                tx.Commit();
            }
        }

        /// <summary>The numbering series of the document (null when the field set has none).</summary>
        public SAPbouiCOM.ComboBox SeriesComboBox { get { return mySeriesItem == null ? null : (SAPbouiCOM.ComboBox)mySeriesItem.Specific; } }

        /// <summary>The host choose-from-list of the description (right) field.</summary>
        public BxChooseFromListUI CFL2 { get; private set; }

        /// <summary>Attaches the choose-from-list to the code field and a second one of the same objects to the description field (CFL2).</summary>
        public new BxChooseFromListUI AddChooseFromList(BxFormUI form, int objectType, string alias, SAPbouiCOM.Conditions conditions = null)
        {
            BxChooseFromListUI cfl = base.AddChooseFromList(form, objectType, alias, conditions);
            ChooseFromListCreationParams cp = (ChooseFromListCreationParams)App.SBOApplication.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            cp.UniqueID = "CFL" + myRightItem.UniqueID;
            cp.ObjectType = objectType.ToString(System.Globalization.CultureInfo.InvariantCulture);
            cp.MultiSelection = false;
            CFL2 = new BxChooseFromListUI(form.SBOForm.ChooseFromLists.Add(cp));
            if (conditions != null)
                CFL2.SBOChooseFromList.SetConditions(conditions);
            if (myRightItem.Specific is EditText)
                ((EditText)myRightItem.Specific).ChooseFromListUID = CFL2.ID;
            return cfl;
        }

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
        public string RightDataEntryItemUniqueID { get { return myRightItem.UniqueID; } }

        /// <summary>The right field read as a time of day (null time when empty or no time).</summary>
        public BxLibCore.BxTime RightValueAsTime
        {
            get { return BxLibCore.BxCoreUtility.TimeParse(RightValueAsString); }
            set { RightValueAsString = value == null || value.IsNull() ? "" : value.SBOInternalFormat; }
        }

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

        /// <summary>Shows a referenced document: its number, its description and its numbering series.</summary>
        public void SetValues(string code, string name, int series)
        {
            SetValues(code, name);
            if (SeriesComboBox != null)
                SeriesComboBox.Select(series.ToString(System.Globalization.CultureInfo.InvariantCulture), BoSearchKey.psk_ByValue);
        }

        /// <summary>Clears the name (the code no longer names an object).</summary>
        public virtual void EmptyRightDataEntryItem()
        {
            RightValueAsString = "";
        }

        protected internal override void Place(int left, int top, int labelWidth, int entryWidth)
        {
            int leftWidth = (int)(entryWidth * myLeftRatio);
            if (mySeriesItem != null)
            {
                // the series before the number, in the first third of the number's width
                int seriesWidth = leftWidth / 3;
                base.Place(left, top, labelWidth, leftWidth);
                SetBounds(mySeriesItem, left + labelWidth, top, seriesWidth - 2);
                SetBounds(DataEntryItem, left + labelWidth + seriesWidth, top, leftWidth - seriesWidth);
            }
            else
                base.Place(left, top, labelWidth, leftWidth);
            SetBounds(myRightItem, left + labelWidth + leftWidth + 2, top, entryWidth - leftWidth - 2);
        }
    }
}
