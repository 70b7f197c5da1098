/*
 * Runs the cost calculation for each line of one sales document and shows the results. Calculate
 * empties the grid. For each line, CalculateOne checks the item, its BoM and its default price and
 * cost schemas, runs a calculator, and stores it and a calculation set under the line number.
 * AppendAndFillRow then adds one row with the price for the customer's price list, converted into
 * the document's currency. Finally, each set's distinct result codes are linked back to the
 * document, and the status link of a calculated row opens its result.
 */
using System;
using System.Collections.Generic;

using BxLib;
using BxLibCore;
using BxPPSLocalization;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSBLLModules.MaCC;

using ValmeTor.UISupport;

using SAPbouiCOM;



namespace ValmeTor.BxPPSForms
{
	[BxWinFormsDesignerControl]
	public class Grd_CalculateSalesResults : BxPPSGridDA, IDisposable
	{
		/// <summary>
		/// Die UID des Grids
		/// </summary>
		public const string UID_GRID			= "BXPCSGRD";
		
		
		
		/// <summary>
		/// Die DataTable für die Positionen des aktuellen Verkaufsdokuments
		/// </summary>
		private BxPPSDataSet.ISales_LinesDataTable					mySalesLineDataTable;
		/// <summary>
		/// Der Dokumenttyp des aktuellen Verkaufsdokuments
		/// </summary>
		private int													myDocType;
		/// <summary>
		/// Der Key des aktuellen Verkaufsdokuments
		/// </summary>
		private int													myDocEntry;
		/// <summary>
		/// Option flags copied from the dialog; Calculate passes them into every CalculateOne call.
		/// </summary>
		private bool												myUseSchemasInRecursiveBoMs;
		private bool												myTraceCalculatedValues;
		private bool												myOverwriteCalculationBaseQuantityInSubBoMs;
		/// <summary>
		/// Die Calculator für jede einzelne berechnete Position
		/// </summary>
		private BxDictionary<int, MaCCCalculator>					myCalculators;
		/// <summary>
		/// Die Kalkulationssets für jede einzelne berechnete Position
		/// </summary>
		private BxDictionary<int, BxPPSCalculationSet>				myCalculationSets;


		
		public Grd_CalculateSalesResults( ValmeTor app,
														BxUIComponent parent,
														BxLayoutConditions layoutConditions,
														string uid,
														int rows,
														BxPPSDataSet.ISales_LinesDataTable sldt,
														int docType,
														int docEntry,
														bool useSchemasInRecursiveBoMs,
														bool traceCalculatedValues,
														bool overwriteCalculationBaseQuantityInSubBoMs ) :
			base( app, parent, layoutConditions, uid, rows, false, null )
		{
			mySalesLineDataTable = sldt;
			myDocType = docType;
			myDocEntry = docEntry;
			myUseSchemasInRecursiveBoMs = useSchemasInRecursiveBoMs;
			myTraceCalculatedValues = traceCalculatedValues;
			myOverwriteCalculationBaseQuantityInSubBoMs = overwriteCalculationBaseQuantityInSubBoMs;
		}



		#region BxGrid methods
		public override void InitializeComponent()
		{
			base.AddColumnForDataColumn( BxPPSDataSet.Me.SalesOrders_Lines.LineNumSBOColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.Items.ItemCodeSBOColumn,
												   BoLinkedObject.lf_Items ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.Items.ItemNameSBOColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.SalesOrders_Lines.QuantitySBOColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.Items.SalesUnitSBOColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.CalcResults.CalculationBaseQuantityColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.PriceList.PriceListNameSBOColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.CalcResLines.NewPriceColumn,
												   BoLinkedObject.lf_None );
			base.AddColumnForDataColumn( BxPPSDataSet.Me.CalcResLines.CurrencyColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.TopOrdersLinesForPicker.SelectedTransColumn,
												   BoLinkedObject.lf_None );
			base.AddColumnForDataColumn( BxPPSDataSet.Me.OrderRecommendation.StatusSBOColumn,
												   BoLinkedObject.lf_Items ).Editable = false;
			base.AddColumnForDataColumn( BxPPSDataSet.Me.Departments.RemarksSBOColumn,
												   BoLinkedObject.lf_None ).Editable = false;
			

			base.InitializeComponent();
		}
		#endregion



		/// <summary>
		/// Recalculates every line from scratch: the grid and both dictionaries are replaced, and
		/// the earlier calculators are disposed first.
		/// </summary>
		public virtual void Calculate()
		{
			try
			{
				App.StartSBOProgressBar( L.MaCCCalculationInProgress, 1, false );
				ContainerForm.Freeze();
				
				// Dispose releases the calculators of an earlier run and clears that dictionary;
				// on the first run the dictionary is null and Dispose returns at once.
				Dispose();
				Empty();
				myCalculators = new BxDictionary<int, MaCCCalculator>();
				myCalculationSets = new BxDictionary<int, BxPPSCalculationSet>();
				
				foreach ( BxPPSDataSet.ISales_LinesRow sol in mySalesLineDataTable.Rows )
				{
					CalculateOne( sol, myUseSchemasInRecursiveBoMs, myTraceCalculatedValues, myOverwriteCalculationBaseQuantityInSubBoMs );
				}
				
				LinkCalculationResultsToSalesDocument();
			}
			catch ( Exception ex )
			{
				try
				{
					// Any exception other than a thread abort goes to the application's handler,
					// and errors thrown by the handler itself are swallowed so they don't leave
					// Calculate.
					if ( !( ex is System.Threading.ThreadAbortException ) )
						App.HandleException( ex );
				}
				catch ( Exception )
				{}
			}
			finally
			{
				// CalculateOne starts the variable progress bar for each line, but it is only
				// stopped here, together with unfreezing the form and stopping the main bar.
				ContainerForm.UnFreeze();
				App.StopVariableProgressBar();
				App.StopSBOProgressBar();
			}
		}
		
		/// <summary>
		/// Each call adds one grid row, one calculator and one calculation set under
		/// sol.LineNumSBO, even when the checks fail; a repeated line number replaces the earlier
		/// dictionary entries.
		/// </summary>
		public virtual void CalculateOne( BxPPSDataSet.ISales_LinesRow sol,
											bool useSchemasInRecursiveBoMs,
											bool traceCalculatedValues,
											bool overwriteCalculationBaseQuantityInSubBoMs )
		{
			// errorString collects every reason the line can't be calculated; the calculator only
			// runs while it stays empty.
			string							errorString = "";
			
			
			BxPPSDataSet.ItemsRow			item = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode( App.DBConnectionParams, sol.ItemCodeSBO );
			BxPPSDataObjectSet.ProductTreesObjectRow	bom = null;
			// Purchased items and make items without a BoM get an error here, so the later code
			// that reads bom.CalculationBaseQuantity only runs when a BoM exists.
			bool							isPurchasedItem = item.ProcurementMethodSBO == BxPPSDataSet.VVProcurementMethodEnum.Buy;
			
			if ( isPurchasedItem )
				errorString = L.PurchaseItemHasNotBeenCalculated;
			else
			{
				bom = App.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCode( App.DBConnectionParams, item.ItemCodeSBO );
				if ( bom == null )
					errorString = L.MakeItemWithoutBoMHasNotBeenCalculated;
			}
			
			
			string							priceSchemaString = null;
			// The message returned by the schema lookup is appended; the schema is checked for
			// existence only when no error is pending and a default was found.
			string							defaultPriceSchema = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetDefaultForItem( App.DBConnectionParams, sol.ItemCodeSBO, ref priceSchemaString );
			errorString += priceSchemaString;
			if ( BxCoreUtility.IsEmpty( errorString ) && !BxCoreUtility.IsEmpty( defaultPriceSchema ) )
			{
				if ( App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetByCode( App.DBConnectionParams, defaultPriceSchema ) == null )
				{
					errorString += L.MaCCPriceSchemaDoesntExistFormat( defaultPriceSchema );
				}
			}
			
			string							costSchemaString;
			// The cost schema gets the same check, with its message returned through an out
			// parameter.
			string							defaultCostSchema = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaGetDefaultForItem( App.DBConnectionParams, sol.ItemCodeSBO, out costSchemaString );
			errorString += costSchemaString;
			if ( BxCoreUtility.IsEmpty( errorString ) && !BxCoreUtility.IsEmpty( defaultCostSchema ) )
			{
				if ( App.BLLModulesManager.GetBLLModule().MaCCCostSchemaGetByCode( App.DBConnectionParams, defaultCostSchema ) == null )
				{
					errorString += L.MaCCCostSchemaDoesntExistFormat( defaultCostSchema );
				}
			}
			
			
			// A calculator is created even for lines with errors, so the calculation set and the
			// grid row below always have one to read.
			myCalculators[sol.LineNumSBO] = App.BLLModulesManager.GetBLLModule().MaCCNewCalculator( App.DBConnectionParams, App.BLLModulesManager.GetUnitConversionModule(), false, App.ServiceManager.ConfigService.MaCCCollectCalculationDetails );
			App.StartVariableProgressBar( L.MaCCCalculationInProgress, 2 );
			if ( BxCoreUtility.IsEmpty( errorString ) )
			{					
				myCalculators[sol.LineNumSBO].RecurseSameSchema = useSchemasInRecursiveBoMs;
				myCalculators[sol.LineNumSBO].CalculationDate = App.GetDateTimeNow();
				myCalculators[sol.LineNumSBO].DebugCalcResult = traceCalculatedValues;
				
				// Wenn die Bemessungsgrundlage leer ist oder überschrieben werden soll, so wird diese mit
				// der Menge der Verkaufsposition gefüllt
				if ( BxCoreUtility.IsEmpty( bom.CalculationBaseQuantity ) | overwriteCalculationBaseQuantityInSubBoMs )
				{
					// The condition above uses a non-short-circuit |, so both sides are evaluated.
					// The base is raised to at least 1, then to quantity times NumPerMsrSBO if
					// that is larger. Example with the overwrite flag set: base 0.5, quantity 3
					// and 10 per unit give 1, then max(30, 1) = 30; a base of 50 gives max(30, 50)
					// = 50, so the base is never lowered.
					if ( bom.CalculationBaseQuantity < 1M )
						bom.CalculationBaseQuantity = 1M;
					bom.CalculationBaseQuantity = Math.Max( sol.QuantitySBO * sol.NumPerMsrSBO, bom.CalculationBaseQuantity );
				}
					
				if ( item.ProcurementMethodSBO == BxPPSDataSet.VVProcurementMethodEnum.Buy )
				{
					// Don't, just display it in the gui for not calculating it
					errorString += L.ProductsProcurementMethodIsBuy;
				}
				
				if ( BxCoreUtility.IsEmpty( errorString ) )
				{
					if ( item.ProcurementMethodSBO != BxPPSDataSet.VVProcurementMethodEnum.Buy )
					{
						// When AddProductTree returns true, its out message is appended and the
						// bar moves to step 0; costSchemaString is reused to hold that message.
						if ( myCalculators[sol.LineNumSBO].AddProductTree( bom, defaultPriceSchema, defaultCostSchema, out costSchemaString ) )
						{
							errorString += costSchemaString;
							App.UpdateVariableProgressBar( 0 );
						}
					}
					
					// The calculator's CalculateOne is repeated until it returns false, and each
					// step sets the bar to ReadyCount + 1 out of CalculatedObjects.Count + 1.
					while ( myCalculators[sol.LineNumSBO].CalculateOne() )
					{
						App.UpdateVariableProgressBar( 1 + myCalculators[sol.LineNumSBO].ReadyCount, 1 + myCalculators[sol.LineNumSBO].CalculatedObjects.Count );
					}
				}
			}
			// The set is built from whatever the calculator holds, so lines with errors get a set
			// too; LinkCalculationResultsToSalesDocument and the link handler read these sets.
			myCalculationSets[sol.LineNumSBO] = new BxPPSCalculationSet( App.DBConnectionParams, myCalculators[sol.LineNumSBO], myCalculators[sol.LineNumSBO].CalculatedObjects, App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues( App.DBConnectionParams, true ), myCalculators[sol.LineNumSBO].PriceListVV );
			
			
			AppendAndFillRow( sol, errorString, item, bom, isPurchasedItem, myCalculators[sol.LineNumSBO] );
		}
		
		
		/// <summary>
		/// For each line's set, collects the distinct result codes and links them to the document
		/// by type, key and the line number used as the dictionary key; a code repeated within a
		/// set is passed only once.
		/// </summary>
		protected virtual void LinkCalculationResultsToSalesDocument()
		{
			foreach ( KeyValuePair<int, BxPPSCalculationSet> kvp in myCalculationSets )
			{
				List<String>				volksmull = new List<string>();
				foreach ( BxPPSDataSet.CalcResultsRow crr in kvp.Value.CalculationResults )
				{
					if ( !volksmull.Contains( crr.Code ) )
						volksmull.Add( crr.Code );
				}
				App.BLLModulesManager.GetBLLModule().CalculationResultsSetLinkedDocument( App.DBConnectionParams, volksmull, myDocType, myDocEntry, kvp.Key );
			}
		}
		


		private void AppendAndFillRow( BxPPSDataSet.ISales_LinesRow sol, string error, BxPPSDataSet.ItemsRow item, BxPPSDataObjectSet.ProductTreesObjectRow bom, bool isPurchasedItem, MaCCCalculator calculator )
		{
			BxPPSDataSet.ISalesRow					salesRow = null;
			// Document type 23, the value the quotation form reports, reads the header as a
			// quotation; any other type reads it as a sales order.
			if ( myDocType == 23 )
				salesRow = App.BLLModulesManager.GetBLLModule().SalesQuotationsGetByDocEntry( App.DBConnectionParams, sol.DocEntrySBO );
			else
				salesRow = App.BLLModulesManager.GetBLLModule().SalesOrdersGetByDocEntry( App.DBConnectionParams, sol.DocEntrySBO );
			
			
			BxPPSDataSet.BusinessPartnersRow		cust = App.BLLModulesManager.GetBLLModule().BusinessPartnerGet( App.DBConnectionParams, salesRow.CardCodeSBO );
			BxPPSDataSet.PriceListRow				priceList = App.BLLModulesManager.GetBLLModule().PriceListGetByNumber( App.DBConnectionParams, cust.PriceListNumSBO );
			BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectRow	pslor = null;
			// Takes the first price schema line whose price list matches the customer's, going
			// through the calculated objects in order; the outer break ends the search once a line
			// is found.
			foreach ( BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow ccor in calculator.CalculatedObjects )
			{
				foreach ( BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectRow x in ccor.PriceSchemaLines )
				{
					if ( x.PriceListTrans == cust.PriceListNumSBO )
					{
						pslor = x;
						break;
					}
				}
				
				if ( pslor != null )
					break;
			}
			
			
			decimal					newPrice = 0m;
			if ( pslor != null )
			{
				// Konvertiere die Währung auf die des Geschäftspartners
				if ( !BxCoreUtility.IsEmpty( cust.CurrencySBO ) )
				{
					BxDALforSBODIAPI.BxSBOCurrencyConverter
					                sbocc = new BxDALforSBODIAPI.BxSBOCurrencyConverter( App.DICompany._DICompany );
					// First step: the per-unit price is converted from its own currency into the
					// customer's; if that conversion fails, the unconverted price is used.
					if ( !( sbocc.ConvertCurrency( pslor.NewPricePerUnitTrans, pslor.CurrencyTrans, cust.CurrencySBO, out newPrice ) ) )
						newPrice = pslor.NewPricePerUnitTrans;
				}
			}
			
			
			SAPbobsCOM.CompanyService
			                companyService = App.DICompany._DICompany.GetCompanyService();
			SAPbobsCOM.AdminInfo
			                adminInfo = companyService.GetAdminInfo();
			string			bpCurrency = cust.CurrencySBO;
			// The display currency follows the document's currency source: S maps to the system
			// currency, L to the local currency, C to the document's own currency, and any other
			// value keeps the customer's currency.
			if ( salesRow.CurSourceSBO == "S" )
			{
				bpCurrency = adminInfo.SystemCurrency;
			}
			else if ( salesRow.CurSourceSBO == "L" )
			{
				bpCurrency = adminInfo.LocalCurrency;
			}
			else if ( salesRow.CurSourceSBO == "C" )
			{
				bpCurrency = salesRow.DocCurSBO;
			}
			BxDALforSBODIAPI.BxSBOCurrencyConverter
			                sbocc2 = new BxDALforSBODIAPI.BxSBOCurrencyConverter( BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany( App.DBConnectionParams.CompanyDB ) );
			// Second step: from the customer's currency into the currency the document is shown
			// in. If it fails, the price stays in the customer's currency.
			decimal			convertedPrice;
			if ( sbocc2.ConvertCurrency( newPrice, cust.CurrencySBO, bpCurrency, out convertedPrice ) )
				newPrice = convertedPrice;
			else
				bpCurrency = cust.CurrencySBO;
			
			
			
			AppendRows( 1 );
			int								actRow = RowCount - 1;
			try
			{
				SetValueInt( actRow, BxPPSDataSet.Me.SalesOrders_Lines.LineNumSBOColumn, sol.LineNumSBO );
				// From here on, empty values are not written to the cells; the finally block
				// resets the flag so later writes on this grid are not affected.
				SetOnlyNonEmptyValuesWithSetValue = true;
				SetValueString( actRow, BxPPSDataSet.Me.SalesOrders_Lines.ItemCodeSBOColumn, sol.ItemCodeSBO );
				SetValueString( actRow, BxPPSDataSet.Me.Items.ItemNameSBOColumn, item.ItemNameSBO );
				SetValueDecimal( actRow, BxPPSDataSet.Me.SalesOrders_Lines.QuantitySBOColumn, sol.QuantitySBO );
				SetValueString( actRow, BxPPSDataSet.Me.Items.SalesUnitSBOColumn, sol.UnitSBO );
				SetValueDecimal( actRow, BxPPSDataSet.Me.CalcResults.CalculationBaseQuantityColumn, ( bom != null ) ? bom.CalculationBaseQuantity : 0m );
				SetValueString( actRow, BxPPSDataSet.Me.PriceList.PriceListNameSBOColumn, priceList.PriceListNameSBO );
				
				SetValueDecimal( actRow, BxPPSDataSet.Me.CalcResLines.NewPriceColumn, newPrice );
				SetValueString( actRow, BxPPSDataSet.Me.CalcResLines.CurrencyColumn, bpCurrency );
				
				// Status order: not calculated for purchased items or missing BoMs, otherwise
				// error when any message was collected, otherwise calculated; the link handler
				// opens results only for calculated rows.
				if ( isPurchasedItem || bom == null )
					SetValueString( actRow, BxPPSDataSet.Me.OrderRecommendation.StatusSBOColumn, L.NotCalculated );
				else if ( !BxCoreUtility.IsEmpty( error ) )
					SetValueString( actRow, BxPPSDataSet.Me.OrderRecommendation.StatusSBOColumn, L.Error );
				else
					SetValueString( actRow, BxPPSDataSet.Me.OrderRecommendation.StatusSBOColumn, L.Calculated );
				
				// Sage im Kurzfeld, warum der Artikel nicht berechnet wurde
				if ( isPurchasedItem )
					SetValueString( actRow, BxPPSDataSet.Me.Departments.RemarksSBOColumn, L.PurchaseItemHasNotBeenCalculated );
				else if ( bom == null )
					SetValueString( actRow, BxPPSDataSet.Me.Departments.RemarksSBOColumn, L.MakeItemWithoutBoMHasNotBeenCalculated );
				else if ( pslor == null )
					SetValueString( actRow, BxPPSDataSet.Me.Departments.RemarksSBOColumn, L.CustomersPriceListIsNotInTheItemsPriceSchema );
				else if ( !( BxCoreUtility.IsEmpty( error ) ) )
					SetValueString( actRow, BxPPSDataSet.Me.Departments.RemarksSBOColumn, error );
					
				// Markiere die Zeile nur, wenn kein Fehler aufgetreten ist und ein Kalkulationsresultat für die Preisliste ermittelt werden konnte
				bool					visible = BxCoreUtility.IsEmpty( error ) && ( pslor != null );
				SetValueBool( actRow, BxPPSDataSet.Me.TopOrdersLinesForPicker.SelectedTransColumn, visible );
			}
			finally
			{
				SetOnlyNonEmptyValuesWithSetValue = false;
			}
		}
		
		
		
				
		/// <summary>
		/// Disposed der MaCCCalculator auch
		/// </summary>
		public void Dispose()
		{
			// Before the first Calculate this returns at once; otherwise it disposes each non-null
			// calculator and empties the dictionary, leaving myCalculationSets in place.
			if ( myCalculators == null )
				return;
			foreach ( MaCCCalculator calculator in myCalculators.Values )
			{
				if ( calculator != null )
					calculator.Dispose();
			}
			myCalculators.Clear();
		}
		
		
		
		public override void ItemEvent_MatrixLinkPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			if ( eventData.BeforeAction )
			{
				 if ( eventData.ItemUID == UID_GRID )
				{
					// Links on the status column are always cancelled before default handling;
					// only rows whose status text equals L.Calculated, ignoring case, open a
					// result form.
					if ( eventData.ColUID == BxCoreUtility.DBColumnName( BxPPSDataSet.Me.OrderRecommendation.StatusSBOColumn ) )
					{
						bubbleEvent.Value = false;
						
						if ( eventData.Row >= 0 )
						{
							string			stText = GetValueString( BxPPSDataSet.Me.OrderRecommendation.StatusSBOColumn, eventData.Row );
							if ( string.Compare( stText, L.Calculated, true, System.Globalization.CultureInfo.InvariantCulture ) == 0 )
							{
								int
								                prodOrd = GetValueInt( BxPPSDataSet.Me.SalesOrders_Lines.LineNumSBOColumn, eventData.Row );
								// The row's line number is the key into myCalculationSets, and the
								// code of the first calculation result is what the result form
								// opens.
								App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult( myCalculationSets[prodOrd].CalculationResults[0].Code, L.MaCCProductTreeCalculationResult );
							}
						}
					}
				}
			}
		}
	}
}
