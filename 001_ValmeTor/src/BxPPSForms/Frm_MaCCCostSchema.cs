/*
 * Edits cost schemas, each a code and name plus a grid of lines, on a navigable form with Find,
 * Add and OK modes. All data passes through one current typed row. LoadCostSchema fetches a data
 * object by code and copies it into a fresh one-row table. LoadDataForDataRow pushes that row into
 * the header fields and the lines grid, and SaveToDataRow pulls form values back into a row. Find
 * uses the current row as search criteria and opens a choose-from-list when several schemas match.
 * Add and Update build a new row, check it in the business module and then save it, while Remove
 * asks the business module whether deletion is allowed before deleting.
 */
using System;

using BxLib;
using BxLibCore;

using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

using SAPbouiCOM;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MaCCCostSchema: BxPPSFormDANavigable
	{
    public const string FORM_TYPE_CODE = "BXPMCCCSF";

    protected BxLabeledItem myCodeItem;
    protected BxLabeledItem myNameItem;
    protected Grd_MaCCCostSchemaLines myLinesGrid;

    public Frm_MaCCCostSchema(
      BxApplication app,
			string costSchemaCode )
      : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.MaCCCostSchema, 800, 400, 2, null, null)
		{
			// An empty code opens the form in Find mode with blank values; any other code is
			// loaded directly.
			if( BxCoreUtility.IsEmpty( costSchemaCode ) )
			{
				FormMode = BxFormMode.Find;
				ClearValues ();
			}
			else
				LoadCostSchema( costSchemaCode );
    }

		/// <summary>
		/// The code field is editable only in Add and Find modes, so a loaded schema's key cannot
		/// be changed in OK mode; the fields, lines grid, buttons and row menus are set up before
		/// the base call.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox generalFields = new BxItemBox( App, this, true, false, 0.5,
				new BxLayoutConditions( 1, true, 5, false ) );

			myCodeItem = generalFields.AddLabeledItemForDataTableColumn( BxPPSDataSet.Me.MaCCCostSchema.CodeColumn,
				0, BxLinkedObject.None, BxPPSLocalization.L.MaCCCostSchemaCode );
			myCodeItem.EditableInOKMode = false;
			myCodeItem.EditableInAddMode = true;
			myCodeItem.EditableInFindMode = true;

			myNameItem = generalFields.AddLabeledItemForDataTableColumn( BxPPSDataSet.Me.MaCCCostSchema.NameColumn,
				0, BxLinkedObject.None, BxPPSLocalization.L.MaCCCostSchemaName );

			myLinesGrid = App.ServiceManager.UIFactory.NewGrd_MaCCCostSchemaLines( this,
				new BxLayoutConditions( 2, true, 5, false ),
				18 );

      AddOKButton();
      AddCancelButton();
      EnableMatrixAddRowMenu = true;
      EnableMatrixDeleteRowMenu = true;
			EnableNavigationButtons = true;

			base.InitializeComponent();
		}

		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted ();
			// Column mappings are computed from the shared schema table after the base load.
			CalculateDataColumnMappings( BxPPSDataSet.Me.MaCCCostSchema );
		}

		/// <summary>
		/// Builds a one-row table with empty code and name and makes it the current row, so Find
		/// criteria and new entries start blank. The code field is clicked to take focus and then
		/// explicitly emptied.
		/// </summary>
		protected void ClearValues()
		{
			MaCCCostSchemaDataTable dt = BxPPSDataSet.Me.NewMaCCCostSchemaDataTable();
			dt.AddMaCCCostSchemaRow( "", "" );
			LoadDataForDataRow( dt[0] );
			FindItem( BxPPSDataSet.Me.MaCCCostSchema.CodeColumn.ColumnName ).Click();
			myCodeItem.ValueAsString = "";
		}

		/// <summary>
		/// Returns false and leaves the form unchanged when no schema has this code; otherwise it
		/// switches to OK mode and loads a copy of the object.
		/// </summary>
		protected bool LoadCostSchema( string code )
		{
			MaCCCostSchemaObjectRow costSchemaObject = App.BLLModulesManager.GetBLLModule().
				MaCCCostSchemaGetByCode( App.DBConnectionParams, code );

			if( costSchemaObject != null )
			{
				FormMode = BxLib.BxFormMode.OK;

				MaCCCostSchemaDataTable dt = BxPPSDataSet.Me.NewMaCCCostSchemaDataTable();
				MaCCCostSchemaRow newRow = dt.NewMaCCCostSchemaRow();
				costSchemaObject.SaveToDataRowWithAllProperties( newRow );
				
				dt.AddMaCCCostSchemaRow( newRow );
				
				// The Added or Modified state of the data object is carried over to the copied
				// row; the flag selects Modified when true, as in Save.
				if( costSchemaObject.RowState == System.Data.DataRowState.Added )
					BxCoreUtility.SetRowStateAddedOrModified( newRow, false );
				else if( costSchemaObject.RowState == System.Data.DataRowState.Modified )
					BxCoreUtility.SetRowStateAddedOrModified( newRow, true );
				
				LoadDataForDataRow( newRow );

				// The row sits in its own table, so the shared table is left untouched and the
				// row stays usable as the current row.
				newRow = null;

				return true;
			}
			
			return false;
		}

		public override void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnFindButtonPressed (eventData, bubbleEvent);
			
			// After the base find completes, the form values are saved into the current row, which
			// then serves as the search criteria. No match shows an error and cancels. One match
			// is loaded, with its result passed back through bubbleEvent. Several matches open a
			// choose-from-list on the code item.
			if( eventData.BeforeAction == false )
			{
				SaveToDataRow( CurrentDataRow );
				MaCCCostSchemaDataTable dt = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaSearch( App.DBConnectionParams, CurrentDataRow );
				switch (dt.Count)
				{
		  		case 0:
		    		App.ShowErrorText(BxPPSLocalization.L.NoMatchingRecordsFound);
		    		bubbleEvent.Value = false;
		    		break;
		  		case 1:
		    		bubbleEvent.Value = LoadCostSchema( dt[0].Code );
		    		break;
		  		default:
		    		App.ServiceManager.UIFactory.NewCFL_MaCCCostSchemas( this, myCodeItem.DataEntryItem.UniqueID, dt );
		    		break;
				}
			}
		}

		public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
		{
			// Only lists opened for the code item are handled, and only the first picked row's
			// code is loaded.
			if( context.ItemUID == myCodeItem.DataEntryItem.UniqueID )
			{
				if( result != null && result.Rows.Count > 0 )
				{
					LoadCostSchema( result.Rows[0][ BxPPSDataSet.Me.MaCCCostSchema.CodeColumn.ColumnName ].ToString() );
				}
			}

			base.OnCFLElementsPicked (result, context);
		}

		#region Implementation of BxPPSFormUtility

		protected MaCCCostSchemaRow CurrentDataRow
		{
			get{ return (MaCCCostSchemaRow) myCurrentDataRow; }
			set{ myCurrentDataRow = value; }
		}
		
		protected override object CurrentDataRowPKValue
		{
			get{	return ( CurrentDataRow == null ) ? null : CurrentDataRow.Code; }
		}
		
		protected override System.Data.DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
		{
			return App.BLLModulesManager.GetBLLModule().MaCCCostSchemaNavigate( App.DBConnectionParams, type, pkValue as string, out resultType );
		}
		
		/// <summary>
		/// Rows of any other type raise an exception before anything is shown; header fields and
		/// lines grid are filled between Freeze and UnFreeze.
		/// </summary>
		protected override void LoadDataForDataRow(System.Data.DataRow row )
		{
			base.LoadDataForDataRow (row);
			if( !( row is MaCCCostSchemaRow ) )
				throw new Exception( BxPPSLocalization.L.WrongType );

			CurrentDataRow = row as MaCCCostSchemaRow;

			Freeze ();

			LoadFromDataRow( CurrentDataRow );
			myLinesGrid.SetData( CurrentDataRow.Lines );

			UnFreeze ();
		}
		
		/// <summary>
		/// The base copies the header fields, and the lines are taken from the grid.
		/// </summary>
		protected override void SaveToDataRow(System.Data.DataRow row )
		{
			base.SaveToDataRow (row);
			MaCCCostSchemaRow r = row as MaCCCostSchemaRow;
			r.Lines = myLinesGrid.GetData();
		}

		/// <summary>
		/// Each save builds a new row in its own table and makes it the current row. update true
		/// marks it Modified, and false marks it Added. If the business check fails, its message is
		/// shown and false is returned, which the button handlers use to cancel the event.
		/// Otherwise the table is converted to an object list and written.
		/// </summary>
		protected bool Save( bool update )
		{
			string msg;
			MaCCCostSchemaDataTable schemasToUpdate = BxPPSDataSet.Me.NewMaCCCostSchemaDataTable();
			CurrentDataRow = schemasToUpdate.NewMaCCCostSchemaRow();
			SaveToDataRow( CurrentDataRow );
			schemasToUpdate.AddMaCCCostSchemaRow( CurrentDataRow );
			
			BxCoreUtility.SetRowStateAddedOrModified( CurrentDataRow, update );
			
			MaCCCostSchemaObjectRow schemaObject = new MaCCCostSchemaObjectRow();
			schemaObject.LoadFromDataRowWithAllProperties( CurrentDataRow );

			if( App.BLLModulesManager.GetBLLModule().MaCCCostSchemaCheckUpdate(
				App.DBConnectionParams, schemaObject, out msg ) == false )
			{
				App.ShowErrorText( msg );
				return false;
			}
			else
			{
				MaCCCostSchemaObjectList schemasToUpdateAsPPSObjects = new MaCCCostSchemaObjectList();
				schemasToUpdateAsPPSObjects.LoadFromDataTableWithAllProperties( schemasToUpdate );
				
				App.BLLModulesManager.GetBLLModule().MaCCCostSchemaUpdate(
					App.DBConnectionParams, schemasToUpdateAsPPSObjects );
			
				return true;
			}
		}
		#endregion

		#region Item Events Handlers
		/// <summary>
		/// In Add mode, leaving the code field with a code that already exists cancels the
		/// validation and shows an error. Inner events and empty codes are not checked.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Validate (eventData, bubbleEvent);
			
			if( eventData.BeforeAction )
			{
				if( FormMode == BxFormMode.Add )
				{
					if( eventData.ItemUID == myCodeItem.DataEntryItemUniqueID
						&& !eventData.InnerEvent )
					{
						if( myCodeItem != null )
						{
              string code = myCodeItem.ValueAsString;

							if( !BxCoreUtility.IsEmpty( code ) )
							{
								MaCCCostSchemaObjectRow existingCostSchemaObject = App.BLLModulesManager.GetBLLModule().
									MaCCCostSchemaGetByCode( App.DBConnectionParams, code );
								if( existingCostSchemaObject != null )
								{
									bubbleEvent.Value = false;
									App.ShowErrorText( BxPPSLocalization.L.MaCCCostSchemaAlreadyExistsFormat( code ) );
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Saving happens only if the base handler left the event uncancelled.
		/// </summary>
		public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnUpdateButtonPressed (eventData, bubbleEvent);

      if (eventData.BeforeAction)
      {
        if (bubbleEvent.Value)
          bubbleEvent.Value = Save(true);
      }
		}

		/// <summary>
		/// Before the action, the form content is saved as a new schema; after it, the form is
		/// cleared for the next entry.
		/// </summary>
		public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnAddButtonPressed (eventData, bubbleEvent);
			
			if( eventData.BeforeAction )
			{
				if( bubbleEvent.Value )
					bubbleEvent.Value = Save( false );
			}
			else
				ClearValues ();
		}
		#endregion

		#region Behaviour Methodes
		/// <summary>
		/// Takes the current form values into the row, switches to Add mode, resets code and name
		/// through SetCodeAndName, and reloads the row.
		/// </summary>
		protected override void OnDuplicate()
		{
			base.OnDuplicate ();
			
			SaveToDataRow( CurrentDataRow );
			FormMode = BxFormMode.Add;
			
			BxCoreUtility.SetCodeAndName( CurrentDataRow, 1, true );
			
			foreach( MaCCCostSchemaLineRow line in CurrentDataRow.Lines )
			{
				// Every line gets the business module's TempCode as both code and name.
				line.Code = line.Name = App.BLLModulesManager.GetBLLModule().TempCode;
			}
			LoadDataForDataRow( CurrentDataRow );
		}
		/// <summary>
		/// The business module's delete check runs first; if it refuses, its message is shown and
		/// the base confirmation is never asked.
		/// </summary>
		public override bool ConfirmRemoval()
		{
			SaveToDataRow( CurrentDataRow );

			string msg;
			
			if( App.BLLModulesManager.GetBLLModule().MaCCCostSchemaCheckDelete(
				App.DBConnectionParams, CurrentDataRow.Code, out msg ) == false )
			{
				App.ShowErrorText( msg );
				return false;
			}
			else
				return base.ConfirmRemoval ();
		}
		/// <summary>
		/// The delete by current code runs after the base call, whose result is passed back; the
		/// form then returns to Find mode with blank values.
		/// </summary>
		protected override bool OnRemove()
		{
			bool b = base.OnRemove ();
			
			SaveToDataRow( CurrentDataRow );
			App.BLLModulesManager.GetBLLModule().MaCCCostSchemaDelete( App.DBConnectionParams, CurrentDataRow.Code );
      FormMode = BxFormMode.Find;
			ClearValues();

			return b;
		}
		#endregion

    #region Menu Events Handlers
    /// <summary>
    /// Values are cleared before the mode switch and again after it, unless the switch was
    /// cancelled.
    /// </summary>
    public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction)
				ClearValues ();

			base.MenuEvent_AddMode (eventData, bubbleEvent);
      
			if( !eventData.BeforeAction && bubbleEvent.Value )
				ClearValues ();
		}

		public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_FindMode (eventData, bubbleEvent);
			if( !eventData.BeforeAction && bubbleEvent.Value )
				ClearValues ();
		}

    /// <summary>
    /// Row add and delete menu events are forwarded to the lines grid.
    /// </summary>
    public override void MenuEvent_AddRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      myLinesGrid.MenuEvent_AddRow(eventData, bubbleEvent);
    }

    public override void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      myLinesGrid.MenuEvent_DeleteRow(eventData, bubbleEvent);
    }
		#endregion
	}
}
