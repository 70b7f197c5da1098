/*
 * Provides the Parameters tab of the production order operation details form and the editable grid
 * inside it, both reading and writing the ProductionOrderOperationParameters table. The tab's
 * column overrides and the nested grid's overrides map the shared base-class fields to the same
 * columns of that table. Data enters through LoadFromDataRow, which hands the operation's
 * parameter rows to the grid. It leaves through GetDataTable, which rebuilds a fresh table from
 * the grid and marks each row as added, modified or deleted. The grid is created here only when
 * the configuration flag for parameter data collection is on, so both entry points check for a
 * null grid.
 */
using System;
using System.Data;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Tab page whose grid is typed as the nested ProdOrderOpParamGrid and whose container is
	/// expected to be a Frm_ProdOrderOperationDetails.
	/// </summary>
	public class Fdr_ProdOrderOpDetailsParam : Fdr_OperationParamBase
	{
		#region Constants

		public const string FOLDER_ID = "BXPPSPara";
		public const string UID_GRIDPARAMS = "BXPPSPaGrd";

		#endregion

		/// <summary>
		/// Reads the Parameters table from the operation object row and loads it into the grid
		/// without freezing. When no grid exists, nothing happens.
		/// </summary>
		public void LoadFromDataRow(BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp)
		{
			BxPPSDataSet.ProductionOrderOperationParametersDataTable parametersDataRows;
			parametersDataRows = prodOrderOp.Parameters;

			if (ParametersGrid != null)
			{				
				ParametersGrid.FillGrid(parametersDataRows, false);
			}				
		}

		/// <summary>
		/// Returns the grid's rebuilt table with per-row states. Without a grid it returns a new
		/// empty parameters table, so callers never receive null.
		/// </summary>
		public BxPPSDataSet.ProductionOrderOperationParametersDataTable GetDataTable()
		{
			BxPPSDataSet.ProductionOrderOperationParametersDataTable rVal;
			if (ParametersGrid != null)
				rVal = ParametersGrid.GetDataTable();
			else
				rVal = BxPPSDataSet.Me.NewProductionOrderOperationParametersDataTable();
			return rVal;
		}

		#region BxMTOFieldSetAbs Overrides

        protected override DataColumn myCodeDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.CodeColumn; 
            }
        }

        protected override DataColumn myNameDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.ParameterNameColumn; 
            }
        }

        protected override DataColumn myNumberDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.NumberColumn; 
            }
        }

        protected override DataColumn myTypeDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.TypeColumn; 
            }
        }

        protected override DataColumn myValidValuesDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.ValidValuesColumn; 
            }
        }

        protected override DataColumn myDefaultValueDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.DefaultValueColumn; 
            }
        }

        protected override DataColumn myPDCStateDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.PDCStateColumn; 
            }
        }

        protected override DataColumn myPDCStateMandatoryDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.PDCStateMandatoryColumn; 
            }
        }

        protected override DataColumn myQualityAssuranceDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.QualityAssuranceColumn; 
            }
        }

        protected override DataColumn myQualityAssuranceMandatoryDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.QualityAssuranceMandatoryColumn; 
            }
        }

        protected override DataColumn myMinimumValueDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.MinimumValueColumn; 
            }
        }

        protected override DataColumn myMaximumValueDataColumn
        {
            get 
            {
                return BxPPSDataSet.Me.ProductionOrderOperationParameters.MaximumValueColumn; 
            }
        }

        /// <summary>
        /// Hides the base property with a typed cast, which throws InvalidCastException if the tab
        /// sits in any other form.
        /// </summary>
        public new Frm_ProdOrderOperationDetails ContainerForm
        {
            get { return (Frm_ProdOrderOperationDetails)base.ContainerForm; }
        }
		#endregion

        #region Constructors

        /// <summary>
        /// Passes the localized Parameters caption and FOLDER_ID to the base as the tab's title and
        /// identifier.
        /// </summary>
        public Fdr_ProdOrderOpDetailsParam(BxApplication app, BxTabStrip parent) :
			base(app, parent, L.Parameters, FOLDER_ID)
		{
			// Empty
		}
		#endregion
		#region BxNavigationFormAbs Overrides

		/// <summary>
		/// The base initialization runs first. The grid is added only afterwards and only when
		/// UseOperationParamsForPDC is set; otherwise ParametersGrid stays whatever the base left.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();
            if (App.ServiceManager.ConfigService.UseOperationParamsForPDC)
                myParametersGrid = new ProdOrderOpParamGrid(
                    App,
                    this,
                    new BxLayoutConditions(panelColumn: 2, newRow: true, percentualWidth: 5, percentualHeight: false),
                    UID_GRIDPARAMS,
                    rows: 13,
                    systemGrid: false,
                    instanceParam: null);		
		}
		#endregion

        /// <summary>
        /// Typed view of the base grid field; the cast assumes the field holds a
        /// ProdOrderOpParamGrid or null.
        /// </summary>
        public new ProdOrderOpParamGrid ParametersGrid
        {
            get { return (ProdOrderOpParamGrid)myParametersGrid; }
        }

        public class ProdOrderOpParamGrid : Grd_OperationParametersBase
        {
            public new Frm_ProdOrderOperationDetails ContainerForm
            {
                get { return (Frm_ProdOrderOperationDetails)base.ContainerForm; }
            }

            protected override DataTable myParametersDataTable
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters; }
            }

            protected override DataColumn myCodeDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.CodeColumn; }
            }

            protected override DataColumn myNameDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.ParameterNameColumn; }
            }

            protected override DataColumn myNumberDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.NumberColumn; }
            }

            protected override DataColumn myTypeDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.TypeColumn; }
            }

            protected override DataColumn myValidValuesDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.ValidValuesColumn; }
            }

            protected override DataColumn myDefaultValueDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.DefaultValueColumn; }
            }

            protected override DataColumn myPDCStateDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.PDCStateColumn; }
            }

            protected override DataColumn myPDCStateMandatoryDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.PDCStateMandatoryColumn; }
            }

            protected override DataColumn myQualityAssuranceDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.QualityAssuranceColumn; }
            }

            protected override DataColumn myQualityAssuranceMandatoryDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.QualityAssuranceMandatoryColumn; }
            }

            protected override DataColumn myMinimumValueDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.MinimumValueColumn; }
            }

            protected override DataColumn myMaximumValueDataColumn
            {
                get { return BxPPSDataSet.Me.ProductionOrderOperationParameters.MaximumValueColumn; }
            }

            public ProdOrderOpParamGrid(BxApplication app, BxUIComponent parent,
                BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
                : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
            {
                // Empty
            }


            /// <summary>
            /// Builds a new parameters table from the grid's current contents and assigns explicit
            /// row states for saving.
            /// </summary>
            public BxPPSDataSet.ProductionOrderOperationParametersDataTable GetDataTable()
            {
                BxPPSDataSet.ProductionOrderOperationParametersDataTable rVal = BxPPSDataSet.Me.NewProductionOrderOperationParametersDataTable();

                // Both code lists are reset before saving, so only codes recorded during this
                // save, such as those SetCustomFieldsOnSave adds, decide the row states below.
                myCreatedRows = new System.Collections.Generic.List<string>();
                myDeletedRows = new System.Collections.Generic.List<string>();

                SaveToDataTable(rVal, false);

                // AcceptChanges leaves every row Unchanged, which DataRow.SetAdded and SetModified
                // require. Without it those calls throw InvalidOperationException on rows that are
                // still Added.
                rVal.AcceptChanges();

                // The created list is checked first, so a code present in both lists is marked
                // Added. A code in the deleted list keeps the Unchanged state and is only flagged
                // through HasBeenDeleted. Every other row becomes Modified, even if nothing in it
                // changed.
                foreach (BxPPSDataSet.ProductionOrderOperationParametersRow r in rVal)
                {
                    if (myCreatedRows.Contains(r.Code))
                        r.SetAdded();
                    else if (myDeletedRows.Contains(r.Code))
                        r.HasBeenDeleted = true;
                    else
                        r.SetModified();
                }

                return rVal;
            }

            /// <summary>
            /// Runs per row while the grid saves into a table.
            /// </summary>
            protected override void SetCustomFieldsOnSave(DataRow row)
            {
                BxPPSDataSet.ProductionOrderOperationParametersRow rowToSet = (BxPPSDataSet.ProductionOrderOperationParametersRow)row;

                // Applies only when a code is filled in and the name is still empty. It looks the
                // code up and copies the stored parameter name when a match exists.
                if (!BxCoreUtility.IsEmpty(rowToSet.Code) && BxCoreUtility.IsEmpty(rowToSet.ParameterName))
                {
                    // The user has selected a parameter code, by typing it or using the list of codes
                    // Let's find this code in the DB, to write the code description in it

                    BxPPSDataSet.ProductionOrderOperationParametersRow prodOrderOperParam = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationParametersGetByCode(this.App.DBConnectionParams,
                        rowToSet.Code);
                    if (prodOrderOperParam != null)
                        rowToSet.ParameterName = prodOrderOperParam.ParameterName;

                    // The code is recorded in myDeletedRows whether or not the lookup found a row.
                    // GetDataTable will therefore flag this row HasBeenDeleted unless its code is
                    // also in myCreatedRows.
                    myDeletedRows.Add(rowToSet.Code);
                }

                base.SetCustomFieldsOnSave(row);

                // These are set after the base call, so the container form's operation code and
                // entry take precedence over anything the base wrote to these columns.
                rowToSet.OperationCode = ContainerForm.OperationCode;
                rowToSet.ProductionOrderOperationID = ContainerForm.ObjEntry;
            }

            /// <summary>
            /// Loads the rows first and only then calls DisableSomeFields, so the disabling acts on
            /// the freshly loaded rows.
            /// </summary>
            public virtual void FillGrid(BxPPSDataSet.ProductionOrderOperationParametersDataTable parameters, bool doFreeze)
            {
                LoadFromDataTable(parameters, doFreeze);
                DisableSomeFields();
            }
        }
    }
}
