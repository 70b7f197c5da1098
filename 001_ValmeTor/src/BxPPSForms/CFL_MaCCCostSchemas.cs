/*
 * This form implements a Choose From List form.
 * It contains a grid with the columns "Code" and "Name" of the available Material Cutting Calculator Cost Schemas.
 * The caller prepares a DataTable containing the Codes and names of the Material Cutting Calculator Cost Schemas and passes it as parameter to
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
	/// Choose From List of cost schemas; the selection returns the schema Code.
	/// </summary>
	public class CFL_MaCCCostSchemas : BxCFLFormBase
	{
		#region Constants
		public const string FORM_TYPE_CODE = "BXPMCCCSL";
		#endregion Constants
		
		#region Properties
		/// <summary>
		/// The value handed back to the caller when a row is chosen.
		/// </summary>
		public override System.Data.DataColumn ReturnColumn
		{
			get { return BxPPSDataSet.Me.MaCCCostSchema.CodeColumn; }
		}
		protected override System.Data.DataColumn[] myColumns
		{
			get {return new System.Data.DataColumn[] {BxPPSDataSet.Me.MaCCCostSchema.CodeColumn,
														BxPPSDataSet.Me.MaCCCostSchema.NameColumn};}
		}
		#endregion Properties
		
		#region Constructors
		/// <summary>
		/// Calls the Material Cutting Calculator Cost Schemas CFL form and obtains its query from the default query.
		/// </summary>
		/// <param name="app">Reference to the current application instance.</param>
		/// <param name="context">Context of this call, that will be returned when an item is selected.</param>
		public CFL_MaCCCostSchemas(BxApplication app, BxCFLContextBase context) : this(app, context, null)
		{}
		/// <summary>
		/// Calls the Material Cutting Calculator Cost Schemas CFL form and uses the list provided as parameter.
		/// </summary>
		/// <param name="app">Reference to the current application instance.</param>
		/// <param name="context">Context of this call, that will be returned when an item is selected.</param>
		/// <param name="table">List of Material Cutting Calculator Cost Schemas. Setting this list avoids the form to make its own query.</param>
		public CFL_MaCCCostSchemas(BxApplication app, BxCFLContextBase context, BxPPSDataSet.MaCCCostSchemaDataTable table) 
			: base(app, context, FORM_TYPE_CODE, L.MaCCListOfCostSchemas, null, new BxCFLFormParamsBase(null, null, table)) //form params are only init to reformat and apply translation ot text
		{}
		#endregion Constructors
		
		#region RenderForm
		/// <summary>
		/// Loads every cost schema with all properties, then copies them into a fresh typed table.
		/// </summary>
		protected override System.Data.DataTable GetDataTable()
		{
			//Execute Query
			BxPPSDataSet.MaCCCostSchemaDataTable table = BxPPSDataSet.Me.NewMaCCCostSchemaDataTable();
			BxPPSDataObjectSet.MaCCCostSchemaObjectList objQuery = ((ValmeTor)App).BLLModulesManager.GetBLLModule().MaCCCostSchemaQueryAll(((ValmeTor)App).DBConnectionParams);
			//Add Rows to Query
			objQuery.SaveToDataTableWithAllProperties(table);
			//Done
			return table;
		}
		#endregion RenderForm
	}
}
