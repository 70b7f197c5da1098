/*
 * This form implements a Choose From List form.
 * It contains a grid with the columns "Code" and "Name" of the available Material Cutting Calculator Price Schemas.
 * The caller prepares a DataTable containing the Codes and names of the Material Cutting Calculator Price Schemas and passes it as parameter to
 * the form constructor.
 * When the user performs a double click in a row of the grid, the form triggers an event with the selected row Code value.
 */


using BxLib;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Choose From List of price schemas; the selection returns the schema Code.
	/// </summary>
	public class CFL_MaCCPriceSchemas : BxCFLFormBase
	{
		#region Constants
		public const string FORM_TYPE_CODE = "BXPMCCPSL";
		#endregion Constants
		
		#region Properties
		/// <summary>
		/// The value handed back to the caller when a row is chosen.
		/// </summary>
		public override System.Data.DataColumn ReturnColumn
		{
			get { return BxPPSDataSet.Me.MaCCPriceSchema.CodeColumn; }
		}
		protected override System.Data.DataColumn[] myColumns
		{
			get {return new System.Data.DataColumn[] {BxPPSDataSet.Me.MaCCPriceSchema.CodeColumn,
														BxPPSDataSet.Me.MaCCPriceSchema.NameColumn};}
		}
		#endregion Properties
		
		#region Constructors
		/// <summary>
		/// Calls the Material Cutting Calculator Price Schemas CFL form and obtains its query from the default query.
		/// </summary>
		/// <param name="app">Reference to the current application instance.</param>
		/// <param name="context">Context of this call, that will be returned when an item is selected.</param>
		public CFL_MaCCPriceSchemas(BxApplication app, BxCFLContextBase context) : this(app, context, null)
		{}
		/// <summary>
		/// Calls the Material Cutting Calculator Price Schemas CFL form and uses the list provided as parameter.
		/// </summary>
		/// <param name="app">Reference to the current application instance.</param>
		/// <param name="context">Context of this call, that will be returned when an item is selected.</param>
		/// <param name="table">List of Material Cutting Calculator Price Schemas. Setting this list avoids the form to make its own query.</param>
		public CFL_MaCCPriceSchemas(BxApplication app, BxCFLContextBase context, BxPPSDataSet.MaCCPriceSchemaDataTable table) 
			: base(app, context, FORM_TYPE_CODE, L.MaCCListOfPriceSchemas, null, new BxCFLFormParamsBase(null, null, table)) //form params are only init to reformat and apply translation ot text
		{}
		#endregion Constructors
		
		#region RenderForm
		/// <summary>
		/// Loads every price schema with all properties, then copies them into a fresh typed table.
		/// </summary>
		protected override System.Data.DataTable GetDataTable()
		{
			//Execute Query
			BxPPSDataSet.MaCCPriceSchemaDataTable table = BxPPSDataSet.Me.NewMaCCPriceSchemaDataTable();
			BxPPSDataObjectSet.MaCCPriceSchemaObjectList objQuery = ((ValmeTor)App).BLLModulesManager.GetBLLModule().MaCCPriceSchemaQueryAll(((ValmeTor)App).DBConnectionParams);
			//Add Rows to Query
			objQuery.SaveToDataTableWithAllProperties(table);
			//Done
			return table;
		}
		#endregion RenderForm
	}
}
