using System;
using BxLibCore;
using BxLib;
using BxLibCore.Extensions;
using BxLib.Extensions;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbouiCOM;
using SBOFormDataEvent = SAPbouiCOM.BusinessObjectInfo;
using BxLibCore.Collections;
using BxLib.MD;

namespace ValmeTor.BxPPSForms
{
	public class Fdr_PDCWizardTransactionConfirmation : Fdr_PDCWizardBase
	{
		public class Grd_PDCMaterialQuantitiesSummary : BxGridDA
		{
			#region Constants
			public const string GRIDUID = "GRDPDCMATS";
			#endregion
			#region UI Items
			#region Grid
			protected BxGridColumn myMaterialIDColumn;

			protected BxGridColumn myMaterialCodeColumn;

			protected BxGridColumn myMaterialNameColumn;

			protected BxGridColumn myMaterialTypeColumn;

			protected BxGridColumn myUsedQuantityColumn;
			#endregion
			#endregion

			#region Properties
			new protected ValmeTor App
			{
				get
				{
					return (ValmeTor)base.App;
				}
			}
			#endregion

			#region Constructor
			public Grd_PDCMaterialQuantitiesSummary(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows): 
				base(app, parent, layoutConditions, GRIDUID, rows, false, null)
			{ }
			#endregion


			public override void InitializeComponent()
			{
				myMaterialIDColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.ProductionOrderMaterialLineIDColumn, BoLinkedObject.lf_None);
				myMaterialIDColumn.Editable = false;

				myMaterialCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialCodeColumn, BoLinkedObject.lf_Items);
				myMaterialCodeColumn.Editable = false;

				myMaterialNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialNameTransColumn, BoLinkedObject.lf_None);
				myMaterialNameColumn.Editable = false;

				myMaterialTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialTypeColumn, BoLinkedObject.lf_None);
				myMaterialTypeColumn.Editable = false;
				myMaterialTypeColumn.ComboDisplayDescription = true;

				myUsedQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.UsedQuantityColumn, BoLinkedObject.lf_None);
				myUsedQuantityColumn.Editable = false;

				base.InitializeComponent();
			}

			public void FillGrid(BxPPSDataSet.PDCMaterialQuantitiesDataTable materials)
			{
                while (this.RowCount > 0) base.DeleteRow(this.RowCount - 1);
                this.AppendRows(materials.Rows.Count);

                SBODataTable tbl = GetDataTableData();

                int row = 0;

                foreach (BxPPSDataSet.PDCMaterialQuantitiesRow materialRow in materials)
				{
                    tbl.SetValueString(row, myMaterialIDColumn.UniqueID, materialRow.ProductionOrderMaterialLineID);
                    tbl.SetValueString(row, myMaterialCodeColumn.UniqueID, materialRow.MaterialCode);
                    tbl.SetValueString(row, myMaterialNameColumn.UniqueID, materialRow.MaterialNameTrans);
                    tbl.SetValueInt(row, myMaterialTypeColumn.UniqueID, BxPPSDataSet.VVBOMRowType.ToInt(materialRow.MaterialType));
                    tbl.SetValueDecimal(row, myUsedQuantityColumn.UniqueID, materialRow.UsedQuantity);

                    row++;
				}

                this.SetDataTableData(tbl);
                myMaterialTypeColumn.ValidValues = BxPPSDataSet.VVBOMRowType.Me;

                this.AutoResizeColumnsAndSetRowHeadersWidth();
            }
		}

		public class Grd_PDCProductQuantitiesSummary : BxGridDA
		{
			#region Constants
			public const string GRIDUID = "GRDPDCPRDS";
			#endregion
			#region UI Items
			#region Grid
			protected BxGridColumn myOperationProductCodeColumn;

			protected BxGridColumn myProductCodeColumn;

			protected BxGridColumn myProductNameColumn;

			protected BxGridColumn myProductTypeColumn;

			protected BxGridColumn myCompletedQuantityColumn;

			protected BxGridColumn myRejectedQuantityColumn;
			#endregion
			#endregion

			#region Properties
			new protected ValmeTor App
			{
				get
				{
					return (ValmeTor)base.App;
				}
			}
			#endregion

			#region Constructor
			public Grd_PDCProductQuantitiesSummary(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows): 
				base(app, parent, layoutConditions, GRIDUID, rows, false, null)
			{ }
			#endregion


			public override void InitializeComponent()
			{
				myOperationProductCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductionOrderProductLineIDColumn, BoLinkedObject.lf_None);
				myOperationProductCodeColumn.Editable = false;

				myProductCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductCodeColumn, BoLinkedObject.lf_Items);
				myProductCodeColumn.Editable = false;

				myProductNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductNameTransColumn, BoLinkedObject.lf_None);
				myProductNameColumn.Editable = false;

				myProductTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductTypeColumn, BoLinkedObject.lf_None);
				myProductTypeColumn.Editable = false;
				myProductTypeColumn.ComboDisplayDescription = true;

				myCompletedQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.CompletedQuantityColumn, BoLinkedObject.lf_None);
				myCompletedQuantityColumn.Editable = false;

				myRejectedQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.RejectedQuantityColumn, BoLinkedObject.lf_None);
				myRejectedQuantityColumn.Editable = false;

				base.InitializeComponent();
			}

			public void FillGrid(BxPPSDataSet.PDCProductQuantitiesDataTable products)
			{
                while (this.RowCount > 0) base.DeleteRow(this.RowCount - 1);
                this.AppendRows(products.Rows.Count);

                SBODataTable tbl = GetDataTableData();

                int row = 0;

                foreach (BxPPSDataSet.PDCProductQuantitiesRow productRow in products)
                {
                    tbl.SetValueString(row, myOperationProductCodeColumn.UniqueID, productRow.ProductionOrderProductLineID);
                    tbl.SetValueString(row, myProductCodeColumn.UniqueID, productRow.ProductCode);
                    tbl.SetValueString(row, myProductNameColumn.UniqueID, productRow.ProductNameTrans);
                    tbl.SetValueInt(row, myProductTypeColumn.UniqueID, BxPPSDataSet.VVProductType.ToInt(productRow.ProductType));
                    tbl.SetValueDecimal(row, myCompletedQuantityColumn.UniqueID, productRow.CompletedQuantity);
                    tbl.SetValueDecimal(row, myRejectedQuantityColumn.UniqueID, productRow.RejectedQuantity);

                    row++;
                }

                this.SetDataTableData(tbl);
                myProductTypeColumn.ValidValues = BxPPSDataSet.VVProductType.Me;

                this.AutoResizeColumnsAndSetRowHeadersWidth();
            }
		}

		public const string FOLDER_ID = "BXFDRPDCCO";

		public const string UID_CURRENTPOSTINGCODE = "CURPOSCOD";

		public const string UID_CONFIRM = "BXCONFIRM";

		#region UI Items
		protected BxLabeledItem myPostingCodeEditText;

		protected BxLabeledItem myPostingDateEditText;

		protected BxLabeledItem myPostingTimeEditText;

		protected BxLabeledItem myCompletedQtyEditText;

		protected BxLabeledItem myRejectedQtyEditText;

		protected BxLabeledItem myMachineDurationEditText;

		protected BxLabeledItem myPersonDurationEditText;

		protected global::ValmeTor.BxPPSForms.Fdr_PDCWizardTransactionConfirmation.Grd_PDCMaterialQuantitiesSummary myMaterialsGrid;

        protected global::ValmeTor.BxPPSForms.Fdr_PDCWizardTransactionConfirmation.Grd_PDCProductQuantitiesSummary myProductsGrid;
		#endregion

        public override string GetFirstGridUID()
        {
            return Grd_PDCMaterialQuantitiesSummary.GRIDUID;
        }

		#region Properties
		virtual public global::ValmeTor.BxPPSForms.Fdr_PDCWizardTransactionConfirmation.Grd_PDCMaterialQuantitiesSummary MaterialsGrid
		{
            get
            {
				return myMaterialsGrid;
			}
		}

		virtual public global::ValmeTor.BxPPSForms.Fdr_PDCWizardTransactionConfirmation.Grd_PDCProductQuantitiesSummary ProductsGrid
		{
			get
			{
				return myProductsGrid;
			}
		}
		#endregion

		public Fdr_PDCWizardTransactionConfirmation(BxApplication app, BxTabStrip parent): 
			base(app, parent, L.Confirmation, FOLDER_ID, 2)
		{ }

		protected void AddDebugFields(int boxStacksByItem)
		{
			BxItemBox coloredBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(boxStacksByItem, true, 5, false));
			BxLabeledItem labeledItem;

			myCompletedQtyEditText = labeledItem = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn);
			labeledItem.Enable = false;

			myRejectedQtyEditText = labeledItem = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn);
			labeledItem.Enable = false;

            myMachineDurationEditText = labeledItem = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn, 140, label: L.MachineDuration);
            labeledItem.Enable = false;

            myPersonDurationEditText = labeledItem = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn, 140, label: L.PersonDuration);
            labeledItem.Enable = false;

			coloredBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(boxStacksByItem, false, 5, true));

			myPostingDateEditText = labeledItem = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.PostingDateColumn);
			labeledItem.Enable = false;

			myPostingTimeEditText = labeledItem = coloredBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn);
			labeledItem.Enable = false;

			myPostingCodeEditText = labeledItem = coloredBox.AddLabeledComboBox(L.CurrentPostingCode, UID_CURRENTPOSTINGCODE, validValues:BxPPSDataSet.VVPDCPostingCode.Me);
			labeledItem.Enable = false;

#if !SRF
            if (!ContainerForm.LoadedFromSRF)
            {
                ContainerForm.CreateUserDataSource(UID_CURRENTPOSTINGCODE, BoDataType.dt_SHORT_TEXT, 100);
                myPostingCodeEditText.DataEntryAsComboBox.DataBind.SetBound(true, null, UID_CURRENTPOSTINGCODE);
            }
#endif
        }

        public override void InitializeComponent()
        {
            BxItemBox coloredBox = new BxItemBox(App, this, false, false, 0.9, new BxLayoutConditions(2, true, 5, false));

            BxLabel confirmationLabel = coloredBox.AddLabel(L.PleaseReviewPDCTransaction, UID_CONFIRM);

            myMaterialsGrid = new Grd_PDCMaterialQuantitiesSummary(App, this, new BxLayoutConditions(2, true, 5, false), App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 5 : 8);
            myProductsGrid = new Grd_PDCProductQuantitiesSummary(App, this, new BxLayoutConditions(2, true, 5, false), App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 5 : 8);

            coloredBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            BxPushButtonGroup debugButtons = new BxPushButtonGroup(App, coloredBox, 2, System.Windows.Forms.HorizontalAlignment.Left);

            base.InitializeComponent();
        }


        public override void OnNextButtonPressed()
		{       
			base.OnNextButtonPressed();
            ContainerForm.Wizard.InsertBooking(ContainerForm);
		}

		public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
        }

        public void OnLoadCompleted()
        {
            try
            {
                ContainerForm.Freeze();

				if (ContainerForm.Wizard.PDCMaterialQuantitiesTable.Count > 0)
				{
					myMaterialsGrid.Visible = true;
					myMaterialsGrid.FillGrid(ContainerForm.Wizard.PDCMaterialQuantitiesTable);
                    if (ContainerForm.Wizard.PDCProductQuantitiesTable.Count > 0)
                    {
                        myProductsGrid.Visible = true;
                        myProductsGrid.FillGrid(ContainerForm.Wizard.PDCProductQuantitiesTable);
                    }
                    else
                    {
                        myProductsGrid.Visible = false;
                    }
                }
				else
				{
					myMaterialsGrid.Visible = false;
                    if (ContainerForm.Wizard.PDCProductQuantitiesTable.Count > 0)
                    {
                        myProductsGrid.Visible = true;
                        myProductsGrid.FillGrid(ContainerForm.Wizard.PDCProductQuantitiesTable);
                    }
                    else
                    {
                        myProductsGrid.Visible = false;
                    }
                }
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        protected virtual void DisplayOperationQuantities()
		{
			ContainerForm.SetUDSIntValue(myPostingCodeEditText, BxPPSDataSet.VVPDCPostingCode.ToInt(ContainerForm.Wizard.PDCBookingRow.PostingCode));
			ContainerForm.SetUDSDateTimeValue(myPostingDateEditText, ContainerForm.Wizard.PDCBookingRow.PostingDate);
			ContainerForm.SetUDSStringValue(myPostingTimeEditText, ContainerForm.Wizard.PDCBookingRow.PostingTime.SBODisplayFormat);
			ContainerForm.SetUDSDecimalValue(myCompletedQtyEditText, ContainerForm.Wizard.PDCBookingRow.CompletedQuantity);
			ContainerForm.SetUDSDecimalValue(myRejectedQtyEditText, ContainerForm.Wizard.PDCBookingRow.RejectedQuantity);
			ContainerForm.SetUDSDecimalValue(myMachineDurationEditText, ContainerForm.Wizard.PDCBookingRow.ConvertedMachineDurationTrans);
			myMachineDurationEditText.ValueSelectorAsStaticText.Caption = ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
			ContainerForm.SetUDSDecimalValue(myPersonDurationEditText, ContainerForm.Wizard.PDCBookingRow.ConvertedPersonDurationTrans);
            myPersonDurationEditText.ValueSelectorAsStaticText.Caption = ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
        }


        public void OnDoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
			if (eventData.BeforeAction && 
				(eventData.ItemUID == Grd_PDCMaterialQuantitiesSummary.GRIDUID || eventData.ItemUID == Grd_PDCProductQuantitiesSummary.GRIDUID)
				)
			{
                bubbleEvent.Value = false; 
			}
        }
    }
}
