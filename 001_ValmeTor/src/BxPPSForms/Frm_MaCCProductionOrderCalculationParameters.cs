/*
 * Dialog that collects MaCC cost-calculation parameters for one production order and runs the
 * calculation. The constructor passes the order's DocEntry to PreInitialize. AfterLoadCompleted
 * then loads that order into myProdOrder and prefills today's date, the PullFromRouting
 * calculation type and the item's default cost and price schemas. Pressing Calculate starts
 * Calculate on a new thread, which checks the chosen schemas and type and builds a calculator
 * whose kind depends on the company's perpetual-inventory setting. It feeds the stored order to
 * the calculator, drives it to completion while updating progress bars, and opens a result form
 * with the calculator.
 */
using System;
using System.Threading;

using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSBLLModules.MaCC;
using BxPPSBLLModules.Scheduling;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MaCCProductionOrderCalculationParameters : BxPPSFormDA
	{
		public const string FORM_TYPE_CODE = "BXPMaCCPT2";

		protected const string UID_PriceSchema = "BXPPrSch";
		protected const string UID_CostSchema = "BXPCsSch";
		protected const string UID_CalcType = "BXPRCCTP";
		protected const string UID_CalculationDate = "BXPClcDt";
		protected const string UID_ProductFrom = "BXPPrdFr";
		protected const string UID_ProductTo = "BXPPrdTo";
		protected const string UID_Calculate = "BXPMCalc";
		protected const string UID_TraceCalculations = "BXPMTRC";

		// Components
		protected BxLabeledItem myTraceCalculations;
		protected BxItemBox myBox;
		protected BxPPSMaCCPriceSchemaFKFieldSet myPriceSchemaItem;
		protected BxPPSMaCCCostSchemaFKFieldSet myCostSchemaItem;
		protected BxLabeledItem myCalculationDateItem;
		protected BxLabeledItem myProdOrderCalculationType;
		protected BxPPSItemFKFieldSet myDocEntryFrom;
		protected BxPPSItemFKFieldSet myDocEntryTo;
		// Data members
		protected int myDocEntry;
		/// <summary>
		/// Loaded in AfterLoadCompleted and later added to the calculator by Calculate.
		/// </summary>
		protected BxPPSDataObjectSet.ProductionOrdersObjectRow myProdOrder;


		/// <summary>
		/// docEntry travels as the instance parameter, so it reaches PreInitialize boxed as an int.
		/// </summary>
		public Frm_MaCCProductionOrderCalculationParameters( BxApplication app, int docEntry )
			: base( app, FORM_TYPE_CODE, L.MACCCalculateProductionOrder, 600, 128, 1, null, docEntry )
		{
		}

		#region Initialisation du formulaire

		protected override void PreInitialize( object instanceParam )
		{
			base.PreInitialize( instanceParam );

			// Only an int parameter is taken; any other value leaves myDocEntry at 0.
			if( instanceParam != null && instanceParam is int )
			{
				myDocEntry = ( int )instanceParam;
			}
		}

		/// <summary>
		/// The Add and Find menus are switched off and the five inputs are stacked in one box
		/// before the Calculate and Cancel buttons are added. base.InitializeComponent runs last,
		/// after every item exists.
		/// </summary>
		public override void InitializeComponent()
		{
			EnableAddModeMenu = false;
			EnableFindModeMenu = false;

			myBox = new BxItemBox( App, this, new BxLayoutConditions( 1, true, 5, false ) );

			myPriceSchemaItem = AddMaCCPriceSchemaFKFieldSet( myBox, UID_PriceSchema, L.MaCCPriceSchema, true, true );
			myCostSchemaItem = AddMaCCCostAmountFKFieldSet( myBox, UID_CostSchema, L.MaCCCostSchema, true, true );
			myProdOrderCalculationType = myBox.AddLabeledComboBox(
				L.ProdOrderCostCalculationType, UID_CalcType, 0,
				BxPPSDataSet.VVProductionOrderCalculationType.Me );
			myCalculationDateItem = myBox.AddLabeledEditText( L.MaCCCalculationDate, UID_CalculationDate, 0, BxLinkedObject.None, UID_CalculationDate, null, BxDataType.Date, 10 );
			myTraceCalculations = myBox.AddLabeledCheckbox( L.MaCCTraceCalculations, UID_TraceCalculations, UID_TraceCalculations );

			AddButton( L.MaCCCalculate, UID_Calculate );
			AddCancelButton();

			base.InitializeComponent();
		}

		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();

			// Schema combos show their codes untranslated, and the trace box starts unchecked on
			// each load.
			myPriceSchemaItem.ComboNoTranslation = true;
			myCostSchemaItem.ComboNoTranslation = true;

			myTraceCalculations.ValueAsBool = false;
		}

		protected override void AfterLoadCompleted()
		{
			FormMode = BxFormMode.Add;
			myCalculationDateItem.ValueAsDateTime = DateTime.Today;
			// The calculation type is selected by value, so the enum is converted to its stored
			// int and then to the string that is matched.
			myProdOrderCalculationType.DataEntryAsComboBox.Select( BxPPSDataSet.VVProductionOrderCalculationType
				.ToInt( BxPPSDataSet.VVProductionOrderCalculationTypeEnum.PullFromRouting ).ToString(), BoSearchKey.psk_ByValue );

			// Initialisation des valeurs des composants pour le Document Entry si spécifié

			if( myDocEntry != 0 )
			{
				myProdOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry( App.DBConnectionParams, myDocEntry );
				// Calculate depends on myProdOrder, so a DocEntry that finds no order stops
				// loading with an exception.
				if( myProdOrder == null ) throw new Exception( "Production Order " + myDocEntry + " cannot be loaded" );

				// Price and Cost schema
				string reason;
				string cs = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaGetDefaultForItem( App.DBConnectionParams, myProdOrder.ItemNoSBO, out reason );
				// reason is set by the cost-schema lookup as an out parameter and then handed by
				// ref to the price-schema lookup; it is not read afterwards here.
				string ps = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetDefaultForItem( App.DBConnectionParams, myProdOrder.ItemNoSBO, ref reason );
				// An empty default leaves the field's current value in place.
				if( !BxCoreUtility.IsEmpty( cs ) ) myCostSchemaItem.ValueAsString = cs;
				if( !BxCoreUtility.IsEmpty( ps ) ) myPriceSchemaItem.ValueAsString = ps;
			}
			base.AfterLoadCompleted();
		}

		#endregion

		#region Gestion des évènements

		public override void ItemEvent_ItemPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			base.ItemEvent_ItemPressed( eventData, bubbleEvent );

			// Acts only after the press has been processed, and only for the Calculate button.
			if( !eventData.BeforeAction && eventData.ItemUID == UID_Calculate )
			{
				// Calculate runs off the form's thread; the UI culture is copied so the localized
				// L texts resolve in the same language there.
				Thread formThread = new Thread( Calculate );
				formThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				formThread.Start();
			}
		}

		#endregion

		#region Traitements

		protected void Calculate()
		{
			try
			{
				App.StartSBOProgressBar( L.MaCCCalculationInProgress, 1, false );

				#region Receipt of the form parameters

				// Price schema

				string priceSchemaCode = myPriceSchemaItem.ValueAsString;

				// An empty schema code skips this check and is passed on empty to
				// AddProductionOrder. A non-empty code must exist, or the run stops with an error.
				if( !BxCoreUtility.IsEmpty( priceSchemaCode ) )
				{
					BxPPSDataObjectSet.MaCCPriceSchemaObjectRow priceSchema = App.BLLModulesManager.GetBLLModule()
						.MaCCPriceSchemaGetByCode( App.DBConnectionParams, priceSchemaCode );
					if( priceSchema == null )
					{
						App.ShowErrorText( L.MaCCPriceSchemaDoesntExistFormat( priceSchemaCode ) );
						return;
					}
				}

				// Cost schema

				string costSchemaCode = myCostSchemaItem.ValueAsString;

				if( !BxCoreUtility.IsEmpty( costSchemaCode ) )
				{
					BxPPSDataObjectSet.MaCCCostSchemaObjectRow costSchema = App.BLLModulesManager.GetBLLModule()
						.MaCCCostSchemaGetByCode( App.DBConnectionParams, costSchemaCode );
					if( costSchema == null )
					{
						App.ShowErrorText( L.MaCCCostSchemaDoesntExistFormat( costSchemaCode ) );
						return;
					}
				}

				// The calculator is fed from a list, which here holds only the order loaded in
				// AfterLoadCompleted.
				BxPPSDataObjectSet.ProductionOrdersObjectList productionOrders = new BxPPSDataObjectSet.ProductionOrdersObjectList();
				productionOrders.Add( myProdOrder );

				BxPPSDataSet.VVProductionOrderCalculationTypeEnum calcType = BxPPSDataSet.VVProductionOrderCalculationType
					.ToEnum( Convert.ToInt32( myProdOrderCalculationType.DataEntryAsComboBox.Selected.Value ) );
				// None is rejected before any calculator is created.
				if( calcType == BxPPSDataSet.VVProductionOrderCalculationTypeEnum.None )
				{
					App.ShowErrorText( L.PleaseSetACalculationType );
					return;
				}
				#endregion

				#region Create and initialize the calculator

				bool usePerpetualInventory = App.BLLModulesManager.GetBLLModule()
					.CompanyGetUsePerpetualInventory( App.DBConnectionParams );

				MaCCCalculator calculator;
				// Without perpetual inventory, the calculator needs the buy and make price lists
				// named in the configuration; a name that finds no price list stops the run.
				if( !usePerpetualInventory )
				{
					string buyPriceListName = App.ServiceManager.ConfigService.PriceListForNonPerpetualInventoryBuy;
					string makePriceListName = App.ServiceManager.ConfigService.PriceListForNonPerpetualInventoryMake;
					BxPPSDataSet.PriceListRow buyPriceList = App.BLLModulesManager.GetBLLModule()
						.PriceListGetByName( App.DBConnectionParams, buyPriceListName );
					if( buyPriceList == null )
					{
						App.ShowErrorText(
							L.PriceListForBuyItemsDoesNotExistsInCoreSettingsFormat( buyPriceListName ) );
						return;
					}
					BxPPSDataSet.PriceListRow makePriceList = App.BLLModulesManager.GetBLLModule()
						.PriceListGetByName( App.DBConnectionParams, makePriceListName );
					if( makePriceList == null )
					{
						App.ShowErrorText(
							L.PriceListForMakeItemsDoesNotExistsInCoreSettingsFormat( makePriceListName ) );
						return;
					}

					calculator = App.BLLModulesManager.GetBLLModule()
						.MaCCNewCalculator( App.DBConnectionParams, App.BLLModulesManager.GetUnitConversionModule(),
											false, buyPriceList, makePriceList, App.ServiceManager.ConfigService.MaCCCollectCalculationDetails );
				}
				else
				{
					calculator = App.BLLModulesManager.GetBLLModule()
						.MaCCNewCalculator( App.DBConnectionParams, App.BLLModulesManager.GetUnitConversionModule(),
											false, App.ServiceManager.ConfigService.MaCCCollectCalculationDetails );
				}

				// Toujours Faux pour le calcul Production Order
				calculator.RecurseSameSchema = false;
				// The trace box, date and type from the form configure the calculator before any
				// order is added.
				calculator.DebugCalcResult = myTraceCalculations.ValueAsBool;
				calculator.CalculationDate = myCalculationDateItem.ValueAsDateTime;
				calculator.CalculationType = calcType;

				#endregion

				#region Add production orders to calculator

				// The bar spans two phases of Count steps each, first adding orders and then
				// calculating; with one order its size is 2.
				App.StartVariableProgressBar( L.MaCCCalculationInProgress, productionOrders.Count * 2 );

				string errorMessage = null;
				for( int t = 0; t < productionOrders.Count; t++ )
				{
					if( calculator.AddProductionOrder(
						( BxPPSDataObjectSet.ProductionOrdersObjectRow )productionOrders[t],
						priceSchemaCode, costSchemaCode, calcType, usePerpetualInventory, ref errorMessage ) )
					{
						App.UpdateVariableProgressBar( t );
					}
					else
					{
						// AddProductionOrder fills errorMessage through ref. The variable bar is
						// stopped here because finally stops only the SBO bar.
						App.ShowErrorText( errorMessage );
						App.StopVariableProgressBar();
						return;
					}
				}

				#endregion

				#region Do calculation

				// CalculateOne returns true while work remains. Both arguments are offset by Count
				// so this phase follows the adding phase; for example, one order with 3 calculated
				// objects, 2 of them ready, passes (3, 4).
				while( calculator.CalculateOne() )
				{
					App.UpdateVariableProgressBar( productionOrders.Count + calculator.ReadyCount,
												   productionOrders.Count + calculator.CalculatedObjects.Count );
				}

				#endregion

				// Both bars are stopped before the result form opens.
				App.StopVariableProgressBar();
				App.StopSBOProgressBar();

				// Affiche les résultats
				App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult(
					calculator,
					L.ProductionOrderCalculationResults,
					false );
			}
			catch( Exception e )
			{
				try
				{
					// A ThreadAbortException is not reported, and a failure while reporting is
					// swallowed so nothing escapes the worker thread. finally stops the SBO bar on
					// every exit, including the early returns.
					if( !( e is ThreadAbortException ) ) App.HandleException( e );
				}
				catch( Exception ) { }
			}
			finally { App.StopSBOProgressBar(); }
		}

		#endregion
	}
}
