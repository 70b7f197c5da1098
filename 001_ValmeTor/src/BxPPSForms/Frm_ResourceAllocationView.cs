/*
 * Lets the user filter resource (work-center) allocations by resource type, resource, feature,
 * product, operation, production order and line, and a date range, and lists the matching rows in
 * a grid, with capacities shown in a chosen time unit. The extra constructors preset some filters
 * through the Display methods, which then call Refresh. Refresh reads every filter field, widens
 * empty dates, looks up the production order by number and series, runs the query and fills the
 * grid. The production order series is stored in myProductionOrderSeries, which is updated on
 * pick, on doc number change and by the Display methods. The MRPAlloc_UseMultiDimensionAllocation
 * setting picks the title and labels, and decides whether the resource type combo is shown and
 * whether the resource and feature fields start enabled.
 */
#region Using directives

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace ValmeTor.BxPPSForms
{
#region Frm_ResourceAllocationView

	/// <summary>
	/// This form will be used  for viewing the resource allocation. It will show 
	///  - first part some filter information, like for which workcenter the allocation should be reviewed,
	///     from which date up to which date - this will be used for querying the resource allocations
	///  - the second part will be a grid  showing the result of the query. 
	/// </summary>

	public class Frm_ResourceAllocationView : BxPPSFormDA
	{
		#region Constants
		/// <summary>
		/// Passed to the base constructor as the form type of this form.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPPSWcAl";
		/// <summary>
		/// Unique ID of the Refresh button; ItemEvent_ItemPressed compares the pressed item against
		/// it.
		/// </summary>
		protected const string BUTTON_Refresh = "BTRfrs";
		private const string UID_EMPLOYEECFLOBJECT = "171";
        private const string UID_ITEMCFLOBJECT = "4";

		private const string UID_EMPLOYEECFL = "CFLEmpl";
        private const string UID_ITEMCFL = "CFLItem";
        
		/// <summary>
		/// Used both as the doc-number edit text UID and as the key for looking up its Choose From
		/// List in ItemEvent_ChooseFromList.
		/// </summary>
		private const string UID_DOCNUMBEREDITTEXT = "DocNum";
		private const string UID_PRODUCTCODEEDITTEXT = "PrdCode";
		private const string UID_OPERATIONCODEEDITTEXT = "OperCode";
		private const string UID_DOCLINEEDITTEXT = "DocLine";
		/// <summary>
		/// Same literal as the UID given to the resource type combo in InitializeComponent;
		/// ItemEvent_ComboSelect relies on the two matching.
		/// </summary>
		private const string UID_RESTYPE = "BxResTy";
		#endregion

		#region Variables
		#region UI Components
        private BxLabeledItem myResourceType;
        private BxPPSResourceFKFieldSet myResourceFKFieldSet;
        private BxPPSResourceFeatureFKFieldSet myResourceFeatureFKFieldSet;

        private BxPPSItemFKFieldSet myProductCodeFKFieldSet;
        private BxPPSItemFKFieldSet myOperationCodeFKFieldSet;

		private BxPPSProdOrderFKFieldSet myProdOrderDocNumFKFieldSet;
		private BxLabeledItem myDateFrom;
		private BxLabeledItem myDateTo;
		private BxLabeledItem myDocLine;
		private BxLabeledItem myCapacityUoM ;
		private Grd_ResourceAllocationView myResourceAllocationGrid;
		#endregion

		/// <summary>
		/// Series of the selected production order; NULL_Int until a Display method, a pick or a
		/// doc number change sets it. The link button reads it.
		/// </summary>
		private int myProductionOrderSeries = BxCoreUtility.NULL_Int;
		/// <summary>
		/// Set true only around the programmatic series combo selection in InitializeComponent, so
		/// ItemEvent_ComboSelect ignores that selection entirely, base call included.
		/// </summary>
		private bool mySkipComboSelectEvent = false;

        

        /// <summary>
        /// Last non-All resource type chosen; it is only written for non-All choices. Choosing
        /// Machine then Labor clears the resource and feature fields, while choosing the same type
        /// again keeps them.
        /// </summary>
        protected BxPPSDataSet.VVOperationResourceTypeEnum myPreviousResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.All;

		#endregion

		#region Constructors
		/// <summary>
		/// The title depends on the multi-dimension allocation setting; the form is created at 780
		/// by 370.
		/// </summary>
		public Frm_ResourceAllocationView( ValmeTor app)
		: base((BxApplication)app, FORM_TYPE_CODE, app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? L.ResourceAllocations : L.WorkCenterAllocations, 780, 370, 2)
		{
		}
        /// <summary>
        /// Needs the form items to exist once the chained constructor returns, because
        /// DisplayWorkCenterAllocations writes into them right away.
        /// </summary>
        public Frm_ResourceAllocationView(ValmeTor app, string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType )
            : this( app)
        {
            DisplayWorkCenterAllocations(resourceCode, resourceType);
		}

        public Frm_ResourceAllocationView(ValmeTor app, int docEntry)
        : this( app)
        {
            DisplayProdOrderDocNumAllocations(docEntry);
        }
		public Frm_ResourceAllocationView( ValmeTor app, int docEntry, int docLine)
		: this( app)
		{
			DisplayOperationAllocations(docEntry, docLine);
		}

		#endregion

		#region Orientation

		/// <summary>
		/// Sets the type and the typed code, then loads the resource by code and type and writes
		/// back the Code from that row, so the field holds the code as stored before Refresh runs.
		/// </summary>
		protected void DisplayWorkCenterAllocations( string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
		{
			
            myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(resourceType);
            myResourceFKFieldSet.ValueAsString = resourceCode;
            
            
            BxPPSDataSet.IResourceRow workCenter = App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, resourceCode, resourceType);
            myResourceFKFieldSet.ValueAsString = workCenter.Code;

            Refresh();
		}

		/// <summary>
		/// Leaves the line field empty, so GetDocLine yields -1 and the query covers every line of
		/// the order.
		/// </summary>
		protected void DisplayProdOrderDocNumAllocations( int docEntry)
		{
			BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
			myProdOrderDocNumFKFieldSet.SetValuesForProdOrder(productionOrder);
			myProductionOrderSeries = productionOrder.SeriesSBO;

			Refresh();
		}

		/// <summary>
		/// Same as DisplayProdOrderDocNumAllocations, but also narrows to one line. The value is
		/// written to the field as given, and GetDocLine later subtracts 1 from it.
		/// </summary>
		protected void DisplayOperationAllocations( int docEntry, int docLine)
		{
			BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
			myProdOrderDocNumFKFieldSet.SetValuesForProdOrder(productionOrder);
			myProductionOrderSeries = productionOrder.SeriesSBO;

			myDocLine.ValueAsInt = docLine;

			Refresh();
		}
		#endregion

		#region Choose From List

        public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
		{
			base.OnCFLElementsPicked(result, context);

			// Only picks on the production order doc-number field update the stored series, read
			// back from the series combo.
			if(context.ItemUID == myProdOrderDocNumFKFieldSet.DataEntryItemUniqueID )
			{
				myProductionOrderSeries = GetCurrentSeriesProductionOrder();
			}
        }

        private int GetCurrentSeriesProductionOrder()
		{
			// Reads the selected series combo value and converts it with BxCoreUtility.ToInt. At
			// startup the empty entry is selected, and the CFL filter code only uses series
			// greater than 0.
			return BxCoreUtility.ToInt((myProdOrderDocNumFKFieldSet.SeriesComboBox.Selected as IValidValue).Value);
		}
		#endregion

		#region Events

        public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
		{
			base.OnProdOrderDocNumChanged(uid, po);
			// Keeps the stored series in step with the production order just entered in this
			// form's doc-number field.
			if(uid == myProdOrderDocNumFKFieldSet.DataEntryItemUniqueID )
			{
				myProductionOrderSeries = po.SeriesSBO;
			}
		}

		/// <summary>
		/// For this form's doc-number field, the CFL query uses the series currently selected in
		/// the combo, not the stored one.
		/// </summary>
		public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
		{
			if(myProdOrderDocNumFKFieldSet.DataEntryItemUniqueID == editTextUID)
			{
				return GetCurrentSeriesProductionOrder();
			}
			else
			{
				return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
			}
		}
		#endregion

		#region Event handling

        public override void ItemEvent_Click( BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Click( eventData, bubbleEvent);

            if (eventData.BeforeAction)
			{
                // Runs before the default action. Setting bubbleEvent to false cancels the default
                // link behavior, and the SBO production order form is opened by the order's
                // absolute entry instead. Nothing opens if no order matches the number and the
                // stored series.
                if (eventData.ItemUID == myProdOrderDocNumFKFieldSet.LinkedButtonUniqueID)
                {
                    #region Prod. Order Docnum Link button
                    bubbleEvent.Value = false;

					BxPPSDataObjectSet.ProductionOrdersObjectRow po =
						App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(
							App.DBConnectionParams, myProdOrderDocNumFKFieldSet.ValueAsInt, this.myProductionOrderSeries);

					if (po != null)
						App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, po.AbsoluteEntrySBO.ToString());

                    #endregion
                }
            }
        }

        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == myProdOrderDocNumFKFieldSet.DataEntryItemUniqueID)
                {
                    ChooseFromList chooseFromList = myProdOrderDocNumFKFieldSet.SBOFormChooseFromLists.Item(UID_DOCNUMBEREDITTEXT);
                    Conditions conditions = chooseFromList.GetConditions();
                    // Resets the conditions to an empty set each time the list opens, so
                    // conditions from earlier openings don't pile up.
                    conditions.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    int series = GetCurrentSeriesProductionOrder();
                    Condition condition;
                    // A series filter is added only for a positive series. Its cr_AND relationship
                    // joins it to the status condition added next.
                    if (series > 0)
                    {
                        condition = conditions.Add();
                        condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                        condition.Operation = BoConditionOperation.co_EQUAL;
                        condition.CondVal = series.ToString();
                        condition.Relationship = BoConditionRelationship.cr_AND;
                    }

                    // This condition is always added, so the list only offers released production
                    // orders.
                    condition = conditions.Add();
                    condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn);
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released);

                    chooseFromList.SetConditions(conditions);
                }
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                #region Refresh button
                // Acts after the press has been processed; the base handler runs last whether or
                // not Refresh ran.
                if (eventData.ItemUID == BUTTON_Refresh)
                {
                    Refresh();
                }
                #endregion
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

		#endregion

        #region Initialization
        /// <summary>
        /// Builds the form in two item boxes: resource type, feature, resource, product code and
        /// operation code in the first, and dates, production order, line and capacity UoM in the
        /// second, with the grid below. The feature and resource field sets are tied to the
        /// resource type combo. When not loaded from SRF, an empty series entry is added and
        /// selected while mySkipComboSelectEvent is set. Capacity UoM values come from the
        /// conversion module's time units and are added only when not loaded from SRF, after
        /// base.InitializeComponent.
        /// </summary>
        public override void InitializeComponent()
		{
			SBOForm.AutoManaged = false;

			SupportedModes = 1;
            #region items

            BxItemBox resourceRegionItemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            myResourceType = resourceRegionItemBox.AddLabeledComboBox(L.ResourceType, "BxResTy", 0, BxPPSDataSet.VVOperationResourceType.Me);

            myResourceFeatureFKFieldSet = AddResourceFeatureFKFieldSet
                (resourceRegionItemBox,
                myResourceType,
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.FeatureTransColumn),
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.FeatureNameTransColumn),
                L.Feature, true, false);
            myResourceFKFieldSet = AddResourceFKFieldSet
                (resourceRegionItemBox,
                myResourceType,
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn),
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.WorkCenterNameTransColumn),
                App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? L.Resource : L.WorkCenter, true, false);


            myProductCodeFKFieldSet = AddItemFKFieldSet(resourceRegionItemBox, UID_PRODUCTCODEEDITTEXT, L.ProductCode, true, false, false);
            myOperationCodeFKFieldSet = AddItemFKFieldSet(resourceRegionItemBox, UID_OPERATIONCODEEDITTEXT, L.OperationCode, true, false, true);

			BxItemBox firstRegionItemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 2, true));
            myDateFrom = firstRegionItemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.DateFromColumn, 64, 0);
            myDateTo = firstRegionItemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.DateToColumn, 64, 0);


			myProdOrderDocNumFKFieldSet = AddProdOrderFKFieldSet(
				firstRegionItemBox,
				UID_DOCNUMBEREDITTEXT, L.PrOrdNo, true, false, true);
			if (!LoadedFromSRF)
			{
				myProdOrderDocNumFKFieldSet.SeriesComboBox.ValidValues.Add(String.Empty, String.Empty);
			}
			this.mySkipComboSelectEvent = true;
			myProdOrderDocNumFKFieldSet.SeriesComboBox.Select(String.Empty, BoSearchKey.psk_ByValue);
			this.mySkipComboSelectEvent = false;

			myDocLine = firstRegionItemBox.AddLabeledEditText( L.PrOrdLine, UID_DOCLINEEDITTEXT, 0, BxLinkedObject.ProductionOrder, UID_DOCLINEEDITTEXT, null, BxDataType.NormalText, 8);

            
			myCapacityUoM = firstRegionItemBox.AddLabeledComboBox(L.CapacityUoM, "AllCapUoM", 0);
			myCapacityUoM.DataEntryItem.DisplayDesc = false; 
            #endregion

            myResourceAllocationGrid = App.ServiceManager.UIFactory.NewGrd_ResourceAllocationView( this, new BxLayoutConditions(2, true, 5, false), "WCAGrd", 13);
			AddButton( L.Refresh, BUTTON_Refresh);

			AddCancelButton();
			base.InitializeComponent();

            #region Initialize Capacity UoM
            if (!LoadedFromSRF)
			{
                BxPPSDataSet.TimeUnitsDataTable timeUnitsTable = App.BLLModulesManager.GetUnitConversionModule().TimeUnits;
                foreach (BxPPSDataSet.TimeUnitsRow timeUnitRow in timeUnitsTable)
                {
                    myCapacityUoM.DataEntryAsComboBox.ValidValues.Add(timeUnitRow.Code, timeUnitRow.Name);
                }
			} 
            #endregion
        }

        #endregion

        #region loaded

        protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();
			// Add mode and navigation are switched off only for forms not loaded from SRF.
			if ( !LoadedFromSRF)
			{
				EnableAddModeMenu = false;
				EnableNavigationButtons = false;
			}
			// Date-from defaults to now, while date-to is left alone. Refresh turns an empty
			// date-to into MAX_Date, so by default the query runs from now onward.
			myDateFrom.ValueAsDateTime = App.GetDateTimeNow();
			EmptyResourceAndFeatureFields();
			// Selects the configured default display time unit; GetTimeUoM reads this selection on
			// every refresh.
			myCapacityUoM.DataEntryAsComboBox.Select(App.ServiceManager.ConfigService.DisplayTimeUoMDefault, BoSearchKey.psk_ByValue);
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

            #region Hide/manage production components

            // In single-dimension mode the type is fixed to Machine. In multi-dimension mode it
            // starts at All, which ItemEvent_ComboSelect treats as clearing and disabling the
            // resource and feature fields.
            if (!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
            {
                myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.Machine);
            }
            else
            {
                myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.All);
            }
            
            //Move focus in order to trigger combo select
            myResourceFeatureFKFieldSet.DataEntryItem.Click(BoCellClickType.ct_Regular);

			// Resource and feature fields start enabled only in single-dimension mode. In
			// multi-dimension mode they stay off until a specific type is chosen.
			SetResourceAndFeatureFieldsEnabled( !App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
			SetResourceTypeVisible(App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation );
            #endregion

            // Puts the form in OK mode once the load is complete.
            FormMode = BxFormMode.OK;
		}
		#endregion

        #region items

        protected void SetResourceAndFeatureFieldsEnabled(bool enabled)
		{
			myResourceFKFieldSet.Enable = enabled;
			myResourceFeatureFKFieldSet.Enable = enabled;
		}
		/// <summary>
		/// Hiding the type combo moves each field set up one row to close the gap. Operation takes
		/// product's top, product takes resource's, resource takes feature's, and feature takes the
		/// combo's.
		/// </summary>
		protected void SetResourceTypeVisible(bool visible)
		{
			myResourceType.Visible = visible;
			if( !visible)
			{
                //moves all items Up

                //OperationCode
                Item dataEntryItem = this.myOperationCodeFKFieldSet.DataEntryItem;
                Item rightDataEntryItem = this.myOperationCodeFKFieldSet.RightDataEntryItem;
                Item choseFromListButton = this.myOperationCodeFKFieldSet.ChooseFromListButton;

                // The order runs bottom to top, so each set copies the top of the set above it
                // before that set is itself moved.
                myOperationCodeFKFieldSet.LabelItem.Top = myProductCodeFKFieldSet.Top;
                choseFromListButton.Top = dataEntryItem.Top = rightDataEntryItem.Top = myProductCodeFKFieldSet.Top ;
                // The linked button sits 2 units below its data entry item, matching the other
                // sets.
                myOperationCodeFKFieldSet.LinkedButtonItem.Top = myOperationCodeFKFieldSet.DataEntryItem.Top + 2;

                //ProductCode
                dataEntryItem = this.myProductCodeFKFieldSet.DataEntryItem;
                rightDataEntryItem = this.myProductCodeFKFieldSet.RightDataEntryItem;
                choseFromListButton = this.myProductCodeFKFieldSet.ChooseFromListButton;

                myProductCodeFKFieldSet.LabelItem.Top = myResourceFKFieldSet.Top;
                choseFromListButton.Top = dataEntryItem.Top = rightDataEntryItem.Top = myResourceFKFieldSet.Top ;
                myProductCodeFKFieldSet.LinkedButtonItem.Top = myProductCodeFKFieldSet.DataEntryItem.Top + 2;

                //ResourceCode = Workcenter...
                dataEntryItem = this.myResourceFKFieldSet.DataEntryItem;
                rightDataEntryItem = this.myResourceFKFieldSet.RightDataEntryItem;
                choseFromListButton = this.myResourceFKFieldSet.ChooseFromListButton;

                myResourceFKFieldSet.LabelItem.Top = myResourceFeatureFKFieldSet.Top;
                choseFromListButton.Top = dataEntryItem.Top = rightDataEntryItem.Top = myResourceFeatureFKFieldSet.Top ;
                myResourceFKFieldSet.LinkedButtonItem.Top = myResourceFKFieldSet.DataEntryItem.Top + 2;
                
                //Feature
                dataEntryItem = this.myResourceFeatureFKFieldSet.DataEntryItem;
                rightDataEntryItem = this.myResourceFeatureFKFieldSet.RightDataEntryItem;
                choseFromListButton = this.myResourceFeatureFKFieldSet.ChooseFromListButton;

                myResourceFeatureFKFieldSet.LabelItem.Top = myResourceType.Top;
                choseFromListButton.Top = dataEntryItem.Top = rightDataEntryItem.Top = myResourceType.Top ;
                myResourceFeatureFKFieldSet.LinkedButtonItem.Top = myResourceFeatureFKFieldSet.DataEntryItem.Top + 2;
            }
		}

        /// <summary>
        /// The product code CFL is limited to items flagged as inventory items. Other fields get
        /// the base clause.
        /// </summary>
        public override string ItemGetWhereClauseForCFL(string editTextUID)
        {
            if (editTextUID == UID_PRODUCTCODEEDITTEXT)
            {
                return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.Items.InventoryItemSBOColumn, true);
            }
            else
            {
                return base.ItemGetWhereClauseForCFL(editTextUID);
            }
        }

		protected string GetOperationCode()
		{
			return GetFieldValue( UID_OPERATIONCODEEDITTEXT);
		}

		protected string GetProductCode()
		{
			return GetFieldValue( UID_PRODUCTCODEEDITTEXT);
		}

		protected int GetDocNumber()
		{
			return GetFieldValueInt( UID_DOCNUMBEREDITTEXT);
		}

		/// <summary>
		/// Turns the shown line into the query's line index: field 3 gives 2, and any value of 0 or
		/// less gives -1, meaning no line filter.
		/// </summary>
		protected int GetDocLine()
		{
            int docline = GetFieldValueInt(UID_DOCLINEEDITTEXT);
            if (docline > 0) return docline - 1;
            return -1;
		}

		/// <summary>
		/// Returns the code of the time unit selected in the capacity combo, as added from
		/// TimeUnitsRow.Code.
		/// </summary>
		public string GetTimeUoM()
		{
			return (myCapacityUoM.DataEntryAsComboBox.Selected as IValidValue).Value;
		}

        #endregion

        #region item event handling

        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
			// While the flag is set, nothing happens here, and base.ItemEvent_ComboSelect is not
			// called either.
			if (!mySkipComboSelectEvent)
			{
				if (!eventData.BeforeAction)
				{
					if (eventData.ItemUID == myCapacityUoM.DataEntryItemUniqueID)
					{
						// A unit change only passes the new unit to the grid's RefreshGrid. It
						// doesn't call Refresh, so the filters are not queried again.
						myResourceAllocationGrid.RefreshGrid(this.GetTimeUoM());
					}
                    else if (eventData.ItemUID == UID_RESTYPE)
                    {
						BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum( myResourceType.ValueAsInt);
						// All clears the resource and feature fields and disables them. A specific
						// type enables them and clears them only when the type differs from
						// myPreviousResourceType.
						if( BxPPSDataSet.VVOperationResourceTypeEnum.All == resourceType)
                        {//NOT FOR BxPPSDataSet.VVOperationResourceTypeEnum.MachinesAndResources
							EmptyResourceAndFeatureFields();
							SetResourceAndFeatureFieldsEnabled( false);
						}
                        else
                        {
                            if (myPreviousResourceType != resourceType)
                            {
                                EmptyResourceAndFeatureFields();
                                myPreviousResourceType = resourceType;
                            }
                            SetResourceAndFeatureFieldsEnabled(true);
                        }
                    }
                }
                base.ItemEvent_ComboSelect(eventData, bubbleEvent);
            }
        }
		#endregion

		/// <summary>
		/// Clears both codes and their descriptions in the resource and feature field sets.
		/// </summary>
		protected void EmptyResourceAndFeatureFields()
		{
			myResourceFKFieldSet.SetValues(String.Empty, String.Empty);
            myResourceFeatureFKFieldSet.SetValues(String.Empty, String.Empty);
        }

        private SAPbouiCOM.ChooseFromListCreationParams CreateCFLCreationParams(string uniqeID,
            bool multiSelection, string objectType)
        {
            SAPbouiCOM.ChooseFromListCreationParams oCFLCreationParams = null;
            oCFLCreationParams = ((SAPbouiCOM.ChooseFromListCreationParams)(App.SBOApplication.CreateObject(
                SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams)));
            oCFLCreationParams.UniqueID = uniqeID;
            oCFLCreationParams.MultiSelection = multiSelection; // True for multi select type CFL forms
            oCFLCreationParams.ObjectType = objectType;
            return oCFLCreationParams;
        }

		private bool SearchChooseFromListID(string id )
		{
			for( int i=0; i<this.SBOFormChooseFromLists.Count; i++)
			{
				if( id == this.SBOFormChooseFromLists.Item(i).UniqueID)
					return true;
			}
			return false;
		}

		private BxPPSDataSet.VVOperationResourceTypeEnum GetResourceType()
		{
			return BxPPSDataSet.VVOperationResourceType.ToEnum( myResourceType.ValueAsInt );
		}

		private string GetResourceCode()
		{
			return myResourceFKFieldSet.ValueAsString;
		}

		private string GetFeatureCode()
		{
			return myResourceFeatureFKFieldSet.ValueAsString;
		}

		private bool ValidateResourceCode()
		{
			if( IsEmpty( GetResourceCode()))
				return false;
			else if( App.BLLModulesManager.GetBLLModule().WorkCenterGetByCode( App.DBConnectionParams, GetResourceCode()) == null )
				return false;
			else
				return true;
		}

		protected System.DateTime GetDateFrom()
		{
			return myDateFrom.ValueAsDateTime;
		}

		protected System.DateTime GetDateTo()
		{
			return myDateTo.ValueAsDateTime;
		}
		
		#region refresh the grid
		/// <summary>
		/// The form is frozen for the whole refresh, and the outer finally always unfreezes it,
		/// even when the query throws.
		/// </summary>
		protected void Refresh()
		{
            try
            {
                Freeze();

                DateTime from = GetDateFrom();
                DateTime to = GetDateTo();

                // Empty dates become open bounds: with both empty the range is MIN_Date to
                // MAX_Date, and with only date-to set the range starts at MIN_Date.
                if (BxCoreUtility.IsNullDate(from)) from = BxCoreUtility.MIN_Date;
                if (BxCoreUtility.IsNullDate(to)) to = BxCoreUtility.MAX_Date;

                // If date-to is earlier than date-from, an error is shown and the grid keeps its
                // previous rows.
                if (to >= from)
                {
                    // The progress bar has 3 steps and is advanced once; the inner finally stops
                    // it even when the query or the grid fill throws.
                    App.StartProgressBar(L.LoadingData, 3);
                    App.IncrementProgressBar();

                    try
                    {
                        int maxDocNum = myProdOrderDocNumFKFieldSet.ValueAsInt;
                        // The order is resolved with the series currently selected in the combo.
                        // If no order matches, NULL_Int is passed as the doc entry.
                        BxPPSDataObjectSet.ProductionOrdersObjectRow po = 
                            App.BLLModulesManager.GetBLLModule().
                                ProdOrderGetByDocNumAndSeries( 
                                App.DBConnectionParams, myProdOrderDocNumFKFieldSet.ValueAsInt, this.GetCurrentSeriesProductionOrder());

                        BxPPSDataSet.ResourceAllocationDataTable dt =
                            App.BLLModulesManager.GetBLLModule().ResourceAllocationQueryForView(App.DBConnectionParams,
                            GetResourceCode(), GetResourceType(), from, to, GetFeatureCode(), GetProductCode(), po != null ? po.AbsoluteEntrySBO : BxCoreUtility.NULL_Int, GetDocLine(), GetOperationCode());

                        // The result table and the current time unit go to the grid, which decides
                        // how the capacities are shown.
                        myResourceAllocationGrid.FillGrid(dt, this.GetTimeUoM());
                    }
                    finally
                    {
                        App.StopProgressBar();
                    }
                }
                else
                {
                    App.ShowErrorText( L.DateToMustBeGreaterThanOrEqualToDateFrom);
                }
            }
            finally
            {
                UnFreeze();
            }
		}
		#endregion
	}
	#endregion
}
