/*
 * Lets the user pick the item properties a filter should use: a grid of property names with check
 * boxes, an ignore-properties check box, an And/Or link option and an exact-match check box. The
 * constructor passes the parameters object and the target edit text to the base as an array, which
 * PreInitialize unpacks. The constructor body then creates default parameters if none were set and
 * loads them into the controls. Pressing OK writes the controls back into that same parameters
 * object, puts a short summary into the edit text and closes the form.
 */
namespace ValmeTor.BxPPSForms
{
	using System;
	using System.Data;
	using System.Windows.Forms;
	using SAPbouiCOM;
	using BxLib;
	using global::ValmeTor.UISupport;
	using BxPPSLocalization;

	public class Frm_ItemProperties : BxPPSFormDA
	{
		public const string FORM_TYPE_CODE = "BXPITMPR";
		public const string UID_IGNORE_PROPERTIES = "BXIGNPRP";
		public const string UID_LINK = "BXLINK";
		public const string UID_EXACTLY_MATCH = "BXEXMAT";
		public const string UID_CLEAR_SELECTION = "BXCLRSEL";
		public const string UID_INVERT_SELECTION = "BXINVSEL";
		public const string UID_SELECT_ALL = "BXSELALL";
		public const string UID_BUTTON_OK = "BXPOK";
		protected EditText myItemPropertiesEditText;
		protected Grd_ItemProperties myGrdItemProps;
		protected ItemPropertiesParameters myItemPropPars;
		protected BxLabeledItem myIgnoreProperties;
		protected BxOptionButtonGroup myOptBtnGrp;
		protected BxLabeledItem myExactlyMatch;


		protected override bool UseBxFormPreferences { get { return true; } }
		public Frm_ItemProperties(ValmeTor app, ItemPropertiesParameters itemPropPars, EditText itemPropertiesEditText) : base(app, BxFormBorderStyle.Fixed, FORM_TYPE_CODE, L.ItemProperties, 450, 320, 1, null, new object[] { itemPropPars, itemPropertiesEditText })
		{
			// Both myItemPropPars and the edit text are set only by PreInitialize. A null
			// parameters object is replaced here with defaults built from the business layer's
			// property names.
			if (this.myItemPropPars == null)
				this.myItemPropPars = new ItemPropertiesParameters(this.App);

			InitFormValues(this.myItemPropPars);
			this.SBOForm.AutoManaged = false;
		}

		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);

			if (instanceParam != null)
			{
				var parms = (object[])instanceParam;
				this.myItemPropPars = (ItemPropertiesParameters)parms[0];
				this.myItemPropertiesEditText = (EditText)parms[1];
			}
		}

		public override void InitializeComponent()
		{
			base.InitializeComponent();

			var fp = new BxItemBox(App, this, false, true, 0.6, new BxLayoutConditions(1, true, 5, false));
			this.myIgnoreProperties = fp.AddLabeledCheckbox(L.IgnoreProperties, UID_IGNORE_PROPERTIES, UID_IGNORE_PROPERTIES);
			fp.AddLabel(L.Link, UID_LINK);
			this.myOptBtnGrp = new BxOptionButtonGroup(App, fp, 8, UID_LINK);
			this.myOptBtnGrp.Add(ItemPropertiesLinkEnum.Or.ToString(), L.Or);
			this.myOptBtnGrp.Add(ItemPropertiesLinkEnum.And.ToString(), L.And);
			this.myExactlyMatch = fp.AddLabeledCheckbox(L.ExactlyMatch, UID_EXACTLY_MATCH, UID_EXACTLY_MATCH);

			this.myGrdItemProps = new Grd_ItemProperties(this.App, fp, new BxLayoutConditions(1, true, 5, false), 10, this.myItemPropPars);
			
			var gbtn = new BxPushButtonGroup(App, fp, 3, HorizontalAlignment.Left);
			gbtn.Add(UID_CLEAR_SELECTION, L.ClearSelection);
			gbtn.Add(UID_INVERT_SELECTION, L.InvertSelection);
			gbtn.Add(UID_SELECT_ALL, L.SelectAll);

			this.AddButton(L.Ok, UID_BUTTON_OK);
			this.AddCancelButton();
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			// These defaults match the disabled state that SetValuesBasedOnIgnoreProperties gives
			// when ignore is checked: the selection buttons and both link options are off.
			this.myIgnoreProperties.Checked = true;
			this.myOptBtnGrp.Selected = ItemPropertiesLinkEnum.And.ToString();
			this.myExactlyMatch.Checked = false;
			this.SBOFormItems.Item(UID_CLEAR_SELECTION).Enabled = false;
			this.SBOFormItems.Item(UID_INVERT_SELECTION).Enabled = false;
			this.SBOFormItems.Item(UID_SELECT_ALL).Enabled = false;
			this.SBOFormItems.Item(ItemPropertiesLinkEnum.And.ToString()).Enabled = false;
			this.SBOFormItems.Item(ItemPropertiesLinkEnum.Or.ToString()).Enabled = false;
		}

		public void InitFormValues(ItemPropertiesParameters itemPropPars)
		{
			try
			{
				// The grid is filled before the check boxes are set. The enable state is
				// recomputed last, so it follows the loaded IgnoreProperties value, and UnFreeze
				// in finally releases the form even if filling throws.
				this.Freeze();
				this.myGrdItemProps.FillGrid(itemPropPars.DataTable);
				this.myIgnoreProperties.Checked = itemPropPars.IgnoreProperties;
				this.myExactlyMatch.Checked = itemPropPars.ExactlyMatch;
				this.myOptBtnGrp.Selected = itemPropPars.Link.ToString();

				this.SetValuesBasedOnIgnoreProperties();
			}
			finally
			{
				this.UnFreeze();
			}
		}

		/// <summary>
		/// One rule drives the layout. When ignore is checked, the grid's check column, exact
		/// match, the three selection buttons and both link options are disabled, and unchecking
		/// enables them all. The link option items are looked up by the enum member names used as
		/// their UIDs.
		/// </summary>
		private void SetValuesBasedOnIgnoreProperties()
		{
			bool ip = this.myIgnoreProperties.Checked;
			this.myGrdItemProps.Editable = !ip;
			this.myExactlyMatch.Enable = !ip;
			this.SBOFormItems.Item(UID_CLEAR_SELECTION).Enabled = !ip;
			this.SBOFormItems.Item(UID_INVERT_SELECTION).Enabled = !ip;
			this.SBOFormItems.Item(UID_SELECT_ALL).Enabled = !ip;
			this.SBOFormItems.Item(ItemPropertiesLinkEnum.And.ToString()).Enabled = !ip;
			this.SBOFormItems.Item(ItemPropertiesLinkEnum.Or.ToString()).Enabled = !ip;
		}

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// After the action, toggling ignore refreshes the enable state and the three buttons
			// change every row's check. Any pressed item then leaves the form in OK mode. The OK
			// button is handled before the action: it saves, updates the edit text and closes.
			if (!eventData.BeforeAction)
			{
				if (eventData.ItemUID == this.myIgnoreProperties.DataEntryItemUniqueID)
				{
					try
					{
						this.Freeze();
						this.SetValuesBasedOnIgnoreProperties();
					}
					finally
					{
						this.UnFreeze();
					}
				}
				else if (eventData.ItemUID == UID_CLEAR_SELECTION)
                {
					this.SetAllValue(false, false);
                }
                else if (eventData.ItemUID == UID_SELECT_ALL)
                {
					this.SetAllValue(true, false);
				}
                else if (eventData.ItemUID == UID_INVERT_SELECTION)
                {
					this.SetAllValue(false, true);
				}

				if (this.SBOForm.Mode != BoFormMode.fm_OK_MODE)
					this.SBOForm.Mode = BoFormMode.fm_OK_MODE;
			}
			else
			{
				if (eventData.ItemUID == UID_BUTTON_OK)
				{
					this.SetItemPropertiesParametersFromGrid();
					this.SetItemPropertiesEditText();
					this.Close();
				}

			}
		}

		private void SetItemPropertiesParametersFromGrid()
		{
			this.myItemPropPars.DataTable = this.myGrdItemProps.GetDataTable();
			this.myItemPropPars.IgnoreProperties = this.myIgnoreProperties.ValueAsBool;
			this.myItemPropPars.ExactlyMatch = this.myExactlyMatch.ValueAsBool;
			ItemPropertiesLinkEnum il;
			// If the selected value does not parse, il keeps the enum's zero value, which
			// SetItemPropertiesEditText shows as AND.
			Enum.TryParse<ItemPropertiesLinkEnum>(myOptBtnGrp.Selected, out il);
			this.myItemPropPars.Link = il;
		}

		public void SetItemPropertiesEditText()
		{
			string rs = null;
			if (this.myItemPropPars.IgnoreProperties)
				rs = L.Ignore;
			else
			{
				// Compute counts the rows whose check column is True. For example, 3 of 5 checked
				// with exact match and a nonzero link gives ExactlyMatch text, then "3", the
				// Properties text and the OR text in parentheses.
				int trueProperties = (int)this.myItemPropPars.DataTable.Compute("count(BXCPROP)", "BXCPROPC = True");
				if (trueProperties == 0)
				{
					rs = L.NoneOfTheProperties;
				}
				else
				{
					if (this.myItemPropPars.ExactlyMatch)
					{
						rs = L.ExactlyMatch + " ";
					}

					// rs is still null when exact match is off, and C# concatenation treats that
					// null as empty. A link value of 0 shows AND_, any other value OR_.
					rs += trueProperties.ToString() + " " + L.Properties + " (" + ((int)this.myItemPropPars.Link == 0 ? L.AND_ : L.OR_ ) + ")";
				}
			}

			this.myItemPropertiesEditText.Value = rs;
		}

        /// <summary>
        /// invert takes precedence over value: (false, false) clears every row, (true, false)
        /// checks every row, and (false, true) flips each row's current check.
        /// </summary>
        private void SetAllValue(bool value, bool invert)
        {
            try
            {
                this.Freeze();
                int rows = ((BxMultiRowUIItem)myGrdItemProps).RowCount;
                for (int i = 0; i < rows; i++)
				{
					myGrdItemProps.SetValueBool(Grd_ItemProperties.UID_COL_PROPERTY_CHECKED, i
						, invert ? !myGrdItemProps.GetValueBool(Grd_ItemProperties.UID_COL_PROPERTY_CHECKED, i) : value);
                }
            }
            finally
            {
                this.UnFreeze();
            }
        }
    }
}
