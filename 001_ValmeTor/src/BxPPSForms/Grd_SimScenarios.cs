/*
 * Checkbox grid that lists MRP scenarios with their MTO and quotation flags; the user ticks the
 * ones to simulate. LoadSimScenarios writes one row per scenario and indexes the scenarios by
 * code. UpdateSimScenarios reads the rows back and pairs each original scenario row with its
 * current tick. Clicking the Select column header toggles every row at once.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;

using BxLib;

using ValmeTor;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;

using BxPPSDataSets;

using BxPPSLocalization;
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
	public class Grd_SimScenarios : BxPPSGridDA
	{
		public const string UID = "SSCGrd";

		public const string COL_Select = "Select";

		protected BxGridColumn mySelectColumn;

		protected List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> mySimScenarioCodes;
		/// <summary>
		/// Maps each scenario code to its original pair. UpdateSimScenarios depends on it, so
		/// LoadSimScenarios must run first, and duplicate codes in the input make Add throw.
		/// </summary>
		protected Dictionary<string, KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> myScenarioKeys;

		public Grd_SimScenarios( BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows )
			: base( app, parent, layoutConditions, uid, rows, false, null ) { }

		public override void InitializeComponent()
		{
			mySelectColumn = AddColumn( BxPPSLocalization.L.Select, COL_Select, BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1, 0 );

			BxGridColumn col = AddColumnForDataColumn( BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn, 0 );
			col.Editable = false;
			col = AddColumnForDataColumn( BxPPSDataSet.Me.MRPScenario.IsMTOColumn, 0 );
			col.Editable = false;
			col = AddColumnForDataColumn( BxPPSDataSet.Me.MRPScenario.IsQuotationColumn, 0 );
			col.Editable = false;


			AutoResizeColumnsAndSetRowHeadersWidth();
			base.InitializeComponent();
		}

		public override void OnLoadCompleted( BxFormUI form )
		{
			base.OnLoadCompleted( form );

			_RestoreColumnUIProperties();
			AutoResizeColumnsAndSetRowHeadersWidth();
		}

		public BxPPSServiceManager ServiceManager
		{
			get
			{
				return App.ServiceManager;
			}
		}

		public override void ItemEvent_DoubleClick( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			// Double-clicks on the row header are cancelled before the base handling.
			if( BxGrid.IsRowHeaderEvent( eventData ) ) bubbleEvent.Value = false;

			base.ItemEvent_DoubleClick( eventData, bubbleEvent );
		}

		public int LoadSimScenarios( List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> simScenarioCodes )
		{
			mySimScenarioCodes = simScenarioCodes;
			myScenarioKeys = new Dictionary<string, KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>>();
			InitRows( mySimScenarioCodes.Count );

			SBODataTableDA gridData = GetDataTableData();

			int i = 0;
			foreach( KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool> kvp in mySimScenarioCodes )
			{
				myScenarioKeys.Add( kvp.Key.MRPScenarioCodeSBO, kvp );
				gridData.SetValueBool( i, COL_Select, kvp.Value );
				gridData.SetValueString( i, BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn, kvp.Key.MRPScenarioCodeSBO );
				gridData.SetValueBool( i, BxPPSDataSet.Me.MRPScenario.IsMTOColumn, kvp.Key.IsMTO );
				gridData.SetValueBool( i, BxPPSDataSet.Me.MRPScenario.IsQuotationColumn, kvp.Key.IsQuotation );
				i++;
			}

			SetDataTableData( gridData );
			AutoResizeColumnsAndSetRowHeadersWidth();

			// Returns the row count of the grid data just written.
			return gridData.Rows.Length;
		}

		public List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> UpdateSimScenarios()
		{
			List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> updatedScenarios = new List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>>();

			SBODataTableDA gridData = GetDataTableData();

			for( int i = 0; i < gridData.Rows.Length; i++ )
			{
				string scenario = gridData.GetValueString( i, BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn );

				// Rows are matched back by their code column, so the returned list keeps grid
				// order and changes only in the Select value.
				KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool> kvp = myScenarioKeys[scenario];

				updatedScenarios.Add( new KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>(
					kvp.Key, gridData.GetValueBool( i, COL_Select ) ) );
			}

			return updatedScenarios;
		}

		public override void ItemEvent_ItemPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			base.ItemEvent_ItemPressed( eventData, bubbleEvent );

			if( !eventData.BeforeAction )
			{
				// Row -1 is a click on the column header. If every row is ticked, all are cleared;
				// otherwise all are ticked. For example, 2 of 3 ticked becomes 3 of 3.
				if( eventData.ColUID == mySelectColumn.UniqueID && eventData.Row == -1 )
				{
					bool select = true;
					for( int i = 0; i < RowCount; i++ )
					{
						if( !GetValueBool( mySelectColumn.UniqueID, i ) )
						{
							select = false;
							break;
						}
					}

					SelectAllRows( !select );
				}
			}
		}

		protected void SelectAllRows( bool select )
		{
			try
			{
				// Freezing stops the form from redrawing after each row, and the finally block
				// unfreezes it even if a write throws.
				ContainerForm.Freeze();

				for( int i = 0; i < RowCount; i++ )
					SetValueBool( mySelectColumn.UniqueID, i, select );
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}
	}
}
