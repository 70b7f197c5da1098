/*
 * Provides a choose-from-list form over sales orders that shows document number, customer code,
 * customer name and due date, and names the document number column as its return column. The two
 * shorter constructors chain into the full one, passing null for the filter and for the table.
 * Rows come from a table handed to the constructor when one is given, otherwise from a master-data
 * query.
 */
namespace ValmeTor.BxPPSForms
{
	using System.Data;
	using BxLib;
	using BxPPSLocalization;
	using BxPPSDataSets;

	public class CFL_SalesOrderForDocNum : BxCFLFormBase
	{
		public const string FORM_TYPE_CODE = "BXPPSCFLSO";
		/// <summary>
		/// The chosen value is read from this column, so it must be one of the columns that
		/// myColumns lists.
		/// </summary>
		public override DataColumn ReturnColumn { get { return BxPPSDataSet.Me.SalesOrders.DocNumSBOColumn; } }
		protected CFL_SaOParams CFLParams { get { return (CFL_SaOParams)this.myCFLParams; } }
		protected override DataColumn[] myColumns
		{
			get
			{
				return new DataColumn[]
				{
                    BxPPSDataSet.Me.SalesOrders.DocNumSBOColumn,
                    BxPPSDataSet.Me.SalesOrders.CardCodeSBOColumn,
                    BxPPSDataSet.Me.SalesOrders.CardNameSBOColumn,
                    BxPPSDataSet.Me.SalesOrders.DocDueDateSBOColumn
				};
			}
		}

		public CFL_SalesOrderForDocNum(BxApplication app, BxCFLContextBase context, int series)
			: this(app, context, null, series)
		{ }
        public CFL_SalesOrderForDocNum(BxApplication app, BxCFLContextBase context, string where, int series)
            : this(app, context, where, null, series)
        { }

        public CFL_SalesOrderForDocNum(BxApplication app, BxCFLContextBase context, string where, BxPPSDataSet.SalesOrdersDataTable salesOrderTable, int series)
			: base(app, context, FORM_TYPE_CODE, L.ListOfSalesOrders, null, new CFL_SaOParams(where, null, salesOrderTable, series))
		{ }

		protected override DataTable GetDataTable()
		{
			// A table passed to the constructor wins, and neither the Where filter nor the series
			// is applied to it. Only when it is null does the query run, with the filter, the
			// series and the application's connection parameters.
			if (this.CFLParams.DataTable != null)
				return this.CFLParams.DataTable;

			return ((ValmeTor)this.App).BLLModulesManager.GetMasterDataBLLModule().SalesOrdersQueryForCFL(((ValmeTor)this.App).DBConnectionParams, this.CFLParams.Where, this.CFLParams.Series);
		}
	}
}
