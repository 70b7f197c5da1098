/*
 * Shows the results of a cost calculation in a read-only form with a product grid, a price-schema
 * tab and a structure tab. The structure tab holds cost-schema and cost-type sub-tabs. The data
 * comes either from a live MaCCCalculator or from a stored BxPPSCalculationSet, passed in as the
 * instance parameter. PreInitialize unpacks it, InitializeComponent builds the grids, and
 * AfterLoadCompleted binds them to the subclass's tables. After that, each click in the product or
 * structure grid goes through OnSelectionChanged, which reloads the detail grids for the selected
 * product and line. When a subclass allows it, checked price-schema rows can be written back as
 * new prices.
 */
using System.Collections.Generic;
using System.Data;

using BxLibCore;
using BxLib;

using BxDALInterfaces;

using BxPPSBLLModules;
using BxPPSBLLModules.MaCC;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using TxLocalization;
using BxPPSLocalization;

using ValmeTor.UISupport;
using ValmeTor.BxPPSForms.MaCC;

using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Subclasses supply the five result tables whose columns define the grids, and may switch on
	/// price saving.
	/// </summary>
	public abstract class Frm_MaCCCalculationResultBase: BxPPSFormDA
	{
		/// <summary>
		/// Appended to the type ID when the calculator has debug output, so the debug layout is
		/// registered as a separate form type.
		/// </summary>
		const string UID_FormIsWithDebugInfo = "D";

		protected const string UID_CalculationDate = "BXPClcDt";
		protected const string UID_MainGrid = "BXPMainGrd";
		protected const string UID_SchemaPane = "BXPSchmPne";
		protected const string UID_SchemaGrid = "BXPSchmGrd";
		protected const string UID_LinePane = "BXPLinePne";
		protected const string UID_LineGrid = "BXPLineGrd";
		protected const string UID_LineSchemaPane = "BXPLnScPne";
		protected const string UID_LineSchemaGrid = "BXPLnScGrd";
		protected const string UID_CostTypePane = "BXPCtTpPne";
		protected const string UID_CostTypeGrid = "BXPCtTpGrd";
		protected const string UID_ButtonSavePrices = "BXPSvPrc";

		
		/// <summary>
		/// PreInitialize sets at most one of these two, depending on the type of the instance
		/// parameter. Later code tests myCalculator for null to choose between live results and the
		/// stored calculation set.
		/// </summary>
		protected MaCCCalculator myCalculator;
		protected BxPPSCalculationSet myCalculationSet;

		BxItemBox myBox;
		protected BxLabeledItem myCalculationDateItem;
		protected Grd_MaCCCalculationResult myMainGrid;
		protected BxTabStrip myMainTab;
		protected BxFolderPane myPriceSchemaPane;
		protected Grd_MaCCCalculationResult myPriceSchemaGrid;
		protected BxGridColumn myIntermediateCostColumn;
		protected BxGridColumn myPriceListColumn;
		protected BxFolderPane myLinePane;
		protected Grd_MaCCCalculationResult myLineGrid;
		protected BxGridColumn myRowTypeColumn;
		protected BxTabStrip myLineTab;
		protected BxFolderPane myCostSchemaPane;
		protected Grd_MaCCCalculationResult myCostSchemaGrid;
		protected BxGridColumn myIntermediateCostInCostSchemaColumn;
		protected BxGridColumn myResultInCostSchemaColumn;
		protected BxFolderPane myCostTypePane;
		protected Grd_MaCCCalculationResult myCostTypeGrid;
		protected BxGridColumn myNewPriceColumn;
		protected BxGridColumn mySavePriceColumn;

		/// <summary>
		/// Each table is used twice: to create grid columns in InitializeComponent and to map them
		/// in AfterLoadCompleted.
		/// </summary>
		protected abstract BxPPSDataSet.ICalcResHeaderDataTable CalcResHeaderTable{get;}
		protected abstract BxPPSDataSet.ICalcResPriceSchemaDataTable CalcResPriceSchemaTable{get;}
		protected abstract BxPPSDataSet.ICalcResStructureDataTable CalcResStructureTable{get;}
		protected abstract BxPPSDataSet.ICalcResStructureCostSchemaDataTable CalcResStructureCostSchemaTable{get;}
		protected abstract BxPPSDataSet.ICalcResStructureCostTypeDataTable CalcResStructureCostTypeTable{get;}
		protected MaCCCalculator Calculator
		{
			get
			{
				return myCalculator;
			}
			
		}
		/// <summary>
		/// Null when the form shows a stored calculation set; OnSelectionChanged relies on this to
		/// pick its data source.
		/// </summary>
		protected BxPPSDataObjectSet.MaCCCalculatedObjectObjectList CalculatedObjects
		{
			get{return (myCalculator == null)?null:myCalculator.CalculatedObjects;}
		}

		/// <summary>
		/// Same as the main constructor, with readOnly set to false.
		/// </summary>
		public Frm_MaCCCalculationResultBase(BxApplication app
			,BxFormBorderStyle formStyle, string typeID, string caption
			,int width, int height, int boxStacks
			,string udo
			,object instanceParam
			): this(app, formStyle, typeID, caption, width, height, boxStacks, udo, false, instanceParam){;}


		/// <summary>
		/// myLastSubFolder and myActivateSubFolder remember and restore the structure sub-tab. A
		/// value of -1 in the selection fields means nothing is shown yet, so the first selection
		/// always loads data.
		/// </summary>
		protected string myLastSubFolder = null;
		protected bool myActivateSubFolder = true;
		protected int mySelectedObject = -1;
		protected int mySelectedLine = -1;
		bool myReadOnly;

		protected BxValidValues myIntermediateCostVV = null;

		/// <summary>
		/// The base receives an array of the instance parameter and readOnly, which PreInitialize
		/// unpacks by position.
		/// </summary>
		public Frm_MaCCCalculationResultBase(BxApplication app
			,BxFormBorderStyle formStyle, string typeID, string caption
			,int width, int height, int boxStacks
			,string udo
			,bool readOnly
			,object instanceParam
			): base(app, formStyle, typeID+((instanceParam is MaCCCalculator)&&((MaCCCalculator)instanceParam).DebugCalcResult?UID_FormIsWithDebugInfo:""), caption, width, height, boxStacks, udo, new object[]{instanceParam, readOnly})
		{;}

		protected void SaveCalculationResults(BxPPSDataSet.MaCCCalculatedObjectDataTable calculatedObjects)
		{
		}

		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);
			// Requires the two-element array built by the constructor; anything else fails the
			// cast.
			object[] tmpParams = (object[])instanceParam;
			if (tmpParams.Length>1)
				myReadOnly = (bool)tmpParams[1];			
			// If the first element is neither type, both sources stay null.
			if (tmpParams[0] is MaCCCalculator)
				myCalculator = tmpParams[0] as MaCCCalculator;
			if (tmpParams[0] is BxPPSCalculationSet)
				myCalculationSet = tmpParams[0] as BxPPSCalculationSet;
		}

		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();
			// Shrinking the client height by one and restoring the outer size forces a re-layout.
			// The save and OK buttons then sit 14 pixels plus their height above the client
			// bottom: a client height of 500 and a button height of 20 give a Top of 466.
			if (SBOForm.Width - SBOForm.ClientWidth > 20)
			{
				//What an ugly hack to get the buttons to the bottom...
				int tmpHeight = SBOForm.Height;
				int tmpWidth = SBOForm.Width;
				SBOForm.ClientHeight = SBOForm.ClientHeight - 1;
				SBOForm.Height = tmpHeight;
				SBOForm.Width = tmpWidth;
				int tmpY = SBOForm.ClientHeight - (FindItem(UID_ButtonSavePrices).Height + 14);
				FindItem(UID_ButtonSavePrices).Top = tmpY;
				FindItem("1").Top = tmpY;
			}
		}

		/// <summary>
		/// Overridden by subclasses; it drives the visibility of the save column and button and
		/// whether the new price can be edited.
		/// </summary>
		protected virtual bool AllowToSavePrices
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// DebugCalcResult must be set before the result columns are created, because it chooses
		/// the debug-link variant. With a calculator, the price list and intermediate cost columns
		/// are combo boxes whose valid values OnSelectionChanged fills in. Pointing the structure
		/// folder and line grid at the cost-type pane level keeps them visible while a sub-tab is
		/// shown.
		/// </summary>
		public override void InitializeComponent()
		{
			base.SupportedModes = (int)BxFormMode.fm_OK_MODE;

			DebugCalcResult = (myCalculator!=null?Calculator.DebugCalcResult:false);
 
			EnableAddModeMenu = false;
			EnableFindModeMenu = false;
			
			myBox = new BxItemBox(App, this, new BxLayoutConditions(1,true,5,false));
			myCalculationDateItem = myBox.AddLabeledEditText(L.MaCCCalculationDate, UID_CalculationDate, 0, BxLinkedObject.lf_None, UID_CalculationDate,null, BxDataType.dtDecimal, 10);
			myCalculationDateItem.EditableInOKMode = false;

			myMainGrid = new Grd_MaCCCalculationResult(App, this, new BxLayoutConditions(1,true,5,false), UID_MainGrid, 5);
			myMainGrid.SelectionMode = BoMatrixSelect.ms_Auto;

			myMainGrid.AddColumnForLinkedDataColumn(CalcResHeaderTable.ItemCodeColumn, Grd_MaCCCalculationResult.LinkType.ProductTree).Editable = false;
			myMainGrid.AddColumnForDataColumn(CalcResHeaderTable.ItemNameTransColumn).Editable = false;
			myMainGrid.AddColumnForDataColumn(CalcResHeaderTable.QuantityProducedColumn).Editable = false;
			myMainGrid.AddColumnForDataColumn(CalcResHeaderTable.CalculationBaseQuantityColumn).Editable = false;
			myMainGrid.AddColumnForLinkedDataColumn(CalcResHeaderTable.PriceSchemaColumn, Grd_MaCCCalculationResult.LinkType.PriceSchema).Editable = false;
			myMainGrid.AddColumnForLinkedDataColumn(CalcResHeaderTable.CostSchemaColumn, Grd_MaCCCalculationResult.LinkType.CostSchema).Editable = false;
			myMainGrid.AddColumnForDataColumn(CalcResHeaderTable.ErrorColumn).Editable = false;

			

			myMainTab = new BxTabStrip(App, this, new BxLayoutConditions(1,true,5, false));
			myPriceSchemaPane = myMainTab.AddFolder(L.MaCCPriceSchema, UID_SchemaPane,1);
			myPriceSchemaGrid = new Grd_MaCCCalculationResult(App, myPriceSchemaPane, new BxLayoutConditions(1,true,5, false), UID_SchemaGrid, 19);

			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.LineNoColumn).Editable = false;
			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.LineIDColumn).Editable = false;
			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.DescriptionColumn).Editable = false;

			if((myCalculator!=null)&&DebugCalcResult)
				myPriceSchemaGrid.AddColumnForLinkedDataColumn(CalcResPriceSchemaTable.ResultColumn, Grd_MaCCCalculationResult.LinkType.ExpressionForDebug).Editable = false;
			else
				myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.ResultColumn).Editable = false;
				
			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.ResultPerUnitColumn).Editable = false;

			BxGridColumn tmpCol = myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.LocalCurrencyColumn);
			tmpCol.Editable = false;
			tmpCol.Caption = L.PLCurrency;
			if (myCalculator != null)
			{
				myPriceListColumn = myPriceSchemaGrid.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(CalcResPriceSchemaTable.PriceListColumn, true)
					, BxCoreUtility.GetNormalizedColumnName(CalcResPriceSchemaTable.PriceListColumn)
					, BoGridColumnType.gct_ComboBox
					, BoFieldsType.ft_Integer
					, 11
					);
				myPriceListColumn.ComboDisplayDescription = true;
				myPriceListColumn.ComboNoTranslation = true;
			}
			else
			{
				myPriceListColumn = myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.PriceListColumn);
			}
			myPriceListColumn.Editable = false;


			if (myCalculator != null)
			{
				myIntermediateCostColumn = myPriceSchemaGrid.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(CalcResPriceSchemaTable.IntermediateCostColumn, true)
					, BxCoreUtility.GetNormalizedColumnName(CalcResPriceSchemaTable.IntermediateCostColumn)
					, BoGridColumnType.gct_ComboBox
					, BoFieldsType.ft_AlphaNumeric
					, 11
					);
				myIntermediateCostColumn.ComboDisplayDescription = true;
				myIntermediateCostColumn.ComboNoTranslation = true;
			}
			else
			{
				myIntermediateCostColumn = myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.IntermediateCostColumn);
			}
			myIntermediateCostColumn.Editable = false;

			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.OldPriceColumn).Editable = false;
			myNewPriceColumn = myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.NewPriceColumn);
			mySavePriceColumn = myPriceSchemaGrid.AddColumn(L.SavePrice, COLID_SavePrice, BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1);

			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.CurrencyColumn).Editable = false;
			myPriceSchemaGrid.AddColumnForDataColumn(CalcResPriceSchemaTable.ErrorColumn).Editable = false;

			myLinePane = myMainTab.AddFolder(L.Structure, UID_LinePane, 1);

			myLineGrid = new Grd_MaCCCalculationResult(App, myLinePane, new BxLayoutConditions(1,true,5,false), UID_LineGrid, 8);
			myLineGrid.SelectionMode = BoMatrixSelect.ms_Auto;

			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.HierarchyColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.IsHeaderColumn).Editable = false;

			myRowTypeColumn = myLineGrid.AddColumnForDataColumn(CalcResStructureTable.RowTypeColumn);
			myRowTypeColumn.Editable = false;
			myRowTypeColumn.ComboDisplayDescription = true;

			myLineGrid.AddColumnForLinkedDataColumn(CalcResStructureTable.ItemCodeColumn, Grd_MaCCCalculationResult.LinkType.ProductTree).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.ItemNameColumn).Editable = false;
			myLineGrid.AddColumnForLinkedDataColumn(CalcResStructureTable.CostSchemaColumn, Grd_MaCCCalculationResult.LinkType.CostSchema).Editable = false;
			myLineGrid.AddColumnForLinkedDataColumn(CalcResStructureTable.WorkCenterCodeColumn, Grd_MaCCCalculationResult.LinkType.WorkCenter).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.SetupTimeColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.JobTimeColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.TeardownTimeColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.TimeUnitColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.SetupCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.JobCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.TeardownCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.CycleCountColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.CycleCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.QuantityProducedColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.QuantityCostsColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.OperationCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.FixCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.PurchasedQuantityColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.PurchasingPriceColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.PurchasingCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.OutsourcedQuantityColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.OutsourcingPriceColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.OutsourcingCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.InhouseQuantityColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.InhousePriceColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.InhouseCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.ByProductQuantityColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.ByProductPriceColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.ByProductCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.MaterialCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.TotalCostColumn).Editable = false;
			myLineGrid.AddColumnForDataColumn(CalcResStructureTable.ErrorColumn).Editable = false;
				
			myLineTab = myLinePane.AddTabStrip(new BxLayoutConditions(1, true, 5, false));
			myCostSchemaPane = myLineTab.AddFolder(L.MaCCCostSchema, UID_LineSchemaPane, 1);

			myCostSchemaGrid = new Grd_MaCCCalculationResult(App, myCostSchemaPane, new BxLayoutConditions(1,true,5,false), UID_LineSchemaGrid, 8);

			myCostSchemaGrid.AddColumnForDataColumn(CalcResStructureCostSchemaTable.LineNoColumn).Editable = false;
			myCostSchemaGrid.AddColumnForDataColumn(CalcResStructureCostSchemaTable.LineIDColumn).Editable = false;
			myCostSchemaGrid.AddColumnForDataColumn(CalcResStructureCostSchemaTable.DescriptionColumn).Editable = false;

			if((myCalculator!=null)&&DebugCalcResult)
				myResultInCostSchemaColumn = myCostSchemaGrid.AddColumnForLinkedDataColumn(CalcResStructureCostSchemaTable.ResultColumn, Grd_MaCCCalculationResult.LinkType.ExpressionForDebug);
			else
				myResultInCostSchemaColumn = myCostSchemaGrid.AddColumnForDataColumn(CalcResStructureCostSchemaTable.ResultColumn);

			myResultInCostSchemaColumn.Editable = false;

			if (myCalculator != null)
			{
				myIntermediateCostInCostSchemaColumn = myCostSchemaGrid.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(CalcResStructureCostSchemaTable.IntermadiateCostColumn, true)
					, BxCoreUtility.GetNormalizedColumnName(CalcResStructureCostSchemaTable.IntermadiateCostColumn)
					, BoGridColumnType.gct_ComboBox
					, BoFieldsType.ft_AlphaNumeric
					, 11
					);
				myIntermediateCostInCostSchemaColumn.ComboDisplayDescription = true;
				myIntermediateCostInCostSchemaColumn.ComboNoTranslation = true;
			}
			else
			{
				myIntermediateCostInCostSchemaColumn = myCostSchemaGrid.AddColumnForDataColumn(CalcResStructureCostSchemaTable.IntermadiateCostColumn);
			}
			myIntermediateCostInCostSchemaColumn.Editable = false;

			myCostSchemaGrid.AddColumnForDataColumn(CalcResStructureCostSchemaTable.ErrorColumn).Editable = false;


			myCostTypePane = myLineTab.AddFolder(L.MaCCCostTypes, UID_CostTypePane, 1);

			myCostTypeGrid = new Grd_MaCCCalculationResult(App, myCostTypePane, new BxLayoutConditions(1,true,5,false), UID_CostTypeGrid, 8);

			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.CostTypeColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.CostNameColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.PriceColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.PriceUoMColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.SetupAmountColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.SetupCostColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.JobAmountColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.JobCostColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.TeardownAmountColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.TeardownCostColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.CycleAmountColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.CycleCostColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.QuantityAmountColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.QuantityCostColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.FixAmountColumn).Editable = false;
			myCostTypeGrid.AddColumnForDataColumn(CalcResStructureCostTypeTable.FixCostColumn).Editable = false;
			myCostTypeGrid.AddColumnForLinkedDataColumn(CalcResStructureCostTypeTable.ProfitCenterColumn, Grd_MaCCCalculationResult.LinkType.ProfitCenter).Editable = false;
			myCostTypeGrid.AddColumnForLinkedDataColumn(CalcResStructureCostTypeTable.ResourceFeatureColumn, Grd_MaCCCalculationResult.LinkType.ResourceFeature).Editable = false;
			myCostTypeGrid.AddColumnForLinkedDataColumn(CalcResStructureCostTypeTable.WorkCenterColumn, Grd_MaCCCalculationResult.LinkType.WorkCenter).Editable = false;
			myCostTypeGrid.AddColumnForLinkedDataColumn(CalcResStructureCostTypeTable.ManufacturingOperationColumn, Grd_MaCCCalculationResult.LinkType.ManufacturingOperation).Editable = false;
			myCostTypeGrid.AddColumnForLinkedDataColumn(CalcResStructureCostTypeTable.ProductTreeColumn, Grd_MaCCCalculationResult.LinkType.ProductTree).Editable = false;
			myCostTypeGrid.AddColumnForLinkedDataColumn(CalcResStructureCostTypeTable.ProductTreeOperationColumn, Grd_MaCCCalculationResult.LinkType.ProductTreeOperation).Editable = false;


			myLinePane.FolderItem.ToPane = myCostTypePane.PaneLevel;
			myLineGrid.ToPane = myCostTypePane.PaneLevel;


			AddOKButton();
			AddButton(L.SavePrices, UID_ButtonSavePrices);
		}

		protected override void AfterLoadCompleted()
		{
			// Unfreeze sits in finally, so the form is redrawn even if mapping or the error list
			// throws.
			base.AfterLoadCompleted();
			try
			{
				Freeze();			
				// Binds each grid's columns to the matching table before any SetData call in
				// OnSelectionChanged.
				myMainGrid.MapColumns((DataTable)CalcResHeaderTable);
				myPriceSchemaGrid.MapColumns((DataTable)CalcResPriceSchemaTable);
				myLineGrid.MapColumns((DataTable)CalcResStructureTable);
				myCostSchemaGrid.MapColumns((DataTable)CalcResStructureCostSchemaTable);
				myCostTypeGrid.MapColumns((DataTable)CalcResStructureCostTypeTable);

				// Opens on the price-schema tab.
				myPriceSchemaPane.Folder.Select();

				{
					Item oItem = myCostTypePane.FolderItem;
					oItem.Width += 15;
				}
				{
					Item oItem = myCostTypePane.FolderItem;
					oItem.Width += 15;
				}

				// Opens a separate error list whenever the calculator reported errors.
				if ((myCalculator != null) && (myCalculator.ErrorList!=null) && (myCalculator.ErrorList.Count > 0) )
				{
					Frm_MaCCErrorList errorListDisplay = App.ServiceManager.UIFactory.NewFrm_MaCCErrorList(myCalculator.ErrorList);
					DisableForServerForm(errorListDisplay);
				}

				mySavePriceColumn.Visible = AllowToSavePrices;
				// Ticking the checkbox or typing a new price must not take the form out of OK
				// mode.
				mySavePriceColumn.Column.AffectsFormMode = false;
				myNewPriceColumn.Column.AffectsFormMode = false;
				SBOFormItems.Item(UID_ButtonSavePrices).Visible = AllowToSavePrices;
				myNewPriceColumn.Editable = AllowToSavePrices;


				// Applied after the save settings, so a read-only form locks every grid whatever
				// AllowToSavePrices says.
				if(myReadOnly)
				{
					myMainGrid.Editable = false;
					myPriceSchemaGrid.Editable = false;
					myLineGrid.Editable = false;
					myCostSchemaGrid.Editable = false;
					myCostTypeGrid.Editable = false;
				}
				FormMode = BxFormMode.fm_OK_MODE;
			}
			
			finally
			{
				UnFreeze();
			}
		}

		public override void OnFolderPaneSelected(BxItemEvent eventData, BxBubbleEvent bubbleEvent, int paneLevel)
		{
			// Freeze and UnFreeze wrap the tab switch so the pane change is drawn once.
			Freeze();
			base.OnFolderPaneSelected(eventData, bubbleEvent, paneLevel);

			// When Structure is opened, the last sub-tab is clicked once so its pane actually
			// shows. That click raises this event again, and the cleared flag stops it from
			// clicking a second time. On that pass, the now-selected sub-tab is recorded instead.
			if (myLinePane.Folder.Selected)
			{
				if ((myLastSubFolder == null) || (myActivateSubFolder == false))
				{
					if (myCostTypePane.Folder.Selected)
					{
						myLastSubFolder = myCostTypePane.UniqueID;
					}
					else
					{
						myLastSubFolder = myCostSchemaPane.UniqueID;
					}
				}
				if (myActivateSubFolder)
				{
					myActivateSubFolder = false;
					ClickButton(myLastSubFolder);
				}
			}
			else
			{
				// Leaving Structure re-arms the flag, so the next return restores the sub-tab.
				myActivateSubFolder = true;
			}
			UnFreeze();
		}

		public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Click(eventData, bubbleEvent);
			// Selection is read only after the grid has handled the click.
			if (!eventData.BeforeAction)
			{
				switch (eventData.ItemUID)
				{
					case UID_MainGrid:
						// Only an in-range row replaces the selection; a click outside it, such as
						// row -1, keeps the old selection but still refreshes.
						if ((0 <= eventData.Row) && (eventData.Row < myMainGrid.RowCount))
						{
							myMainGrid.AsGridRows.SelectedRows.Clear();
							myMainGrid.AsGridRows.SelectedRows.Add(eventData.Row);
						}
						OnSelectionChanged();
						break;
					case UID_LineGrid:
						// The structure grid works the same way, so one selected line drives the
						// sub-tabs.
						if ((0 <= eventData.Row) && (eventData.Row <= myLineGrid.RowCount))
						{
							myLineGrid.AsGridRows.SelectedRows.Clear();
							myLineGrid.AsGridRows.SelectedRows.Add(eventData.Row);
						}
						OnSelectionChanged();
						break;
				}

			}
		}

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
			if (bubbleEvent.Value)
			{
				// Setting bubbleEvent to false cancels the tick, so rows without a price list can
				// never be marked for saving.
				if (eventData.BeforeAction)
				{
					if ((eventData.ItemUID == UID_SchemaGrid) && (eventData.ColUID == COLID_SavePrice))
					{
						if (eventData.Row >= 0)
						{
							string tmpPriceList = myPriceSchemaGrid.GetValueString(CalcResPriceSchemaTable.PriceListColumn, eventData.Row);
							if (BxCoreUtility.IsEmpty(tmpPriceList))
								bubbleEvent.Value = false;
						}
					}
				}
				else
				{
					if ((eventData.ItemUID == UID_SchemaGrid) && (eventData.ColUID == COLID_SavePrice))
					{
						// Ticking a checkbox keeps the form in OK mode.
						if (FormMode != BxFormMode.fm_OK_MODE)
							FormMode = BxFormMode.fm_OK_MODE;
					}
					else if (AllowToSavePrices && (eventData.ItemUID == UID_ButtonSavePrices))
					{
						// Builds one price row for each checked schema row. All rows use the item
						// code of the selected product, so only that product's prices are saved.
						BxPPSDataSet.MaCCCalculatedPriceDataTable updatedPrices = BxPPSDataSet.Me.NewMaCCCalculatedPriceDataTable();

						for (int i = 0; i < myPriceSchemaGrid.RowCount; i++)
						{
							bool savePrice = myPriceSchemaGrid.GetValueBool(COLID_SavePrice, i);
							if (savePrice)
							{
								BxPPSDataSet.MaCCCalculatedPriceRow newRow = updatedPrices.NewMaCCCalculatedPriceRow();
								// The grid row index serves as code and name, which keeps the rows
								// distinct within the table.
								newRow.SetCodeAndName(i, true);
								newRow.ItemCodeTrans = myMainGrid.GetValueString(CalcResHeaderTable.ItemCodeColumn, mySelectedObject);
								newRow.PriceListTrans = myPriceSchemaGrid.GetValueInt(CalcResPriceSchemaTable.PriceListColumn, i);
								newRow.NewPriceTrans = myPriceSchemaGrid.GetValueDecimal(CalcResPriceSchemaTable.NewPriceColumn, i);
								newRow.CurrencyTrans = myPriceSchemaGrid.GetValueString(CalcResPriceSchemaTable.CurrencyColumn, i);
								newRow.UpdateItTrans = true;
								updatedPrices.AddMaCCCalculatedPriceRow(newRow);
							}
						}
						// Nothing checked: only a hint is shown and nothing is sent.
						if (updatedPrices.Count == 0)
						{
							App.ShowBlueText(L.NoRowSelected);
						}
						else
						{
							// The result flag picks the success or error message; the grid is left
							// unchanged either way.
							bool saved = App.BLLModulesManager.GetBLLModule().MaCCPriceListUpdate(App.DBConnectionParams, updatedPrices, true);
							if (saved)
								App.ShowGreenText(L.SelectedPricesSuccessfullySaved);
							else
								App.ShowErrorText(L.SelectedPricesCouldNotBeSaved);
						}
					}
				}
			}
		}

		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Validate(eventData, bubbleEvent);
			// Editing the new price would otherwise leave OK mode; the form keeps OK as its only
			// supported mode.
			if (bubbleEvent.Value && !eventData.BeforeAction)
			{
				if (FormMode != BxFormMode.fm_OK_MODE)
					FormMode = BxFormMode.fm_OK_MODE;
			}
		}

		/// <summary>
		/// Works on two levels: the selected product reloads the price-schema and structure grids,
		/// and the selected line reloads the cost-schema and cost-type grids. With no selection,
		/// row 0 is used and selected.
		/// </summary>
		protected virtual void OnSelectionChanged()
		{
			Freeze();
			if (myMainGrid.AsGridRows.Count > 0)
			{

				int tmpSelectedObject = 0;
				int[] selectedObjArr = myMainGrid.GetSelectedRows();
				if (selectedObjArr.Length == 0)
				{
					myMainGrid.AsGridRows.SelectedRows.Add(0);
				}
				else
				{
					tmpSelectedObject = selectedObjArr[0];
				}
				// A change of product resets mySelectedLine to -1, so the line details below are
				// reloaded too.
				if (mySelectedObject != tmpSelectedObject)
				{
					mySelectedObject = tmpSelectedObject;

					myRowTypeColumn.ValidValues = BxPPSDataSet.VVBOMRowType.Me;

					if (CalculatedObjects != null)
					{
						#region added for PPM
						BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result_object = (BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow)CalculatedObjects[tmpSelectedObject];

						//Artikelnamen holen
						List<string> itemCodes = new List<string>();
						// Collects all line codes so the names come from one item query instead of
						// one per line.
						foreach (BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line in result_object.Lines)
						{
							itemCodes.Add(line.ItemCodeTrans);
						}
						BxPPSDataSet.ItemsDataTable itdt = App.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, itemCodes);
						// A duplicate item code keeps its first name.
						BxDictionary<string, string> itemcodenamewrk = new BxDictionary<string,string>(BxCoreUtility.DictionaryEqualityComparer);
						foreach (BxPPSDataSet.ItemsRow itrw in itdt)
						{
							if (!itemcodenamewrk.ContainsKey(itrw.ItemCodeSBO))
								itemcodenamewrk.Add(itrw.ItemCodeSBO, itrw.ItemNameSBO);
						}
						foreach (BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow line in result_object.Lines)
						{
							// A line whose code is no item (a resource line) has no name.
							line.ItemNameTrans = itemcodenamewrk.ContainsKey(line.ItemCodeTrans) ? itemcodenamewrk[line.ItemCodeTrans] : null;
						}

						#endregion

						//calcResPriceSchemaLine
						BxPPSDataObjectSet.MaCCCalculatedPriceSchemaLineObjectList calcResPriceSchemaLine = result_object.PriceSchemaLines;
						BxPPSDataSet.MaCCCalculatedPriceSchemaLineDataTable calcResPriceSchemaLineDataTable = BxPPSDataSet.Me.NewMaCCCalculatedPriceSchemaLineDataTable();
						// The object lists are copied into data tables because the grids take
						// tables. Valid values are set after SetData so the combo columns can show
						// descriptions.
						calcResPriceSchemaLine.SaveToDataTableWithAllProperties(calcResPriceSchemaLineDataTable);
						myPriceSchemaGrid.SetData(calcResPriceSchemaLineDataTable);
						myPriceListColumn.ValidValues = Calculator.PriceListVV;
						myIntermediateCostColumn.ValidValues = IntermediateCostVV;

						//calcResObjectLine
						BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectList calcResObjectLine = result_object.Lines;
						BxPPSDataSet.MaCCCalculatedObjectLineDataTable calcResObjectLineDataTable = BxPPSDataSet.Me.NewMaCCCalculatedObjectLineDataTable();
						calcResObjectLine.SaveToDataTableWithAllProperties(calcResObjectLineDataTable);
						myLineGrid.SetData(calcResObjectLineDataTable);
					}
					else
					{
						// The stored set gives the same lines whatever product row is selected.
						myPriceSchemaGrid.SetData(myCalculationSet.CalculationResultLines);
						myLineGrid.SetData(myCalculationSet.CalculationResultStructures);
					}
					mySelectedLine = -1;
				}
				int tmpSelectedLine = 0;
				int[] selectedLineArr = myLineGrid.GetSelectedRows();
				if (selectedLineArr.Length == 0)
				{
					myLineGrid.AsGridRows.SelectedRows.Add(0);
				}
				else
				{
					tmpSelectedLine = selectedLineArr[0];
				}
				if (mySelectedLine != tmpSelectedLine)
				{
					mySelectedLine = tmpSelectedLine;
					if (myCalculator != null)
					{
						// Refetched from the current product index, which may be unchanged from
						// the last call.
						BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow result_object = (BxPPSDataObjectSet.MaCCCalculatedObjectObjectRow)CalculatedObjects[tmpSelectedObject];

						BxPPSDataSet.MaCCCalculatedCostSchemaLineDataTable calcResCostSchemaLineDataTable = BxPPSDataSet.Me.NewMaCCCalculatedCostSchemaLineDataTable();
						BxPPSDataObjectSet.MaCCCalculatedCostSchemaLineObjectList calcResCostSchemaLine =
							((BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow)result_object.Lines[tmpSelectedLine]).CostSchemaLines;
						calcResCostSchemaLine.SaveToDataTableWithAllProperties(calcResCostSchemaLineDataTable);
						myCostSchemaGrid.SetData(calcResCostSchemaLineDataTable);

						//wenn header, dann ergebnis gelb färben -> color mit 0xAABBGG
						if (((BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow)result_object.Lines[tmpSelectedLine]).IsHeaderTrans)
						{
							// On systems below this version, header lines show their result column
							// in yellow. Other lines copy the intermediate cost column's color
							// back to undo that.
							if (App.DBConnectionParams.SBOVersion < BxSBOVersion.Sbo2005Pl00)
							{
								//thanks SAP: works since 8.8
								myResultInCostSchemaColumn.Column.BackColor = BxCoreUtility.ColorToInt32(System.Drawing.Color.Yellow);
								myCostSchemaGrid.IsSelectedByHeader = true;
							}
						}
						else
						{
							if (App.DBConnectionParams.SBOVersion < BxSBOVersion.Sbo2005Pl00)
							{
								myResultInCostSchemaColumn.Column.BackColor = myIntermediateCostColumn.Column.BackColor;
								myCostSchemaGrid.IsSelectedByHeader = false;
							}
						}
						myIntermediateCostInCostSchemaColumn.ValidValues = IntermediateCostVV;

						BxPPSDataSet.MaCCCalculatedCostTypeOfObjectLineDataTable calcResCostTypeLineDataTable = BxPPSDataSet.Me.NewMaCCCalculatedCostTypeOfObjectLineDataTable();
						BxPPSDataObjectSet.MaCCCalculatedCostTypeOfObjectLineObjectList calcResStructureCostTypeLine =
							((BxPPSDataObjectSet.MaCCCalculatedObjectLineObjectRow)result_object.Lines[tmpSelectedLine]).CostTypes;
						calcResStructureCostTypeLine.SaveToDataTableWithAllProperties(calcResCostTypeLineDataTable);
						myCostTypeGrid.SetData(calcResCostTypeLineDataTable);
						// Gives the cost-type grid the product's production order and item code
						// for its links.
						myCostTypeGrid.ProductionOrder = result_object.ProductionOrderTrans;
						myCostTypeGrid.ProductTree = result_object.ItemCodeTrans;
					}
					else
					{
						// The stored set looks up the cost schema and cost types by the selected
						// structure row's Code.
						myCostSchemaGrid.SetData(myCalculationSet.GetCostSchemaFor(myCalculationSet.CalculationResultStructures[tmpSelectedLine].Code));
						if (myCalculationSet.CalculationResultStructures[tmpSelectedLine].IsHeader)
						{
							if (App.DBConnectionParams.SBOVersion < BxSBOVersion.Sbo2005Pl00)
							{
								//thanks SAP: works since 8.8
								myResultInCostSchemaColumn.Column.BackColor = BxCoreUtility.ColorToInt32(System.Drawing.Color.Yellow);
							}
						}
						else
						{
							if (App.DBConnectionParams.SBOVersion < BxSBOVersion.Sbo2005Pl00)
							{
								myResultInCostSchemaColumn.Column.BackColor = myIntermediateCostColumn.Column.BackColor;
							}
						}
						myCostTypeGrid.SetData(myCalculationSet.GetCostTypeFor(myCalculationSet.CalculationResultStructures[tmpSelectedLine].Code));
					}
				}
			}
			UnFreeze();
		}

		/// <summary>
		/// Copied from the calculator in InitializeComponent; false when a stored set is shown.
		/// </summary>
		protected bool DebugCalcResult;

		/// <summary>
		/// Unbound checkbox column ID, read back with GetValueBool when saving.
		/// </summary>
		public const string COLID_SavePrice = "BXPSVPRC";

		/// <summary>
		/// Loaded from the business layer on first use and kept for the form's lifetime. Both
		/// intermediate cost columns share it.
		/// </summary>
		protected BxValidValues IntermediateCostVV
		{
			get
			{
				if (myIntermediateCostVV == null)
				{
					myIntermediateCostVV = App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues(App.DBConnectionParams, true);
				}
				return myIntermediateCostVV;
			}
		}
	}
}
