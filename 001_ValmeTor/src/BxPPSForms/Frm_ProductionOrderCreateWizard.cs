/*
 * Wizard that collects the due date and planned quantity for a new production order when the order
 * form has too many lines to create it the normal way. The calling production order form is
 * disabled while the wizard is open and re-enabled when it closes by either Cancel or Create. The
 * Create button stays disabled until DataReady hands over the BOM and its expanded lines. Pressing
 * Create validates the inputs, saves the order through the parent form, fills its rows and
 * operations cache from the BOM, and closes.
 */
using BxLib;
using BxLibCore;

using ValmeTor;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class Frm_ProductionOrderCreateWizard : BxPPSForm
	{
		public const string FORM_TYPE_CODE = "BXPPROCW";

		private const string UID_MRPSCENARIO = "BXPPSMRPS";

		private const string UID_DataSourceLabel = "BXPPSDSL";
		private const string UID_DisplayDefaults = "BXPPSDSS";

		protected const string UID_CreateButton = "CRTU";

		protected const string UID_SText = "STXT1";
		protected const string UID_SText2 = "STXT2";
		protected const string UID_SText3 = "STXT3";

		BxLabeledItem myItemCodeItem;
		BxLabeledItem myPlannedQuantity;
		BxLabeledItem myDueDate;

		protected SBOFrm_ProductionOrder myProductionOrderForm;
		protected SBOMtx_ProductionOrder myProductionOrderMtx;
		protected string myItemCode;
		protected int myNumProdOrderLines;
		protected BxPPSDataObjectSet.ProductTreesObjectRow myBom;
		protected BxPPSDataObjectSet.ProductTrees_LinesObjectList myBomExpandedLines;

		protected bool myFormClosedWithOK = false;

		public Frm_ProductionOrderCreateWizard( BxApplication app, SBOFrm_ProductionOrder prodOrderForm, SBOMtx_ProductionOrder prodOrderMatrix,
			string itemCode, BxPPSDataObjectSet.ProductTreesObjectRow bom, BxPPSDataObjectSet.ProductTrees_LinesObjectList bomExpandedLines,
			int numProdOrderLines )
			: base( app, FORM_TYPE_CODE, L.ProductionOrderCreateWizard, 300, 120, 2, null,
				new object[] { prodOrderForm, prodOrderMatrix, itemCode, bom, bomExpandedLines, numProdOrderLines } ) { }

		public override void InitializeComponent()
		{
			BxItemBox itemBox = new BxItemBox(
				App, this, true, false, 0.6, new BxLayoutConditions( 2, true, 5 ) );

			itemBox.AddLabel( L.ProductionOrderContainsTooManyLinesFormat( myNumProdOrderLines ), UID_SText );
			itemBox.AddLabel( L.YouMustCreateTheOrderUsingThisDialog, UID_SText2 );
			itemBox.AddLabel( L.____, UID_SText3 );

			myItemCodeItem = itemBox.AddLabeledItemForDataTableColumn(
				BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, 0, BxLinkedObject.Items );
			myDueDate = itemBox.AddLabeledItemForDataTableColumn(
				BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, 0, BxLinkedObject.Undefined );
			myPlannedQuantity = itemBox.AddLabeledItemForDataTableColumn(
				BxPPSDataSet.Me.ProductionOrders.PlannedQuantitySBOColumn, 0, BxLinkedObject.Undefined );

			AddButton( L.Create,UID_CreateButton );


			AddCancelButton();

			AutoManaged = false;


			myProductionOrderForm.DisableForServerForm( this );
		}

		protected override void PreInitialize( object instanceParam )
		{
			if( instanceParam is object[] )
			{
				// The array is the one built in the constructor, so its order (form, matrix, item
				// code, BOM, expanded lines, line count) must stay in step with it. The last three
				// casts throw if a type differs, while the first three yield null.
				object[] instances = (object[]) instanceParam;
				myProductionOrderForm = instances[0] as SBOFrm_ProductionOrder;
				myProductionOrderMtx = instances[1] as SBOMtx_ProductionOrder;
				myItemCode = instances[2] as string;
				myBom = (BxPPSDataObjectSet.ProductTreesObjectRow) instances[3];
				myBomExpandedLines = (BxPPSDataObjectSet.ProductTrees_LinesObjectList) instances[4];
				myNumProdOrderLines = (int) instances[5];
			}

			base.PreInitialize( instanceParam );
		}

		protected override void OnLoadCompleted()
		{
			myItemCodeItem.Enable = false;

			// Enabled later by DataReady, once BOM data exists.
			SetButtonEnabled( UID_CreateButton, false );

			base.OnLoadCompleted();
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			myItemCodeItem.ValueAsString = myItemCode;
			myPlannedQuantity.ValueAsDecimal = myProductionOrderForm.GetPlannedQuantity();
			myDueDate.ValueAsDateTime = myProductionOrderForm.GetDueDate();
		}

		public override void FormEvent_FormClose( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			base.FormEvent_FormClose( eventData, bubbleEvent );

			// After a successful Create, OnOKButtonPressed has already cleared the parent form's
			// disabled state. So only other closes clear it here, once, in the before-action pass.
			if( !myFormClosedWithOK )
			{
				if( eventData.BeforeAction )
				{
					Visible = false;
					myProductionOrderForm.DisableForServerFormClear();
				}
			}
		}

		protected void OnOKButtonPressed( BxBubbleEvent bubbleEvent )
		{
			// Each failed check sets bubbleEvent to false, so the press goes no further and the
			// wizard stays open.
			if( BxCoreUtility.IsNullDate( myDueDate.ValueAsDateTime ) )
			{
				App.ShowErrorText( L.PleaseFillTheDueDateField );
				bubbleEvent.Value = false;
			}
			else if( myPlannedQuantity.ValueAsDecimal <= 0 )
			{
				App.ShowErrorText( L.QuantityMustBePositive );
				bubbleEvent.Value = false;
			}
			else
			{
				Visible = false;
				myFormClosedWithOK = true;
				myProductionOrderForm.DisableForServerFormClear();

				FormMode = BxFormMode.OKMode;

				myProductionOrderForm.SaveNewProdOrderValidateAndReload( myItemCode,
					myPlannedQuantity.ValueAsDecimal, myDueDate.ValueAsDateTime, myBom, myBomExpandedLines );

				// Stops the default handling of the press, since the wizard closes itself below.
				bubbleEvent.Value = false;

				myProductionOrderForm.InitializeProdOrderRowsFromBoMAndFillOperationsCache(
					myItemCode, myBom, myBomExpandedLines );

				Close();
			}
		}

		public override void ItemEvent_ItemPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			if( eventData.BeforeAction && eventData.ItemUID == UID_CreateButton )
				OnOKButtonPressed( bubbleEvent );

			if( bubbleEvent.Value )
				base.ItemEvent_ItemPressed( eventData, bubbleEvent );
		}

		/// <summary>
		/// Replaces the BOM passed at construction with the loaded data, enables Create and brings
		/// the wizard to the front.
		/// </summary>
		public void DataReady( BxPPSDataObjectSet.ProductTreesObjectRow bom, BxPPSDataObjectSet.ProductTrees_LinesObjectList bomExpandedLines )
		{
			myBom = bom;
			myBomExpandedLines = bomExpandedLines;

			SetButtonEnabled( UID_CreateButton, true );

			Select();
		}
	}
}
