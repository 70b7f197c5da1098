/*
 * A two-column grid of property names and their checked flags, used by the item-properties form.
 * Both columns start read-only, and the Editable setter unlocks only the check column. FillGrid
 * and GetDataTable convert between the grid and a table with the ItemPropertiesParameters schema.
 * The column UIDs also serve as that table's column names.
 */
namespace ValmeTor.BxPPSForms
{
	using System.Data;
	using BxLib;
	using global::ValmeTor.UISupport;
	using BxPPSLocalization;
	using SAPbouiCOM;
	using DataTable = System.Data.DataTable;

	public class Grd_ItemProperties : BxPPSGridDA
	{
		public const string UID_GRID = "BXPITPRG";
		public const string UID_COL_PROPERTY = "BXCPROP";
		public const string UID_COL_PROPERTY_CHECKED = "BXCPROPC";

		protected BxGridColumn myColProp;
		protected BxGridColumn myColPropCheck;

		public Grd_ItemProperties(ValmeTor app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows, ItemPropertiesParameters itemPropPars) : base(app, parent, layoutConditions, UID_GRID, rows, false, itemPropPars)
		{
		}

		public override void InitializeComponent()
		{
			base.InitializeComponent();

			BxGridColumn col;
			this.myColProp = col = base.AddColumn(L.Property, UID_COL_PROPERTY, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 254);
			col.Editable = false;
			this.myColPropCheck = col = base.AddColumn(L.Check, UID_COL_PROPERTY_CHECKED, BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1);
			col.Editable = false;
		}

		/// <summary>
		/// Sets the editable property of the grid 
		/// </summary>
		public bool Editable
		{
			set
			{
				// Any error from setting the column's Editable is swallowed. The finally block
				// still unfreezes the container form.
				try
				{
					this.ContainerForm.Freeze();
					try
					{
						this.myColPropCheck.Editable = value;
					}
					catch { }
				}
				finally
				{
					this.ContainerForm.UnFreeze();
				}
			}
		}

		public void FillGrid(DataTable dt)
		{
			try
			{
				this.ContainerForm.Freeze();
				// Rows are read by position: item 0 is the name and item 1 must be a bool, or the
				// cast throws. Rows are appended, one per table row.
				int nr = dt.Rows.Count;
				this.AppendRows(nr);
				for (int i = 0; i < nr; i++)
				{
					this.SetValueString(UID_COL_PROPERTY, i, dt.Rows[i].ItemArray[0].ToString());
					this.SetValueBool(UID_COL_PROPERTY_CHECKED, i, (bool)dt.Rows[i].ItemArray[1]);
				}
			}
			finally
			{
				this.ContainerForm.UnFreeze();
			}
		}

		public DataTable GetDataTable()
		{
			DataTable dt = ItemPropertiesParameters.CreateDataTableSchema();
			// A new table is built from the grid's current rows, so the caller gets a fresh
			// object, not the one passed to FillGrid.
			int nr = AsGridRows.Count;
			for (int i = 0; i < nr; i++)
			{
				DataRow row = dt.NewRow();
				row[UID_COL_PROPERTY] = GetValueString(UID_COL_PROPERTY, i);
				row[UID_COL_PROPERTY_CHECKED] = GetValueBool(UID_COL_PROPERTY_CHECKED, i);
				dt.Rows.Add(row);
			}
			return dt;
		}
	}
}
