/*
 * Shared base for purchase document system forms. Subclasses specialize it by naming the document
 * table, its DocEntry and DocNum columns, the order type, and how a visible matrix row maps to a
 * line number. When built with a document number, it opens the form in find mode and searches for
 * that number once loaded. With MTO enabled, it adds an MTO references entry to the right-click
 * menu and restores it after four specific menu actions if it is missing. When that entry is
 * pressed, it opens the references form for the whole document or for the selected line. The
 * matrix and column objects are looked up once and then cached.
 */
using System;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbouiCOM;
using TxLocalization;



namespace ValmeTor.BxPPSForms
{
    public abstract class SBOFrm_PurchaseBase : BxPPSSBOForm
    {
        //**********************************
        // Constants
        //**********************************

        protected const string UID_DOCNUM = "8";
        protected const string UID_CancelButton = "2";

        /// <summary>
        /// UID of the added menu entry; the presence check in MenuEventHandler matches it as a
        /// prefix.
        /// </summary>
        public const string MENU_MTOSalesOrderReferences = "BXMTOSRF";

        public const string UID_DocNumber = "8";
        public const string UID_Matrix = "38";

        /// <summary>
        /// Column UIDs of the document matrix, read by the cached column getters.
        /// </summary>
        public const string COLID_ItemCode = "1";
        public const string COLID_ItemName = "3";
        public const string COLID_Quantity = "11";
        public const string COLID_UoM = "212";
        public const string COLID_DueDate = "25";

        //**********************************
        // Fields
        //**********************************

        protected Matrix myMatrixCached;
        /// <summary>
        /// Filled lazily by the column getters below and reused afterwards.
        /// </summary>
        protected Column myItemCodeColumnCached;
        protected Column myItemNameColumnCached;
        protected Column myQuantityColumnCached;
        protected Column myUoMColumnCached;
        protected Column myDueDateColumnCached;

        /// <summary>
        /// Zero means no document to open; FormEvent_FormLoad searches only when it is non-zero.
        /// </summary>
        protected int myDocNumToFind;

        //**********************************
        // Abstract Properties
        //**********************************

        protected abstract System.Data.DataTable DataTable { get; }
        /// <summary>
        /// Each subclass implements these to name its document table and key columns, which are
        /// read from the form's DB data source.
        /// </summary>
        protected abstract System.Data.DataColumn DocEntrySBOColumn { get; }
        protected abstract System.Data.DataColumn DocNumSBOColumn { get; }
        protected abstract BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum OrderType { get; }

        //**********************************
        // Abstract methods
        //**********************************
        protected abstract int GetLineNumberFromGridRowNumber(int docEntry, int docLineVisual);

        //************************************
        //  Methods - Constructor
        //************************************

        public SBOFrm_PurchaseBase(BxApplication app, Form form)
            : base(app, form)
        {
            // Both constructors call this after the base constructor.
            CreateTestDataSourceIfNotExists();
        }

        public SBOFrm_PurchaseBase(BxApplication app, Form form, int docNum)
            : base(app, form, docNum)
        {
            CreateTestDataSourceIfNotExists();
        }

        //************************************
        //  Methods - Form lifecycle
        //************************************

        protected override void PreInitialize(object instanceParam)
        {
            // A null parameter leaves the number at zero, so no search happens; any other value
            // must be a boxed int or the cast throws.
            if (instanceParam != null)
                myDocNumToFind = (int)instanceParam;

            // Added before the base call, so the field is already in the list when the base
            // PreInitialize runs.
            myUIDsToDisableAndNotUsedInUDFForm.Add("U_BXPUndon");
            base.PreInitialize(instanceParam);
        }

        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);

            if (eventData.BeforeAction == false)
            {
                if (myDocNumToFind != 0)
                {
                    Select();//To prevent some issue.
                    this.FormMode = BxFormMode.FormMode_FIND;
                    ((EditText)FindItem("8").Specific).Value = BxCoreUtility.IntToString(myDocNumToFind);
                    ClickOKButton();
                }
            }
        }

        protected override void OnLoadCompleted()
        {
            // Stops the progress bar first, and adds the menu entries only after the base load has
            // completed.
            App.StopProgressBar();
            base.OnLoadCompleted();
            AddRightClickMenuItems();
        }

        //************************************
        //  Methods - Getters
        //************************************

        protected Matrix Matrix
        {
            get
            {
                // Looked up on first use and cached; later calls return the same object.
                if (myMatrixCached == null)
                    myMatrixCached = (Matrix)FindItem(UID_Matrix).Specific;
                return myMatrixCached;
            }
        }

        protected Column ItemCodeColumn
        {
            get
            {
                // Goes through the Matrix getter, so the matrix is resolved first if needed.
                if (myItemCodeColumnCached == null)
                    myItemCodeColumnCached = Matrix.Columns.Item(COLID_ItemCode);
                return myItemCodeColumnCached;
            }
        }

        protected Column ItemNameColumn
        {
            get
            {
                if (myItemNameColumnCached == null)
                    myItemNameColumnCached = Matrix.Columns.Item(COLID_ItemName);
                return myItemNameColumnCached;
            }
        }

        protected Column QuantityColumn
        {
            get
            {
                if (myQuantityColumnCached == null)
                    myQuantityColumnCached = Matrix.Columns.Item(COLID_Quantity);
                return myQuantityColumnCached;
            }
        }

        protected Column UoMColumn
        {
            get
            {
                if (myUoMColumnCached == null)
                    myUoMColumnCached = Matrix.Columns.Item(COLID_UoM);
                return myUoMColumnCached;
            }
        }

        protected Column DueDateColumn
        {
            get
            {
                if (myDueDateColumnCached == null)
                    myDueDateColumnCached = Matrix.Columns.Item(COLID_DueDate);
                return myDueDateColumnCached;
            }
        }

        //************************************
        //  Methods - 
        //************************************

        protected virtual void AddRightClickMenuItems()
        {
            // With MTO disabled nothing is added, and the re-add path in MenuEventHandler adds
            // nothing either.
            if (ModuleSettings.MTOEnabled)
            {
                AddToGotoMenuOnSBOSystemForm(
                    MENU_MTOSalesOrderReferences,
                    L.MTOTopOrderReferences,
                    BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.RightMenuIcon_MTOReferences));
            }
        }

        public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Runs after the base handler, and does nothing if the base cancelled the event or if
            // this is the before-action phase.
            base.MenuEventHandler(eventData, bubbleEvent);

            if (bubbleEvent.Value)
            {
                if (eventData.BeforeAction == false)
                {
                    // After any of these four menu actions, the form's menu is scanned and the MTO
                    // entry is added again if no entry with its UID prefix remains.
                    if (eventData.MenuUID == "1288" ||
                        eventData.MenuUID == "1289" ||
                        eventData.MenuUID == "1290" ||
                        eventData.MenuUID == "1291")
                    {
                        //Check the menus again
                        bool foundMenu = false;//Check if the report selection menu option is present.
                        SAPbouiCOM.Menus menus = SBOForm.Menu;
                        foreach (MenuItem menu in menus)
                        {
                            if (menu.UID.StartsWith(MENU_MTOSalesOrderReferences))
                            {
                                foundMenu = true;
                                break;
                            }
                        }
                        if (foundMenu == false)
                        {
                            AddRightClickMenuItems();
                        }
                    }
                    else if (eventData.MenuUID == MENU_MTOSalesOrderReferences)
                        OnMTOSalesOrderReferencesMenuPressed();
                }
            }
        }

        /// <summary>
        /// Needs a valid MTO basic license and a form in OK, view, print or update mode; in any
        /// other mode, only a message is shown.
        /// </summary>
        protected virtual void OnMTOSalesOrderReferencesMenuPressed()
        {
            if (App.CheckBXMTOBasicLicenseAndShowIfErrorInStatus() == false)
                return;

            if (FormMode != BxFormMode.FormMode_OK && FormMode != BxFormMode.FormMode_VIEW && FormMode != BxFormMode.FormMode_PRINT && FormMode != BxFormMode.FormMode_UPDATE)
            {
                App.ShowBlueText(TxLocalization.F.ThisOptionIsOnlyAvailableInOKMode);
            }
            else
            {
                //Get form data
                DBDataSource dataSource = SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(DataTable));
                // DocEntry and DocNum come from the first record of the subclass's data source,
                // read as strings and parsed to int.
                int docEntry = BxCoreUtility.IntParse(dataSource.GetValue(BxCoreUtility.DBColumnName(DocEntrySBOColumn), 0));
                int docNum = BxCoreUtility.IntParse(dataSource.GetValue(BxCoreUtility.DBColumnName(DocNumSBOColumn), 0));

                // This is the visual row number from the matrix; it is negative when no row is
                // selected.
                int rowNumber = Matrix.GetNextSelectedRow();//Row Number on the grid

                if (rowNumber < 0)
                {
                    //No se ha seleccionado nada, abrir sin indicar ningún elemento para mostrar.
                    rowNumber = 0;
                    // Opens the references for the whole document, with line -1 and row 0.
                    App.ServiceManager.UIFactory.NewFrm_SOLReferences(OrderType, docEntry, docNum, -1, rowNumber);
                }
                else if (rowNumber > 0)
                {
                    // Only rows numbered from 1 reach here, so a result of exactly 0 opens
                    // nothing; each value is read as the cell's display text.
                    string itemCode = ((EditText)ItemCodeColumn.Cells.Item(rowNumber).Specific).Value;
                    string quantityString = ((EditText)QuantityColumn.Cells.Item(rowNumber).Specific).Value;

                    decimal quantity = 0;
                    quantity = BxCoreUtility.DecimalParse(quantityString);

                    string uoM = ((EditText)UoMColumn.Cells.Item(rowNumber).Specific).Value;
                    string dueDateString = ((EditText)DueDateColumn.Cells.Item(rowNumber).Specific).Value;
                    // The quantity and due date are parsed from display strings with
                    // BxCoreUtility.
                    DateTime dueDate = BxCoreUtility.DateParse(dueDateString);

                    string itemName = ((EditText)ItemNameColumn.Cells.Item(rowNumber).Specific).Value;

                    // The visible row is mapped to the document line number through the subclass,
                    // using the document's DocEntry.
                    int lineNum = GetLineNumberFromGridRowNumber(docEntry, rowNumber);

                    App.ServiceManager.UIFactory.NewFrm_SOLReferences(OrderType, docEntry, docNum, lineNum, rowNumber, itemCode, itemName, quantity, uoM, dueDate);
                }
            }
        }
    }
}
