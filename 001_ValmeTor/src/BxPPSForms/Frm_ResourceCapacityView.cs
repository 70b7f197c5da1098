using System;
using System.Data;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using ValmeTor.BLLModules;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{

    /// <summary>
    /// Utilization calendar.
    /// </summary>
    public class Frm_ResourceCapacityView : global::ValmeTor.UISupport.BxPPSForm
	{

		/// <summary>
		/// SAPbouiCOM.Form type.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPPSCpv";

		/// <summary>
		/// Refresh button name.
		/// </summary>
		protected const string BUTTON_Refresh = "BTRfrs";

		/// <summary>
		/// Test button name.
		/// </summary>
		protected const string BUTTON_Test = "BTTest";


		private const string UID_CAPACITYUOM					= "UIDCPUOM";

		private const string UID_PERIOD							= "UIDPERD";				

		/// <summary>
		/// The numbers are SAP Business One object type codes for the Choose From List sources.
		/// </summary>
		private const string UID_EMPLOYEECFLOBJECT				= "171";					//171==cL_Employees, CFOM.CardCode,,EMPL
		private const string UID_ITEMCFLOBJECT					= "4";						//4==cL_Items, CFOM.ItemCode,,ITEM

		private const string UID_EMPLOYEECFL					= "CFLEmpl";				//World-side CFL UID
		private const string UID_ITEMCFL						= "CFLItem";				//World-side CFL UID


		/// <summary>
		/// This is public so that other code can refer to the feature field by UID.
		/// </summary>
		public const string UID_FEATURECODE						= "CpFetCod";
		private const string UID_FEATURENAME					= "CpFetNam";

		
		private const string UID_PRODUCTIVE						= "UIDPRDV";
		private const string UID_OVERTIME						= "UIDOVTM";

        private const string UID_SHOWSHIFTS                     = "ShowShif";

        private BxLabeledItem       myAllocatedRate;

		private BxLabeledItem		myCapacityUnit;
		private BxLabeledItem       myPeriod;

		private BxLabeledItem       myDateFrom;
		private BxLabeledItem       myDateTo;

		private BxLabeledItem       myProductive;
		private BxLabeledItem		myOvertime;

        private BxLabeledItem       myShowShifts;

        private BxPPSWorkCenterFKFieldSet myWorkCenterFKFieldSet;
        private BxPPSWorkCenterFeatureFKFieldSet myWorkCenterFeatureFKFieldSet;
		
		private Grd_ResourceCapacity myResourceCapacityGrid;

		private DateTime  myDateFromDate;
		private DateTime  myDateToDate;


        /// <summary>
        /// Create a new Utilization calendar object.
        /// </summary>
        /// <param name="app"></param>
		public Frm_ResourceCapacityView( BxApplication app )
        : base( app, FORM_TYPE_CODE,
                BxPPSLocalization.L.WorkCenterCapacityUsage,
                800, 500, 2 )
		{
		}


		/// <summary>
		/// Whether the program is in the pre-initialization process.
		/// </summary>
		protected bool myPreInitialize = false;


		/// <summary>
		/// Create each component of the form and initialize those components.
		/// </summary>
		public override void InitializeComponent()
		{

            // First column

			BxItemBox layout_item_box = new BxItemBox( App, this, new BxLayoutConditions(1, true, 5, false) );

			myWorkCenterFKFieldSet = AddWorkCenterFKFieldSet( layout_item_box
				, BxCoreUtility.GetNormalizedColumnName( BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacity.WorkCenterCodeColumn )
                , BxCoreUtility.GetNormalizedColumnName( BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacity.WorkCenterNameTransColumn )
                , BxPPSLocalization.L.WorkCenter
				, true, false );
			myWorkCenterFKFieldSet.DataEntryItem.AffectsFormMode = false;


            myWorkCenterFeatureFKFieldSet = AddWorkCenterFeatureFKFieldSet(
				layout_item_box
				, UID_FEATURECODE
				, UID_FEATURENAME
				, BxPPSLocalization.L.Feature
				, true, false );
			myWorkCenterFeatureFKFieldSet.DataEntryItem.AffectsFormMode = false;


			myProductive = layout_item_box.AddLabeledComboBox( BxPPSLocalization.L.Productive, UID_PRODUCTIVE );
			myProductive.DataEntryItem.DisplayDesc = true;
			myProductive.DataEntryItem.AffectsFormMode = false;

			myOvertime = layout_item_box.AddLabeledComboBox( BxPPSLocalization.L.Overtime, UID_OVERTIME );
			myOvertime.DataEntryItem.DisplayDesc = true;
			myOvertime.DataEntryItem.AffectsFormMode = false;


            // Second column

			BxItemBox layout_item_box_2 = new BxItemBox( App, this, new BxLayoutConditions(1, false, 2, true) );

			myDateFrom = layout_item_box_2.AddLabeledItemForDataTableColumn( BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacity.DateFromColumn, 64, (BxLinkedObject)0 );
			myDateFrom.DataEntryItem.AffectsFormMode = false;

			myDateTo = layout_item_box_2.AddLabeledItemForDataTableColumn( BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacity.DateToColumn, 64, (BxLinkedObject)0 );
			myDateTo.DataEntryItem.AffectsFormMode = false;

			myCapacityUnit = layout_item_box_2.AddLabeledComboBox( BxPPSLocalization.L.CapacityUoM, UID_CAPACITYUOM );
			myCapacityUnit.DataEntryItem.DisplayDesc = false;
			myCapacityUnit.DataEntryItem.AffectsFormMode = false;

			myPeriod = layout_item_box_2.AddLabeledComboBox( BxPPSLocalization.L.Period, UID_PERIOD );
			myPeriod.DataEntryItem.DisplayDesc = false;
			myPeriod.DataEntryItem.AffectsFormMode = false;


            // Third column (GRID)
			
			myResourceCapacityGrid = this.ServiceManager.UIFactory.NewGrd_ResourceCapacity( this, 
				new BxLayoutConditions(2, true, 5, false), "GPYGrd", 20 );
		
            // Second column (continue)

            myShowShifts = layout_item_box_2.AddLabeledCheckbox(BxPPSLocalization.L.ShowShifts, UID_SHOWSHIFTS, UID_SHOWSHIFTS);


			// First column (continue)

			BxItemBox layout_item_box_3 = new BxItemBox( App, this, new BxLayoutConditions(1, true, 5, false) );

			myAllocatedRate = layout_item_box_3.AddLabeledItemForDataTableColumn( BxPPSDataSets.BxPPSDataSet.Me.ResourceCapacity.AllocationRateTransColumn, 0, (BxLinkedObject)0 );
			myAllocatedRate.DataEntryItem.AffectsFormMode = false;
			myAllocatedRate.Enable = false;


			// Create the menu buttons.
			
			BxItemBox layout_item_box_4 = new BxItemBox( App, this, new BxLayoutConditions(1, false, 2, true) );

			this.AddButton( BxPPSLocalization.L.Refresh, BUTTON_Refresh );
			this.AddCancelButton();

			// Create the standard menu buttons.
			base.InitializeComponent();

			// Initialize each combo box.
			if( base.LoadedFromSRF == false ) {
				
				// Setting capacity unit.
				foreach( BxPPSDataSet.TimeUnitsRow timeUnitRow in App.BLLModulesManager.GetUnitConversionModule().TimeUnits )
				{
					myCapacityUnit.DataEntryAsComboBox.ValidValues.Add( timeUnitRow.Code, timeUnitRow.Name );
				}

				// Setting period.
				myPeriod.DataEntryAsComboBox.ValidValues.Add( BxPPSLocalization.L.Day, BxPPSLocalization.L.Day );
				myPeriod.DataEntryAsComboBox.ValidValues.Add( BxPPSLocalization.L.Week, BxPPSLocalization.L.Week );
				myPeriod.DataEntryAsComboBox.ValidValues.Add( BxPPSLocalization.L.Month, BxPPSLocalization.L.Month );
				myPeriod.DataEntryAsComboBox.ValidValues.Add( BxPPSLocalization.L.Year, BxPPSLocalization.L.Year );


				myProductive.DataEntryAsComboBox.ValidValues.Add( BxPPSDataSet.VVYesNoBoth.VV_YES.ToString(), BxPPSLocalization.L.Yes );
				myProductive.DataEntryAsComboBox.ValidValues.Add( BxPPSDataSet.VVYesNoBoth.VV_NO.ToString(), BxPPSLocalization.L.No );
				myProductive.DataEntryAsComboBox.ValidValues.Add( BxPPSDataSet.VVYesNoBoth.VV_BOTH.ToString(), BxPPSLocalization.L.Both );

				myOvertime.DataEntryAsComboBox.ValidValues.Add( BxPPSDataSet.VVYesNoBoth.VV_YES.ToString(), BxPPSLocalization.L.Yes );
				myOvertime.DataEntryAsComboBox.ValidValues.Add( BxPPSDataSet.VVYesNoBoth.VV_NO.ToString(), BxPPSLocalization.L.No );
				myOvertime.DataEntryAsComboBox.ValidValues.Add( BxPPSDataSet.VVYesNoBoth.VV_BOTH.ToString(), BxPPSLocalization.L.Both );
			}
		}
	  	
		/// <summary>
		/// This method is called when the form is completely loaded, and it is rarely overridden.
		/// </summary>
		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();

			// Disable the standard menus that are not required.
			if( base.LoadedFromSRF == false ) {

			    // This is a read-only query screen, so the standard Add mode and record navigation
			    // are turned off.
			    base.EnableAddModeMenu = false;
			    base.EnableNavigationButtons = false;
			}

			// Setting target period.
			myDateFrom.DataEntryAsEditText.Value = BxCoreUtility.DateToString( App.GetDateTimeNow() );

			// Starts with no work center so neither lookup list is narrowed until the user picks
			// one.
			myWorkCenterFKFieldSet.DataEntryAsEditText.Value = "";

			// While this flag is set, ItemEvent_ComboSelect skips grid refreshes, so selecting the
			// default values here does not redraw an empty grid. The finally block always clears
			// the flag, even if a Select throws, so later user selections still refresh.
			myPreInitialize = true;
			try {
				myProductive.DataEntryAsComboBox.Select( BxPPSDataSet.VVYesNoBoth.VV_YES.ToString() );
		        myOvertime.DataEntryAsComboBox.Select( BxPPSDataSet.VVYesNoBoth.VV_NO.ToString() );

				// Selects by unit code, so the configured default must be one of the TimeUnits
				// codes loaded into the combo box.
				myCapacityUnit.DataEntryAsComboBox.Select( App.ServiceManager.ConfigService.DisplayTimeUoMDefault );
				// This must match the localized value added in InitializeComponent, since Select
				// looks up that string.
				myPeriod.DataEntryAsComboBox.Select( BxPPSLocalization.L.Day );
			}
			finally {
				myPreInitialize = false;
			}
		}


		/// <summary>
		/// It is called when you press the button of CFL for CFL filtering, etc.
		/// The clause is set according to the standard feature and the restricted resource.
		/// </summary>
		public override string WorkCenterFeatureGetWhereClauseForCFL(
			string editTextUID )
		{
			// Only the feature field on this form is narrowed here. Other fields, and an empty
			// work center, fall through to the base clause.
			if( editTextUID == myWorkCenterFeatureFKFieldSet.DataEntryItemUniqueID )
			{
				string result = "";

				string resourceCode = GetResourceCode();

				if( BxLib.BxUIComponentBase.IsEmpty( resourceCode ) == false )
				{
					// Limits the feature list to features linked to the chosen work center in
					// WorkCenterFeatures.
					result += BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.CodeColumn.ColumnName +
						" IN ( SELECT " +
						BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn.ColumnName +
						" FROM " + BxCoreUtility.QDBTableName( BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures ) +
						" WHERE " + BxCoreUtility.ClauseEQ( BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn, resourceCode ) +
						")";
				}

				if( BxLib.BxUIComponentBase.IsEmpty( result ) == false ) return result;
			}

			return base.WorkCenterFeatureGetWhereClauseForCFL( editTextUID );
		}
		/// <summary>
		/// It is called when you press the button of CFL for CFL filtering, etc.
		/// The clause is set according to standard resources and limited standard features.
		/// </summary>
		public override string WorkCenterGetWhereClauseForCFL(
			 string editTextUID )
		{
			if( editTextUID == myWorkCenterFKFieldSet.DataEntryItemUniqueID )
			{
				string result = "";

				string featureCode = GetFeatureCode();

				if( BxLib.BxUIComponentBase.IsEmpty( featureCode ) == false )
				{
					// Mirrors the feature filter: limits work centers to those that carry the
					// chosen feature.
					result += BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.CodeColumn.ColumnName +
						" IN ( SELECT " +
						BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn.ColumnName +
						" FROM " + BxCoreUtility.QDBTableName( BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures ) +
						" WHERE " + BxCoreUtility.ClauseEQ( BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn, featureCode ) +
						")";
				}

				if( BxLib.BxUIComponentBase.IsEmpty( result ) == false ) return result;
			}

			return base.WorkCenterGetWhereClauseForCFL( editTextUID );
		}

        /// Gets whether to Show Shifts Capacity in the grid.
        private bool GetShowShifts()
        {
            return myShowShifts.Checked;
        }

		/// <summary>
		/// Get the unit of capacity.
		/// </summary>
		/// <returns>Capacity unit.</returns>
		private string GetUoM()
		{	
			// Assumes a unit is selected. OnLoadCompleted selects the configured default, so this
			// must run after load.
			return this.myCapacityUnit.DataEntryAsComboBox.Selected.Value;
		}

		/// <summary>
		/// Get the value of Productive.
		/// </summary>
		/// <returns>Productive.</returns>
		private BxPPSDataSet.VVYesNoBoth GetProductive()
		{	
			// Any value other than yes or no, including the Both entry, maps to VV_BOTH.
			if( this.myProductive.DataEntryAsComboBox.Selected.Value == BxPPSDataSet.VVYesNoBoth.VV_YES.ToString() )
				return BxPPSDataSet.VVYesNoBoth.VV_YES;
			else if( this.myProductive.DataEntryAsComboBox.Selected.Value == BxPPSDataSet.VVYesNoBoth.VV_NO.ToString() )
				return BxPPSDataSet.VVYesNoBoth.VV_NO;
			else
				return BxPPSDataSet.VVYesNoBoth.VV_BOTH;
		}

		/// <summary>
		/// Get the value of Overtime.
		/// </summary>
		/// <returns>Overtime.</returns>
		private BxPPSDataSet.VVYesNoBoth GetOvertime()
		{	
			// Same mapping as GetProductive: anything not yes or no becomes VV_BOTH.
			if( this.myOvertime.DataEntryAsComboBox.Selected.Value == BxPPSDataSet.VVYesNoBoth.VV_YES.ToString() )
				return BxPPSDataSet.VVYesNoBoth.VV_YES;
			else if( this.myOvertime.DataEntryAsComboBox.Selected.Value == BxPPSDataSet.VVYesNoBoth.VV_NO.ToString() )
				return BxPPSDataSet.VVYesNoBoth.VV_NO;
			else
				return BxPPSDataSet.VVYesNoBoth.VV_BOTH;
		}

		/// <summary>
		/// Get the resource code.
		/// </summary>
		/// <returns>Resource code.</returns>
		private string GetResourceCode()
		{	
			return this.myWorkCenterFKFieldSet.DataEntryAsEditText.Value;
		}

		/// <summary>
		/// Get the feature code.
		/// </summary>
		/// <returns>Feature code.</returns>
		private string GetFeatureCode()
		{	
			return this.myWorkCenterFeatureFKFieldSet.DataEntryAsEditText.Value;
		}


		/// <summary>
		/// This method is called when a ComboSelect event occurs on the item to which this component is connected.
		/// </summary>
		/// <param name="eventData">Event data from SAP Business One.</param>
		/// <param name="bubbleEvent">Specify whether or not to continue event passing processing.</param>
		public override void ItemEvent_ComboSelect( BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent )
		{
			// When the capacity unit combo box is selected.
			if( myPreInitialize == false &&
				eventData.BeforeAction == false &&  eventData.ItemUID == this.myCapacityUnit.DataEntryItem.UniqueID )
			{
				// A unit or period change only regroups the loaded data through RefreshGrid. A new
				// query runs only on the Refresh button.
				this.myResourceCapacityGrid.RefreshGrid( GetUoM(), GetPeriod(), GetShowShifts() );
			}
			// When the period combo box is selected.
			else if( myPreInitialize == false &&
				eventData.BeforeAction == false &&  eventData.ItemUID == this.myPeriod.DataEntryItem.UniqueID )
			{
				this.myResourceCapacityGrid.RefreshGrid( GetUoM(), GetPeriod(), GetShowShifts() );
			}

			// The base handler always runs, whether or not this form refreshed the grid, so shared
			// ComboSelect handling still applies.
			base.ItemEvent_ComboSelect( eventData, bubbleEvent );
		}

		/// <summary>
		/// This method is called when an ItemPressed event occurs on the item to which this component is attached.
		/// </summary>
		/// <param name="eventData">Event data from SAP Business One.</param>
		/// <param name="bubbleEvent">Specify whether or not to continue event passing processing.</param>
		public override void ItemEvent_ItemPressed( BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent )
		{
			if( eventData.BeforeAction == false )
			{	
				// When the update button is pressed.
				if( eventData.ItemUID == BUTTON_Refresh )
				{
					string resourceCode = GetResourceCode();
				
					myDateFromDate = BxCoreUtility.DateParse( myDateFrom.DataEntryAsEditText.Value );
					myDateToDate = BxCoreUtility.DateParse( myDateTo.DataEntryAsEditText.Value );

					// An empty or unparsable From date means no lower bound: MIN_Date is used so
					// the query covers everything up to the To date.
					if(  BxCoreUtility.IsNullDate(myDateFromDate) ) myDateFromDate = BxCoreUtility.MIN_Date;
					// An empty To date means no upper bound. With both fields empty the whole
					// range from MIN_Date to MAX_Date is queried.
					if(  BxCoreUtility.IsNullDate(myDateToDate) ) myDateToDate = BxCoreUtility.MAX_Date;
				 
					// Equal dates are accepted, giving a one-day range. A reversed range shows an
					// error and leaves the grid and allocation rate unchanged.
					if ( myDateToDate >= myDateFromDate )
					{
						App.StartProgressBar( L.LoadingData, 3 );

						App.IncrementProgressBar();

						// StopProgressBar sits in finally so the progress bar is closed even when
						// the query or FillGrid throws.
						try {
							myResourceCapacityGrid.FillGrid( 
								App.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryForWCUsage( App.DBConnectionParams,
									resourceCode, myDateFromDate, myDateToDate, GetFeatureCode(),
									GetProductive(), GetOvertime() ),
								GetUoM(), GetPeriod(), myDateFromDate, myDateToDate, GetShowShifts() );
						}
						finally {
							App.StopProgressBar();
						}
				
						// This runs only after FillGrid succeeds, so the rate always matches the
						// rows just loaded.
						this.myAllocatedRate.DataEntryAsEditText.Value = BxCoreUtility.DecimalToString(myResourceCapacityGrid.GetSumAllocatedRate());
					}
					else
					{
						// When the date range is not in order.
						App.ShowErrorText( L.DateToMustBeGreaterThanOrEqualToDateFrom );
					}
				}
				// When a checkbox is checked.
				else if( eventData.ItemUID == UID_SHOWSHIFTS )
				{
					// Toggling shift detail also regroups without querying the database again.
					this.myResourceCapacityGrid.RefreshGrid( GetUoM(), GetPeriod(), GetShowShifts() );
				}
			}

			base.ItemEvent_ItemPressed( eventData, bubbleEvent );
		}

		/// <summary>
		/// Get the period.
		/// </summary>
		/// <returns>Period.</returns>
		private string GetPeriod()
		{	
			// The value is the localized label (Day, Week, Month, Year), because the combo box
			// stores the label as both value and description.
			return this.myPeriod.DataEntryAsComboBox.Selected.Value;
		}
	}
}
