/*
 * Shows the order recommendation lines of one MRP scenario in a grid so the user can group them,
 * ungroup them or auto-group them. The first row the user checks becomes the primary
 * recommendation: its values fill the read-only header, and every later checkbox click is checked
 * in the grid against the header's type, item, vendor and warehouse. The Group, Ungroup and Auto
 * Group buttons each call a business transaction and then RefreshForm, which clears the header and
 * checkboxes, queries the grid again and reloads the calling report form. The nested grid hides
 * rows that have a backup recommendation unless Show Group Members is checked. It returns the
 * checked rows by setting a flag that filters what SaveToDataTable writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BxDALInterfaces;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSLocalization;
using SAPbobsCOM;
using SAPbouiCOM;

using BxApplication = BxLib.BxApplication;
using BxPPSDataSet = BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Dialog whose header fields hold the current primary selection and running totals. The nested
    /// grid reads the header through the public properties below and writes it through
    /// SetHeaderData, EmptyHeaderData and AddOrSubstractQuantity.
    /// </summary>
    public class Frm_GroupOrderRecommendations : BxMTOFormDA
    {
        #region Members

        /// <summary>
        /// Created in InitializeComponent, mapped in OnLoadCompleted and filled in
        /// AfterLoadCompleted, so it exists before any fill happens.
        /// </summary>
        protected Grd_Group myGrid;

        // Header Fields on the Header DBDataSource
        protected BxLabeledItem myMTOScenarioItem;
        protected BxLabeledItem myProjectItem;
        protected BxLabeledItem myPrimaryOrderRecommendationItem;
        protected BxLabeledItem myPrimaryOrderTypeItem;
        protected BxLabeledItem myIsGroupedItem;
        protected BxLabeledItem myTotalQuantityItem;
        protected BxMTOItemFKFieldSet myItemFKFieldSet;
        protected BxMTOBusinessPartnerFKFieldSet myVendorFKFieldSet;
        protected BxLabeledItem myShowGroupMembersItem;
        protected BxLabeledItem myTotalSelectedItem;
        protected BxLabeledItem myGroupDaysItem;
        protected BxLabeledItem myWarehouseItem;

        /// <summary>
        /// The report form that opened this dialog. RefreshForm reloads it after each change, but
        /// only while it and its SBOForm are non-null. RegisterNewCaller can replace it.
        /// </summary>
        protected SBOFrm_OrderRecommendationReport myCallerForm;
        public const string UID_Grid = "GrdGroup";
        public const string UID_MTOScenario = "MTOScnro";
        public const string UID_Project = "PrjCode";
        public const string UID_PrimaryOrderRecommendation = "PrimRec";
        public const string UID_PrimaryOrderType = "PrimTyp";
        public const string UID_IsGrouped = "IsGrpd";
        public const string UID_TotalQuantity = "TotQty";
        public const string UID_ItemCode = "ItmCd";
        public const string UID_ItemName = "ItmNm";
        public const string UID_VendorCode = "VndCd";
        public const string UID_VendorName = "VndNm";
        public const string UID_ShowGroupMembers = "ShwGrMem";
        public const string UID_TotalSelected = "TotSel";
        public const string UID_GroupDays = "GrpDays";
        public const string UID_Warehouse = "Whse";
        public const string UID_ButtonClose = "BtClose";
        public const string UID_ButtonUnselect = "BtUnsel";
        public const string UID_ButtonAutoGroup = "BtAutoGr";
        public const string UID_ButtonGroup = "BtGrp";
        public const string UID_ButtonUnGroup = "BtUnGrp";

        /// <summary>
        /// Loaded in PreInitialize. Its SBO code drives the grid query and auto-grouping, and its
        /// absolute entry is passed when ungrouping.
        /// </summary>
        protected MRPScenarioRow myScenarioRow;

        #endregion // Members

        #region Attributes
        /// <summary>
        /// A value of 0 means no primary has been chosen yet, because EmptyHeaderData writes 0. The
        /// grid's click handler branches on this value to decide whether a checked row becomes the
        /// primary or is added to the totals.
        /// </summary>
        public int PrimaryOrderRecommendationDocEntry
        {
            get { return myPrimaryOrderRecommendationItem.ValueAsInt; }
        }

        /// <summary>
        /// Converts the combo's stored string back to the enum with the same converter that
        /// SetHeaderData used to write it. The grid compares this against each clicked row's type.
        /// </summary>
        public VVOrderTypeEnum PrimaryOrderRecommendationType
        {
            get { return VVOrderType.ToEnum(myPrimaryOrderTypeItem.ValueAsString); }
        }

        /// <summary>
        /// Reads the code half of the item field set through its labeled-item base. The grid
        /// compares it to the clicked row's item code with plain string equality.
        /// </summary>
        public string ItemCode
        {
            get { return ((BxLabeledItem)myItemFKFieldSet).ValueAsString; }
        }

        public string VendorCode
        {
            get { return ((BxLabeledItem)myVendorFKFieldSet).ValueAsString; }
        }

        public string Warehouse
        {
            get { return myWarehouseItem.ValueAsString; }
        }

        public bool IsGrouped
        {
            get { return myIsGroupedItem.ValueAsBool; }
        }
        #endregion // Attributes

        #region Methods
        #region Initialization

        /// <summary>
        /// Passes the scenario entry and caller form to the base as an object array. PreInitialize
        /// unpacks them by index 0 and 1, so the two must stay in this order.
        /// </summary>
        public Frm_GroupOrderRecommendations(BxApplication app, int scenarioAbsEntry, SBOFrm_OrderRecommendationReport callerForm)
            : base(app, BxFormBorderStyle.Fixed, "BXMTOGRP", L.GroupRecommendations, 800, 500, 4, null, new object[] { scenarioAbsEntry, callerForm })
        { }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            // The casts throw if the array built by the constructor changes shape.
            object[] parr = (object[])instanceParam;
            int scenarioAbsEntry = (int)parr[0];
            myCallerForm = (SBOFrm_OrderRecommendationReport)parr[1];

            // Must run before AfterLoadCompleted, which reads MRPScenarioCodeSBO from this row,
            // and before ReFillGrid.
            myScenarioRow = App.BusinessTransactions.MRPScenario_GetByAbsoluteEntry(App.DBConnectionParams, scenarioAbsEntry);
        }

        /// <summary>
        /// Lets a new report form take over as the one reloaded by RefreshForm, without rebuilding
        /// this dialog.
        /// </summary>
        public virtual void RegisterNewCaller(SBOFrm_OrderRecommendationReport newCallerForm)
        {
            myCallerForm = newCallerForm;
        }

        /// <summary>
        /// Lays out the header in left and right boxes, then disables every header field except
        /// Group Days and Show Group Members. The disabled fields change only through
        /// SetHeaderData, EmptyHeaderData and AddOrSubstractQuantity. Grid and buttons are added
        /// next, and base.InitializeComponent runs last so layout sees every item.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox item;

            item = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(2, true, 5, false));  // Left

            myMTOScenarioItem = item.AddLabeledEditText(BxPPSLocalization.L.MTOScenario, UID_MTOScenario, 0u, BxLinkedObject.Undefined, UID_MTOScenario, null, BxDataType.ALPHANUMERIC, 30);

            item = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(2, false, 5, true));  // Right

            item = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(2, true, 5, false));  // Left

            myPrimaryOrderRecommendationItem = item.AddLabeledEditText(BxPPSLocalization.L.PrimaryOrderRecommendation, UID_PrimaryOrderRecommendation, 0u, BxLinkedObject.Undefined, UID_PrimaryOrderRecommendation, null, BxDataType.NUMERIC, 11);

            myPrimaryOrderTypeItem = item.AddLabeledComboBox(BxPPSLocalization.L.PrimaryOrderType, UID_PrimaryOrderType, 0u, BxLinkedObject.Undefined, UID_PrimaryOrderType, null, BxDataType.ALPHANUMERIC, 10);
            myPrimaryOrderTypeItem.SetValidValues(VVMRPOrderType.Me, false);

            item = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true)); // Right

            myItemFKFieldSet = AddItemFKFieldSet(item, UID_ItemCode, UID_ItemName, BxPPSLocalization.L.Item, true, false, false);

            myVendorFKFieldSet = AddBusinessPartnerFKFieldSet(item, UID_VendorCode, UID_VendorName, BxPPSLocalization.L.Vendor, true, false, false);

            item = new BxItemBox(App, this, false, false, 0.4, new BxLayoutConditions(1, true, 5, false)); // Left 2

            myTotalSelectedItem = item.AddLabeledEditText(BxPPSLocalization.L.TotalSelected, UID_TotalSelected, 0u, BxLinkedObject.Undefined, UID_TotalSelected, null, BxDataType.NUMERIC, 11);

            item = new BxItemBox(App, this, false, false, 0.4, new BxLayoutConditions(1, false, 5, true)); // Right 2

            myTotalQuantityItem = item.AddLabeledEditText(BxPPSLocalization.L.TotalQuantity, UID_TotalQuantity, 0u, BxLinkedObject.Undefined, UID_TotalQuantity, null, BxDataType.QUANTITY, 11);

            item = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));    // Right 3

            myProjectItem = item.AddLabeledEditText(BxPPSLocalization.L.Project, UID_Project, 0u, BxLinkedObject.Project, UID_Project, null, BxDataType.ALPHANUMERIC, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Projects.PrjCodeColumn));
            
            item = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true)); // Right 4

            myWarehouseItem = item.AddLabeledEditText(BxPPSLocalization.L.Warehouse, UID_Warehouse, 2u, BxLinkedObject.Warehouse, UID_Warehouse, null, BxDataType.ALPHANUMERIC, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Warehouses.WhsCodeColumn));

            item = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));     // Left 5

            myIsGroupedItem = item.AddLabeledCheckbox(BxPPSLocalization.L.Grouped, UID_IsGrouped, UID_IsGrouped);

            item = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));     // Right 5

            item = new BxItemBox(App, this, false, false, 0.2, new BxLayoutConditions(1, false, 5, true)); // Right 2

            myShowGroupMembersItem = item.AddLabeledCheckbox(BxPPSLocalization.L.ShowGroupMembers, UID_ShowGroupMembers, UID_ShowGroupMembers);

            item = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));     // Right 6

            myGroupDaysItem = item.AddLabeledEditText(BxPPSLocalization.L.GroupDays, UID_GroupDays, 0u, BxLinkedObject.Undefined, UID_GroupDays, null, BxDataType.NUMERIC, 11);

            myMTOScenarioItem.Enable = false;
            myProjectItem.Enable = false;
            myPrimaryOrderRecommendationItem.Enable = false;
            myPrimaryOrderTypeItem.Enable = false;
            myIsGroupedItem.Enable = false;

            myTotalQuantityItem.Enable = false;
            myItemFKFieldSet.Enable = false;
            myVendorFKFieldSet.Enable = false;
            myTotalSelectedItem.Enable = false;
            myWarehouseItem.Enable = false;

            // Grid
            myGrid = new Grd_Group(App, this, new BxLayoutConditions(4, true, 5, false), 20);

            // Optional buttons
            AddButton(BxPPSLocalization.L.Close, UID_ButtonClose);
            AddButton(BxPPSLocalization.L.Unselect, UID_ButtonUnselect);
            AddButton(BxPPSLocalization.L.AutoGroup, UID_ButtonAutoGroup);
            AddButton(BxPPSLocalization.L.Group, UID_ButtonGroup);
            AddButton(BxPPSLocalization.L.Ungroup, UID_ButtonUnGroup);

            // Finish layouting
            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // Column mappings must be calculated after the base load completes and before any
            // fill. The GetValue and SetValue calls on dataset columns depend on them.
            myGrid.MapColumns();
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // The grid is filled before the scenario code is shown and before the mode is set.
            ReFillGrid();

            myMTOScenarioItem.ValueAsString = myScenarioRow.MRPScenarioCodeSBO;

            // Set after the field writes above so the dialog ends up in Ok mode after those
            // programmatic changes.
            FormMode = BxFormMode.Ok;
        }
        #endregion // Initialization

        #region Event Handling

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            // Only after-action events still marked to bubble are handled, so a press cancelled in
            // the before phase runs no button logic.
            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {
                    case UID_ButtonUnselect:
                        {
                            OnUnselectButtonPressed();
                            break;
                        }
                    case UID_ButtonAutoGroup:
                        {
                            OnAutoGroupButtonPressed();
                            break;
                        }
                    case UID_ButtonGroup:
                        {
                            OnGroupButtonPressed();
                            break;
                        }
                    case UID_ButtonUnGroup:
                        {
                            OnUngroupButtonPressed();
                            break;
                        }
                    case UID_ButtonClose:
                        {
                            Close();
                            break;
                        }
                    // The checkbox is an item of its own, so its press arrives here alongside the
                    // buttons.
                    case UID_ShowGroupMembers:
                        {
                            OnShowGroupMembersCheckboxPressed();
                            break;
                        }
                }
            }
        }
        #endregion // Event Handling

        #region Functions
        /// <summary>
        /// Queries every line of the scenario each time. Hiding group members happens row by row in
        /// the grid's CanLoadRowFromDataTable, not in this query.
        /// </summary>
        protected virtual void ReFillGrid()
        {
            OrderRecomTopOrderLinesReferenceDataTable table = App.BusinessTransactions.SOLReferences_QueryForGrouping(App.DBConnectionParams, myScenarioRow.MRPScenarioCodeSBO);
            myGrid.FillGrid(table, true);
        }

        /// <summary>
        /// Resets the header so the primary entry is 0 again, then clears every checkbox. The next
        /// row checked therefore becomes a new primary.
        /// </summary>
        protected virtual void OnUnselectButtonPressed()
        {
            EmptyHeaderData();
            myGrid.UnselectAll();
        }

        protected virtual void OnGroupButtonPressed()
        {
            // Only rows whose IsSelectedTrans is true come back. Because the primary row is
            // checked when it is chosen, it is among them.
            OrderRecomTopOrderLinesReferenceDataTable rowsForGroup = myGrid.GetSelectedRowsForGrouping();
            App.BusinessTransactions.SOLReferences_GroupRecommendations(App.DBConnectionParams, rowsForGroup, this.PrimaryOrderRecommendationDocEntry);

            // Resets the selection and requeries, so the grid shows the grouping just saved.
            RefreshForm();

            App.ShowGreenText(BxPPSLocalization.L.RecommendationsHaveBeenSuccessfullyGrouped);
        }

        protected virtual void OnUngroupButtonPressed()
        {
            // Document entries are collected in grid row order. The list is empty when nothing is
            // checked.
            List<int> docEntries = myGrid.GetSelectedDocEntries();

            int createdRecommendations = App.BusinessTransactions.SOLReferences_UngroupRecommendations(App.DBConnectionParams, docEntries, myScenarioRow.AbsoluteEntrySBO, App.DICompany.GetCurrentUser().InternalKey);

            RefreshForm();

            // The second count is created plus selected: with 2 rows selected and 5
            // recommendations created, the message receives 2 and 7.
            App.ShowGreenText(BxPPSLocalization.L.RecommendationsHaveBeenSplitFormat(docEntries.Count, createdRecommendations + docEntries.Count));
        }

        protected virtual void OnAutoGroupButtonPressed()
        {
            string groupDaysString = myGroupDaysItem.ValueAsString;

            // An empty Group Days field stops here with a prompt and moves focus to the field, so
            // no call is made.
            if (groupDaysString.IsEmpty())
            {
                App.ShowBlueText(BxPPSLocalization.L.PleaseEnterAValueInTheGroupDaysField);
                this.SBOForm.ActiveItem = myGroupDaysItem.DataEntryItemUniqueID;
            }
            else
            {
                // The field is numeric, so its text converts to the maximum day span passed to
                // auto-grouping.
                int maxGroupDays = myGroupDaysItem.ValueAsInt;

                int createdGroups = App.BusinessTransactions.SOLReferences_AutoGroupRecommendations(App.DBConnectionParams, myScenarioRow.MRPScenarioCodeSBO, maxGroupDays);

                RefreshForm();

                App.ShowGreenText(BxPPSLocalization.L.GroupsHaveBeenCreatedFormat(createdGroups));
            }
        }

        /// <summary>
        /// Order matters: unselecting first resets the header and checkboxes, and the grid is then
        /// refilled from the database.
        /// </summary>
        protected virtual void RefreshForm()
        {
            OnUnselectButtonPressed();
            ReFillGrid();

            // The caller form is reloaded only while its SBOForm still exists, since the report
            // may have been closed while this dialog stayed open.
            if (myCallerForm != null && myCallerForm.SBOForm != null)
                myCallerForm.ReloadForm(this);
        }

        /// <summary>
        /// Copies the checkbox into the grid's filter flag before requerying, because the flag is
        /// read during the load.
        /// </summary>
        protected virtual void OnShowGroupMembersCheckboxPressed()
        {
            myGrid.ShowGroupMembers = myShowGroupMembersItem.Checked;
            ReFillGrid();
        }

        /// <summary>
        /// Called by the grid when the first row is checked. The count and total passed here are
        /// the starting values that AddOrSubstractQuantity then adjusts.
        /// </summary>
        public virtual void SetHeaderData(int primaryRecomDocEntry,
            VVOrderTypeEnum orderType,
            string itemCode, string itemName,
            string vendorCode, string vendorName,
            int totalSelected, decimal totalQuantity, string warehouse, bool isGrouped)
        {
            myPrimaryOrderRecommendationItem.ValueAsInt = primaryRecomDocEntry;
            myPrimaryOrderTypeItem.ValueAsString = VVOrderType.ToString(orderType);
            myItemFKFieldSet.SetValues(itemCode, itemName);
            myVendorFKFieldSet.SetValues(vendorCode, vendorName);
            myTotalSelectedItem.ValueAsInt = totalSelected;
            myTotalQuantityItem.ValueAsDecimal = totalQuantity;
            myWarehouseItem.ValueAsString = warehouse;
            myIsGroupedItem.ValueAsBool = isGrouped;
        }

        /// <summary>
        /// Writing 0 to the primary entry is what marks that no primary is set.
        /// </summary>
        public virtual void EmptyHeaderData()
        {
            myPrimaryOrderRecommendationItem.ValueAsInt = 0;
            myPrimaryOrderTypeItem.ValueAsString = "";
            myItemFKFieldSet.SetValues("", "");
            myVendorFKFieldSet.SetValues("", "");
            myTotalSelectedItem.ValueAsInt = 0;
            myTotalQuantityItem.ValueAsDecimal = (decimal)0.0;
            myWarehouseItem.ValueAsString = "";
            myIsGroupedItem.ValueAsBool = false;
        }

        /// <summary>
        /// Adds or removes one row from the running count and total. For example, count 2 with
        /// total 10, adding a row of 4 gives 3 and 14, and removing that row gives 2 and 10 again.
        /// </summary>
        public virtual void AddOrSubstractQuantity(bool add, decimal quantity)
        {
            if (add)
            {
                myTotalSelectedItem.ValueAsInt++;
                myTotalQuantityItem.ValueAsDecimal += quantity;
            }
            else
            {
                myTotalSelectedItem.ValueAsInt--;
                myTotalQuantityItem.ValueAsDecimal -= quantity;
            }
      
        }
        #endregion // Functions
        #endregion // Methods

        #region Nested Types
        /// <summary>
        /// Grid bound to the order-recommendation reference table. It filters rows on load, returns
        /// only checked rows when asked, and on clicks of the selection column either validates the
        /// row or updates the form's header.
        /// </summary>
        protected class Grd_Group : BxMTOGridDA
        {
            #region Members
            /// <summary>
            /// When false, rows with a backup recommendation entry are skipped on load. The form
            /// sets it before each refill.
            /// </summary>
            public bool ShowGroupMembers = false;
            protected BxGridColumn myCodeColumn;
            protected BxGridColumn myNameColumn;
            protected BxGridColumn mySalesOrderDocNumColumn;
            protected BxGridColumn mySalesOrderLineColumn;
            protected BxGridColumn myPurchOrderDocNumColumn;
            protected BxGridColumn myPurchOrderLineColumn;
            protected BxGridColumn myProdOrderDocNumColumn;
            protected BxGridColumn myParentProdOrderDocNumColumn;
            protected BxGridColumn myPrimaryRecomColumn;
            protected BxGridColumn myParentProdOrderRecomColumn;
            protected BxGridColumn myOrderTypeColumn;
            protected BxGridColumn myStatusColumn;
            #endregion
            #region Attributes
            new public Frm_GroupOrderRecommendations ContainerForm
            {
                get { return (Frm_GroupOrderRecommendations)base.ContainerForm; }
            }
            #endregion

            #region Methods
            /// <summary>
            /// True only inside GetSelectedRowsForGrouping. While it is set,
            /// CanSaveFilledRowToDataTable keeps only checked rows.
            /// </summary>
            protected bool myIsReturningSelectedRows = false;
            #region Initialization
            public Grd_Group(BxApplication app, BxFormUI parent, BxLayoutConditions layout, int rows)
                : base(app, parent, layout, Frm_GroupOrderRecommendations.UID_Grid, rows, false, null)
            { }

            /// <summary>
            /// Adds one column per dataset column, in display order. Code and name are hidden. The
            /// editable columns are selection, quantity, vendor, scheduled date, price, discount
            /// percent and warehouse, because they are the only ones not set to Editable = false.
            /// Order type and status show combo descriptions. The base InitializeComponent is
            /// called last.
            /// </summary>
            public override void InitializeComponent()
            {
                OrderRecomTopOrderLinesReferenceDataTable dt = BxPPSDataSet.Me.OrderRecomTopOrderLinesReference;

                // Colums of OrderRecomTopOrderLinesReference
                myCodeColumn = base.AddColumnForDataColumn(dt.CodeColumn, BoLinkedObject.lf_None);
                myCodeColumn.Editable = false;
                myCodeColumn.Visible = false;

                myNameColumn = base.AddColumnForDataColumn(dt.NameColumn, BoLinkedObject.lf_None);
                myNameColumn.Editable = false;
                myNameColumn.Visible = false;

                base.AddColumnForDataColumn(dt.IsSelectedTransColumn, BoLinkedObject.lf_None);

                base.AddColumnForDataColumn(dt.RecommendationDocEntryColumn, BoLinkedObject.lf_None).Editable = false;

                BxGridColumn col = null;
                myOrderTypeColumn = col = base.AddColumnForDataColumn(dt.OrderTypeColumn, BoLinkedObject.lf_None);
                col.Editable = false;

                base.AddColumnForDataColumn(dt.ItemCodeColumn, BoLinkedObject.lf_Items).Editable = false;

                base.AddColumnForDataColumn(dt.ItemNameColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.QuantityColumn, BoLinkedObject.lf_None);

                base.AddColumnForDataColumn(dt.UoMColumn, BoLinkedObject.lf_None).Editable = false;
             
                base.AddColumnForDataColumn(dt.VendorCodeColumn, BoLinkedObject.lf_BusinessPartner);

                base.AddColumnForDataColumn(dt.VendorNameColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.ScheduledDateColumn, BoLinkedObject.lf_None);

                base.AddColumnForDataColumn(dt.ScheduledTimeColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.ReleaseDateColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.PriceColumn, BoLinkedObject.lf_None);

                base.AddColumnForDataColumn(dt.DiscountPercentColumn, BoLinkedObject.lf_None);

                base.AddColumnForDataColumn(dt.DiscountPriceTransColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.CurrencyColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.WarehouseColumn, BoLinkedObject.lf_Warehouses);

                base.AddColumnForDataColumn(dt.BeginDateColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.BeginTimeColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.IsGroupedColumn, BoLinkedObject.lf_None).Editable = false;

                myPrimaryRecomColumn = col = base.AddColumnForDataColumn(dt.BackupRecommendationDocEntryColumn, BoLinkedObject.lf_None, true);
                col.Editable = false;

                mySalesOrderDocNumColumn = col = base.AddColumnForDataColumnSalesOrderDocNum(dt.TopOrderDocNumberColumn);
                col.Editable = false;

                mySalesOrderLineColumn = col = base.AddColumnForDataColumn(dt.TopOrderDocLineColumn, BoLinkedObject.lf_None, true);
                col.Editable = false;

                base.AddColumnForDataColumn(dt.TopOrderLineQuantityColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.TopOrderLineDueDateColumn, BoLinkedObject.lf_None).Editable = false;

                myPurchOrderDocNumColumn = col = AddColumnForDataColumnPurchOrderDocNum(dt.PurchaseOrderDocNumberColumn, false);
                col.Editable = false;

                myPurchOrderLineColumn = col = base.AddColumnForDataColumn(dt.PurchaseOrderDocLineColumn, BoLinkedObject.lf_None, true);
                col.Editable = false;

                myProdOrderDocNumColumn = col = AddColumnForDataColumnProdOrderDocNum(dt.ProductionOrderDocNumberColumn, BxMTOProdOrderDocNumFilter.tp_AllOpen);
                col.Editable = false;

                base.AddColumnForDataColumn(dt.ProjectColumn, BoLinkedObject.lf_None).Editable = false;

                myStatusColumn = col = base.AddColumnForDataColumn(dt.StatusColumn, BoLinkedObject.lf_None);
                col.Editable = false;

                base.AddColumnForDataColumn(dt.UserColumn, BoLinkedObject.lf_None).Editable = false;

                base.AddColumnForDataColumn(dt.UpdatingDateColumn, BoLinkedObject.lf_None).Editable = false;

                myParentProdOrderRecomColumn = col = base.AddColumnForDataColumn(dt.ParentProdOrderRecomColumn, BoLinkedObject.lf_None, true);
                col.Editable = false;

                myParentProdOrderDocNumColumn = col = AddColumnForDataColumnProdOrderDocNum(dt.ParentProdOrderDocNumberColumn, BxMTOProdOrderDocNumFilter.tp_AllOpen);
                col.Editable = false;

                myOrderTypeColumn.ComboDisplayDescription = true;
                myStatusColumn.ComboDisplayDescription = true;

                base.InitializeComponent();
            }
            #endregion // Initialization

            /// <summary>
            /// Throws if the row is of another type. With ShowGroupMembers off, any row whose
            /// BackupRecommendationDocEntry is not empty is skipped, and the rest defer to the base
            /// rule.
            /// </summary>
            protected override bool CanLoadRowFromDataTable(DataRow row)
            {
                if (!(row is OrderRecomTopOrderLinesReferenceRow))
                    throw new Exception("Bad datatype: " + row.GetType().ToString() + " is not BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow");

                OrderRecomTopOrderLinesReferenceRow myRow = (OrderRecomTopOrderLinesReferenceRow)row;
                if(!this.ShowGroupMembers && !myRow.BackupRecommendationDocEntry.IsEmpty())
                    return false;

                return base.CanLoadRowFromDataTable(row);
            }

            /// <summary>
            /// The freeze is undone in the finally block, so the form is unfrozen even if loading
            /// or blanking throws.
            /// </summary>
            public virtual void FillGrid(OrderRecomTopOrderLinesReferenceDataTable table, bool doFreeze)
            {
                try
                {
                    if (doFreeze)
                        this.ContainerForm.Freeze();

                    LoadFromDataTable(table, false, true);
                    // Runs after the load so it can overwrite the zero values that were just
                    // loaded.
                    SetEmptyStringInSomeCells();
                }
                finally
                {
                    if (doFreeze)
                        this.ContainerForm.UnFreeze();
                }
            }
            /// <summary>
            /// Called once from OnLoadCompleted, before any fill or cell access.
            /// </summary>
            public virtual void MapColumns()
            {
                CalculateDataColumnMappings(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference);
            }

            protected virtual void SetEmptyStringInSomeCells()
            {
                for (int i = 0; i < this.RowCount; i++)
                {
                    int prodOrderDocNum = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn, i);
                    if (prodOrderDocNum == 0)
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn, i, "");

                    int parentProdOrderDocNum = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderDocNumberColumn, i);
                    if (parentProdOrderDocNum == 0)
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderDocNumberColumn, i, "");

                    int purchOrderDocNum = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocNumberColumn, i);
                    if (purchOrderDocNum == 0)
                    {
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocNumberColumn, i, "");
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocLineColumn, i, "");
                    }

                    int topOrderDocNum = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocNumberColumn, i);
                    if (topOrderDocNum == 0)
                    {
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocNumberColumn, i, "");
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn, i, "");
                    }

                    int parentProdOrderRecosDocEntry = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderRecomColumn, i);
                    if (parentProdOrderRecosDocEntry == 0)
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderRecomColumn, i, "");

                    int backupRecosDocEntry = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BackupRecommendationDocEntryColumn, i);
                    if (backupRecosDocEntry == 0)
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BackupRecommendationDocEntryColumn, i, "");
                }
            }

            /// <summary>
            /// Writes only to cells that are checked. Nothing else in the form is touched, so
            /// callers clear the header separately.
            /// </summary>
            public virtual void UnselectAll()
            {
                for (int i = 0; i < this.RowCount; i++)
                {
                    bool isSelected = GetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsSelectedTransColumn, i);
                    if (isSelected)
                        SetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsSelectedTransColumn, i, false);
                }       
            }

            /// <summary>
            /// Throws for a row of another type. During GetSelectedRowsForGrouping it keeps only
            /// checked rows; otherwise the base rule decides.
            /// </summary>
            protected override bool CanSaveFilledRowToDataTable(DataRow row, int i)
            {
                if (!(row is OrderRecomTopOrderLinesReferenceRow))
                    throw new Exception("Bad datatype: " + row.GetType().ToString() + " is not BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow");

                OrderRecomTopOrderLinesReferenceRow myRow = (OrderRecomTopOrderLinesReferenceRow)row;

                if (myIsReturningSelectedRows)
                {
                    return myRow.IsSelectedTrans;
                }
                else
                {
                    return base.CanSaveFilledRowToDataTable(row, i);
                }
            }

            /// <summary>
            /// Returns the recommendation entries of the checked rows, one per checked row.
            /// </summary>
            public virtual List<int> GetSelectedDocEntries()
            {
                List<int> result = new List<int>();

                for (int i = 0; i < RowCount; i++)
                {
                    bool isSelected = GetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsSelectedTransColumn, i);

                    if (isSelected)
                    {
                        int docEntry = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.RecommendationDocEntryColumn, i);
                        result.Add(docEntry);
                    }
                }

                return result;
            }

            /// <summary>
            /// Sets the flag, saves into a new empty table, and clears the flag in finally, so a
            /// failed save cannot leave later saves filtered.
            /// </summary>
            public virtual OrderRecomTopOrderLinesReferenceDataTable GetSelectedRowsForGrouping()
            {
                try
                {
                    myIsReturningSelectedRows = true;

                    OrderRecomTopOrderLinesReferenceDataTable table = BxPPSDataSet.Me.NewOrderRecomTopOrderLinesReferenceDataTable();
                    SaveToDataTable(table, false);
                    return table;
                }
                finally
                {
                    myIsReturningSelectedRows = false;
                }
            }      
            #endregion // Methods
         
            #region Event Handling

            /// <summary>
            /// Handles clicks on the selection column, where it validates the row before the toggle
            /// and updates the header after it, and on the quantity, vendor and warehouse columns.
            /// </summary>
            public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_Click(eventData, bubbleEvent);
                if (eventData.ItemUID == Frm_GroupOrderRecommendations.UID_Grid)
                {
                    if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsSelectedTransColumn))
                    {                     
                        // A click on the column header arrives with row -1 and is ignored.
                        if (eventData.Row > -1)
                        {
                            int primaryRecomDocEntry = ContainerForm.PrimaryOrderRecommendationDocEntry;
                            int clickedRowRecomDocEntry = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.RecommendationDocEntryColumn, eventData.Row);
                            // In the before phase, setting bubbleEvent.Value to false cancels the
                            // checkbox toggle. These checks run on every click of a non-primary
                            // row while a primary exists, whether the row is being checked or
                            // unchecked.
                            if (eventData.BeforeAction)
                            {                               
                                if (primaryRecomDocEntry > 0)
                                {
                                    // The primary row can only be cleared through the Unselect
                                    // button, which also empties the header. Unchecking it here
                                    // would leave the header pointing at a row that is not
                                    // selected.
                                    if (primaryRecomDocEntry == clickedRowRecomDocEntry)
                                    {
                                        App.ShowBlueText("The primary recommendation cannot be unselected this way. Use the Unselect button, instead");
                                        bubbleEvent.Value = false;
                                        return;
                                    }

                                    VVOrderTypeEnum primaryType = ContainerForm.PrimaryOrderRecommendationType;
                                    VVOrderTypeEnum type = VVOrderType.ToEnum(GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.OrderTypeColumn, eventData.Row));
                                    if (primaryType != type)
                                    {
                                        App.ShowErrorText(L.TheTypeOfTheSelectedRowIsDifferentFromTheTypeOfThePrimaryOrderRecommendationFormat(type.ToString(), eventData.Row, primaryType.ToString()));
                                        bubbleEvent.Value = false;
                                        return;
                                    }

                                    string primaryItemCode = ContainerForm.ItemCode;
                                    string itemCode = GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemCodeColumn, eventData.Row);
                                    if (primaryItemCode != itemCode)
                                    {
                                        App.ShowErrorText(L.TheItemOfTheSelectedRowIsDifferentFromTheItemOfThePrimaryOrderRecommendationFormat(itemCode,
                                           eventData.Row, primaryItemCode));
                                        bubbleEvent.Value = false;
                                        return;
                                    }

                                    string primaryVendorCode = ContainerForm.VendorCode;
                                    string vendorCode = GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.VendorCodeColumn, eventData.Row);
                                    if (primaryVendorCode != vendorCode)
                                    {
                                        App.ShowErrorText(L.TheVendorOfTheSelectedRowIsDifferentFromTheVendorOfThePrimaryOrderRecommendationFormat(vendorCode,
                                           eventData.Row, primaryVendorCode));
                                        bubbleEvent.Value = false;
                                        return;
                                    }

                                    string primaryWarehouse = ContainerForm.Warehouse;
                                    string warehouse = GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.WarehouseColumn, eventData.Row);
                                    if (primaryWarehouse != warehouse)
                                    {
                                        App.ShowErrorText(L.TheWarehouseOfTheSelectedRowIsDifferentFromTheWarehouseOfThePrimaryOrderRecommendationFormat(warehouse, 
                                            eventData.Row, primaryWarehouse));
                                        bubbleEvent.Value = false;
                                        return;
                                    }

                                    // This check comes last, so a grouped row is only reported
                                    // once its type, item, vendor and warehouse have all matched.
                                    bool grouped = GetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsGroupedColumn, eventData.Row);
                                    if (grouped)
                                    {
                                        App.ShowErrorText(L.CannotAddAnotherGroupedRecommendationToAGroup);
                                        bubbleEvent.Value = false;
                                    }
                                    else
                                    {
                                        // all good
                                    }
                                }
                                else
                                {
                                    // all good
                                }
                            }
                            else
                            {
                                // The checkbox toggles on the press that follows the click. With
                                // no primary yet, the clicked row becomes the primary: its values
                                // fill the header, the count starts at 1 and the total starts at
                                // its quantity. Primary 0 is the "no primary" marker that
                                // EmptyHeaderData sets.
                                if (primaryRecomDocEntry == 0)
                                {
                                    primaryRecomDocEntry = clickedRowRecomDocEntry;
                                    ContainerForm.SetHeaderData(GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.RecommendationDocEntryColumn, eventData.Row),
                                        VVOrderType.ToEnum(GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.OrderTypeColumn, eventData.Row)),
                                        GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemCodeColumn, eventData.Row),
                                        GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemNameColumn, eventData.Row),
                                        GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.VendorCodeColumn, eventData.Row),
                                        GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.VendorNameColumn, eventData.Row),
                                        1,
                                        GetValueDecimal(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.QuantityColumn, eventData.Row),
                                        GetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.WarehouseColumn, eventData.Row),
                                        GetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsGroupedColumn, eventData.Row));
                                }
                                else
                                {
                                    // isSelected is the state after the toggle, the opposite of the
                                    // cell's value here, so true adds the row and false subtracts it.
                                    // For example, with a total of 10 and a row of 4, checking gives
                                    // 14 and unchecking it again gives 10.
                                    bool isSelected = !GetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsSelectedTransColumn, eventData.Row);
                                    decimal quantity = GetValueDecimal(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.QuantityColumn, eventData.Row);
                                    ContainerForm.AddOrSubstractQuantity(isSelected, quantity);
                                }
                            }
                        }
                        else
                        {
                            // Clicked the select all
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.QuantityColumn)
                            || eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.VendorCodeColumn)
                            || eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.WarehouseColumn))
                    {
                        // Only shows a notice when a checked row's quantity, vendor or warehouse
                        // is clicked. The edit itself is not cancelled, since bubbleEvent is left
                        // unchanged.
                        if (eventData.BeforeAction)
                        {
                            if (eventData.Row > -1)
                            {
                                bool isSelected = GetValueBool(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsSelectedTransColumn, eventData.Row);
                                if (isSelected)
                                {
                                    App.ShowBlueText(L.ThisFieldCannotBeModifiedWhenTheRowIsSelected);
                                }
                            }
                        }
                    }
                }
            }
            #endregion // Event Handling
        }
        #endregion // Nested Types
    }
}
