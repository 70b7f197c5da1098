/*
 * Holds the item-property filter settings exchanged with the item-properties form: a table of
 * property names with checked flags, plus the ignore, exact-match and link options. One
 * constructor takes explicit values. The other loads property names from the business layer and
 * starts with none checked, properties ignored, no exact match and the And link.
 */
namespace ValmeTor.BxPPSForms
{
	using System.Data;
	using System.Collections.Generic;

	public class ItemPropertiesParameters
	{
		private DataTable myDataTable;
		private bool myIgnoreProperties;
		private bool myExactlyMatch;
		private ItemPropertiesLinkEnum myLink;

		public ItemPropertiesParameters(DataTable dataTable, bool ignoreProperties, bool exactlyMatch, ItemPropertiesLinkEnum link)
		{
			this.InitValues(dataTable, ignoreProperties, exactlyMatch, link);
		}

		private void InitValues(DataTable dataTable, bool ignoreProperties, bool exactlyMatch, ItemPropertiesLinkEnum link)
		{
			this.myDataTable = dataTable;
			this.myIgnoreProperties = ignoreProperties;
			this.myExactlyMatch = exactlyMatch;
			this.myLink = link;
		}

		public ItemPropertiesParameters(ValmeTor app)
		{
			List<string> pNames = app.BLLModulesManager.GetBLLModule().ItemProperties_GetNames();
			DataTable dt = ItemPropertiesParameters.CreateDataTableSchema();
			// Each name becomes one row with an unchecked flag, in the order the business layer
			// returns the names.
			foreach (string colName in pNames)
				dt.Rows.Add(new object[] { colName, false });

			this.InitValues(dt, true, false, ItemPropertiesLinkEnum.And);
		}

		/// <summary>
		/// The column names equal the grid's UIDs, with string and bool types. The grid code and
		/// the "BXCPROPC = True" filter in the form depend on these names and types.
		/// </summary>
		public static DataTable CreateDataTableSchema()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add(Grd_ItemProperties.UID_COL_PROPERTY, "".GetType());
			dt.Columns.Add(Grd_ItemProperties.UID_COL_PROPERTY_CHECKED, false.GetType());
			return dt;
		}

		/// <summary>
		/// Plain accessors with no copying. The form's OK handler replaces DataTable with a new
		/// table, so anyone holding the old reference keeps the old values.
		/// </summary>
		public DataTable DataTable { get { return this.myDataTable; } set { this.myDataTable = value; } }
		public bool IgnoreProperties { get { return this.myIgnoreProperties; } set { this.myIgnoreProperties = value; } }
		public bool ExactlyMatch { get { return this.myExactlyMatch; } set { this.myExactlyMatch = value; } }
		public ItemPropertiesLinkEnum Link { get { return this.myLink; } set { this.myLink = value; } }
	}
}
