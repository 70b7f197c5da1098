/*
 * Runs the employee identification step of a PDC wizard as one folder of an SAP Business One form.
 * The user enters an employee ID, which is checked through EmployeeGetByBadgeID. Logging in fills
 * the open jobs grid with that employee's open bookings. The folder switches between a login mode
 * (grid emptied, ID editable, Login/Cancel captions) and a logged mode (grid filled, ID locked,
 * Next/Logout captions). The wizard's Next and Back buttons route to login or job selection, and
 * to logout or close, depending on the wizard's IsUserLoggedIn. OnClick and OnKeyDown set flags on
 * the before-action event and clear them on the after-action event. OnValidate reads those flags
 * to decide whether to skip or cancel validation of the ID field.
 */
using System.Windows.Forms;


using BxLib;
using BxLibCore;
using BxDALInterfaces;
using BxDALforSBODIAPI;

using SAPbouiCOM;
using PictureBox = SAPbouiCOM.PictureBox;

using BxPPSLocalization;

using BxPPSDataSets;
using BxPPSBOImplementations;
using BxPPSDALModules;

using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms {
    public partial class Fdr_PDCWizardEmployeeIdentification : Fdr_PDCWizardBase {
        #region Data Members

        /// <summary>
        /// OnValidate sets this from the employee lookup, and OnLoadCompleted sets it when it
        /// restores a logged-in user. A Login click with this still false cancels the validate
        /// event.
        /// </summary>
        protected bool myIsValidEmpID;

        /// <summary>
        /// This flag and the three Logout, Clear Selection, Up and Down flags below are true only
        /// between the before-action and after-action click events of their button. OnValidate
        /// returns without doing anything while any of them is set.
        /// </summary>
        protected bool myIsLoginButtonPressed;

        protected bool myIsLogoutButtonPressed;

        protected bool myIsClearSelectionButtonPressed;

        protected bool myIsUpButtonPressed;

        protected bool myIsDownButtonPressed;

        /// <summary>
        /// True only while Tab is held on the ID field. OnValidate then cancels the event but still
        /// runs the employee lookup.
        /// </summary>
        protected bool myIsTabPressed;

        protected bool myRightKeyHasBeenPressed;

        /// <summary>
        /// Set around FillGrid in SwitchToLoggedMode so that validate events raised while the grid
        /// is filled are ignored.
        /// </summary>
        protected bool myIsFillingGrid;

        #endregion

        #region Methods - Base Implementors

        public override string GetFirstGridUID() {
            return Grd_EmployeeOpenJobs.UID_GRIDEMPLOYEEOPENJOBS;
        }

        #endregion

        #region Properties

        public const string FOLDER_ID = "BXFDRPDCEM";

        public const string UID_EMPID = "PDCWZEID";

        public const string UID_EMPNAME = "PDCWZENAME";

        public const string UID_EMPPINCODE = "PDCWZEPIN";

        public const string UID_EMPPIC = "PDCWZEPIC";

        public const string UID_BTCLEARSELECTION = "BXBTCLSEL";

        public const string UID_BTUP = "BXBTUP";

        public const string UID_BTDOWN = "BXBTDOWN";        

        /// <summary>
        /// Reads the ID edit text as an integer and writes it back through IntToString.
        /// </summary>
        public int EmpID {
            get {
                return BxCoreUtility.IntParse(myEmpID.DataEntryAsEditText.Value);
            }
            set {
                myEmpID.DataEntryAsEditText.Value = BxCoreUtility.IntToString(value);
            }
        }

        /// <summary>
        /// Plain read of the PIN field. Only OnEmployeeIDNotFound writes it in this class, and only
        /// to blank it.
        /// </summary>
        public string EmpPinCode {
            get {
                return myEmpPinCode.DataEntryAsEditText.Value;
            }
        }

        public string EmpName {
            get {
                return myEmpName.DataEntryAsEditText.Value;
            }
        }

        /// <summary>
        /// The image path currently shown in the picture item. Specific is cast through object to
        /// the SAPbouiCOM PictureBox.
        /// </summary>
        public string EmpPicture {
            get {
                return ((PictureBox)(object)myEmpPicture.Specific).Picture;
            }
        }

        #endregion
        #region Controls
        protected BxLabeledItem myEmpID;
        
        protected BxLabeledItem myEmpPinCode; 
        
        protected BxLabeledItem myEmpName;

        protected Item myEmpPicture;

        protected Item myUpPicture;

        protected Item myDownPicture;

        /// <summary>
        /// Side length in pixels of the Up and Down arrow pictures. In 800x600 mode it also offsets
        /// the Down picture to the right of the Up picture.
        /// </summary>
        public const int UpAndDownButtonHeightAndWidth = 80;

        protected Grd_EmployeeOpenJobs myOpenJobsGrid;
        #endregion Controls

        #region Constructors/Disposer/Init/Reset

        /// <summary>
        /// The base class receives the localized caption, the folder ID and the number 4.
        /// </summary>
        public Fdr_PDCWizardEmployeeIdentification(BxApplication app, BxTabStrip parent) : base(app, parent, L.EmployeeIdentification, FOLDER_ID, 4) {

        }

        /// <summary>
        /// Builds the folder's controls. When the form was loaded from an SRF file, the picture
        /// items already exist and are looked up with FindItem instead of being created and
        /// positioned here. base.InitializeComponent runs last, after every control has been added.
        /// </summary>
        public override void InitializeComponent() {
            BxItemBox TheBox;
            BxPushButtonGroup TheGroup;

            TheBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
            myEmpID = TheBox.AddLabeledEditText(L.EmpID, UID_EMPID, 256, BxLinkedObject.lf_Employees, UID_EMPID, null, BxDataType.dt_INTEGER, 11, true);
            myEmpName = TheBox.AddLabeledEditText(L.EmpName, UID_EMPNAME, 0, BxLinkedObject.lf_NONE, UID_EMPNAME, null, BxDataType.dt_MEMO, 100, true);
            myEmpName.Enable = false;

            if (!ContainerForm.LoadedFromSRF) ContainerForm.CreateUserDataSource(UID_EMPPINCODE, BoDataType.dt_SHORT_TEXT, 20);
            myEmpPinCode = TheBox.AddLabeledEditText(L.EmpPinCode, UID_EMPPINCODE, 0, true);
            myEmpPinCode.Enable = false;

            if (!ContainerForm.LoadedFromSRF) {
                myEmpPicture = SBOFormItems.Add(UID_EMPPIC, BoFormItemTypes.it_PICTURE);
                myEmpPicture.Top = myEmpID.DataEntryItem.Top + 5;
                myEmpPicture.Left = SBOForm.ClientWidth - 100;
                myEmpPicture.Width = 78;
                myEmpPicture.Height = 100;
                myEmpPicture.FromPane = myEmpPicture.ToPane = PaneLevel;
            } else {
                myEmpPicture = ContainerForm.FindItem(UID_EMPPIC);
            }

            int num_rows = (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled) ? 5 : 12;
            if (App.ServiceManager.ConfigService.IsPDCWizardForHDEnabled)
                num_rows = 30 - GetRowsToDisplayDecrementComparedToFHDResolution;
            myOpenJobsGrid = new Grd_EmployeeOpenJobs(App, this, new BxLayoutConditions(3, true, 5, false), num_rows);
            myOpenJobsGrid.SelectionMode = BoMatrixSelect.ms_Auto;
            myOpenJobsGrid.Enabled = false;

            TheBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
            TheGroup = new BxPushButtonGroup(App, TheBox, 1, HorizontalAlignment.Left);
            TheGroup.AddBig(UID_BTCLEARSELECTION, L.ClearSelection);

            if (!ContainerForm.LoadedFromSRF) {
                myUpPicture = SBOFormItems.Add(UID_BTUP, BoFormItemTypes.it_PICTURE);
                myUpPicture.Top = myOpenJobsGrid.Top + 48 + 10;
                myUpPicture.Left = SBOForm.ClientWidth - 100;
                myUpPicture.Width = UpAndDownButtonHeightAndWidth;
                myUpPicture.Height = UpAndDownButtonHeightAndWidth;
                myUpPicture.FromPane = myUpPicture.ToPane = PaneLevel;

                myDownPicture = SBOFormItems.Add(UID_BTDOWN, BoFormItemTypes.it_PICTURE);
                if (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled)
                    myDownPicture.Left = SBOForm.ClientWidth - 100 + UpAndDownButtonHeightAndWidth + 10;
                else
                    myDownPicture.Left = SBOForm.ClientWidth - 100;
                if (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled)
                    myDownPicture.Top = myUpPicture.Top;
                else
                    myDownPicture.Top = myOpenJobsGrid.Top + 48 + 10;
                myDownPicture.Width = UpAndDownButtonHeightAndWidth;
                myDownPicture.Height = UpAndDownButtonHeightAndWidth;
                myDownPicture.FromPane = myDownPicture.ToPane = PaneLevel;
            } else {
                myUpPicture = ContainerForm.FindItem(UID_BTUP);
                myDownPicture = ContainerForm.FindItem(UID_BTDOWN);
            }

            TheBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
            TheGroup = new BxPushButtonGroup(App, TheBox, 2, HorizontalAlignment.Left);

            base.InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Lays out the arrow pictures and re-aligns the employee picture with the ID field. If the
        /// wizard already has a logged-in user whose booking row carries an employee ID, it
        /// restores that user's ID, name and picture. It then enters logged mode, which re-queries
        /// the grid, and reselects the allocation code the wizard had chosen. Otherwise it enters
        /// login mode. Finally, all other folders are disabled.
        /// </summary>
        public void OnLoadCompleted() {
            UpAndDownButtonsAdjustProperties();

            if (myEmpPicture.Top != myEmpID.Top + 5) myEmpPicture.Top = myEmpID.Top + 5;

            if (ContainerForm.Wizard.IsUserLoggedIn && ContainerForm.Wizard.PDCBookingRow.EmployeeID != BxCoreUtility.NULL_Int) {
                myIsValidEmpID = true;
                ContainerForm.SetUDSIntValue(myEmpID, ContainerForm.Wizard.PDCBookingRow.EmployeeID);
                ContainerForm.SetUDSStringValue(myEmpName, ContainerForm.Wizard.PDCBookingRow.EmployeeNameTrans);
                ((PictureBox)(object)myEmpPicture.Specific).Picture = ContainerForm.Wizard.EmpPicture;
                // Recording the restored ID here means a later validation of the same ID leaves
                // logged mode in place.
                myLastEmpIDValidated = ContainerForm.Wizard.PDCBookingRow.EmployeeID;

                SwitchToLoggedMode();

                if (ContainerForm.Wizard.IsWorkCenterAllocationSelected) {
                    myOpenJobsGrid.SelectAllocationCode(ContainerForm.Wizard.PDCBookingRow.AllocationCode);
                }
            } else {
                SwitchToLoginMode();
            }

            ContainerForm.DisableFoldersExceptOne(this);
        }

        /// <summary>
        /// Centres the Up picture under the Clear Selection button (40 is half of the 80-pixel
        /// picture). For example, a button with Left 500 and Width 200 gives Up a Left of 560,
        /// spanning 560 to 640 around the button centre at 600. The Down picture goes 10 pixels to
        /// the right of Up in 800x600 mode, and 10 pixels below it otherwise. Each position is
        /// written only when it differs. The arrow images are reassigned on every call.
        /// </summary>
        protected void UpAndDownButtonsAdjustProperties() {
            Item LogInButton = ContainerForm.FindItem(UID_BTCLEARSELECTION);

            if (myUpPicture.Top != LogInButton.Top + LogInButton.Height + 10) myUpPicture.Top = LogInButton.Top + LogInButton.Height + 10;
            if (myUpPicture.Left != LogInButton.Left + LogInButton.Width / 2 - 40) myUpPicture.Left = LogInButton.Left + LogInButton.Width / 2 - 40;
            if (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled) {
                if (myDownPicture.Top != myUpPicture.Top) myDownPicture.Top = myUpPicture.Top;
            } else {
                if (myDownPicture.Top != myUpPicture.Top + myUpPicture.Height + 10) myDownPicture.Top = myUpPicture.Top + myUpPicture.Height + 10;
            }
            if (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled) {
                if (myDownPicture.Left != myUpPicture.Left + myUpPicture.Width + 10) myDownPicture.Left = myUpPicture.Left + myUpPicture.Width + 10;
            } else {
                if (myDownPicture.Left != myUpPicture.Left) myDownPicture.Left = myUpPicture.Left;
            }
            ((PictureBox)(object)myUpPicture.Specific).Picture = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_UpArrow);
            ((PictureBox)(object)myDownPicture.Specific).Picture = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_DownArrow);
        }

        /// <summary>
        /// Back logs out a logged-in user and otherwise closes the whole form.
        /// </summary>
        public override void OnBackButtonPressed() {
            base.OnBackButtonPressed();

            if (ContainerForm.Wizard.IsUserLoggedIn) OnLogoutButtonPressed();
            else OnMyCancelButtonPressed();
        }

        /// <summary>
        /// Next proceeds with the selected job when logged in and otherwise attempts a login.
        /// </summary>
        public override void OnNextButtonPressed() {
            base.OnNextButtonPressed();

            if (ContainerForm.Wizard.IsUserLoggedIn) {
                OnMyOKButtonPressed();
            }
            else OnLoginButtonPressed();
        }
        #endregion        
        #region Events
        /// <summary>
        /// Handle Item Clicked Event
        /// </summary>
        public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            // Acts only on the after-action event and only when the event was not cancelled.
            if (bubbleEvent.Value && !eventData.BeforeAction) {
                if (eventData.ItemUID == UID_BTCLEARSELECTION) {
                    OnClearSelectionButtonPressed();
                }
                else if (eventData.ItemUID == UID_BTUP) {
                    OnUpButtonPressed();
                }
                else if (eventData.ItemUID == Grd_EmployeeOpenJobs.UID_GRIDEMPLOYEEOPENJOBS) {
                    // In allocation mode, the selected allocation code is shown even if it is
                    // empty. In doc-entry mode, a non-empty allocation code still wins. Otherwise,
                    // the first selected row's operation ID is looked up to get the production
                    // order's SBO line number, and info is shown by doc entry, that line number
                    // and work center.
                    if (!App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC) {
                        ContainerForm.DisplayWorkCenterAllocationInfo(myOpenJobsGrid.GetSelectedAllocationCode());
                    }
                    else {
                        string AllocationOrNull = myOpenJobsGrid.GetSelectedAllocationCode();
                        if (!BxCoreUtility.IsEmpty(AllocationOrNull)) ContainerForm.DisplayWorkCenterAllocationInfo(AllocationOrNull);
                        else {
                            if (myOpenJobsGrid.AsGridRows.SelectedRows.Count > 0) {
                                int RowNumber = myOpenJobsGrid.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                                BxPPSDataSet.ProductionOrders_LinesRow TheLine = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByObjEntry(
                                    App.DBConnectionParams, myOpenJobsGrid.GetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, RowNumber));
                                ContainerForm.DisplayInfoByDocEntryLineNumWorkCenter(myOpenJobsGrid.GetValueInt(
                                    BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, RowNumber), TheLine.LineNumberSBO, 
                                    myOpenJobsGrid.GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, RowNumber));
                            }
                        }
                    }
                }
                else if (eventData.ItemUID == UID_BTDOWN) {
                    OnDownButtonPressed();
                }
            }
        }

        /// <summary>
        /// The last ID that OnValidate processed. Validating a found employee whose ID differs from
        /// this one drops back to login mode. It starts at 0.
        /// </summary>
        protected int myLastEmpIDValidated = 0;

        /// <summary>
        /// Stays false until the first SwitchToLoginMode call, so that first call does not move
        /// focus to the ID field.
        /// </summary>
        protected bool myHasBeenLoaded = false;

        /// <summary>
        /// Handles only the before-action validate of the ID field, outside grid filling. The
        /// myIsValidEmpID check below still holds the result of the previous validation, because
        /// the lookup runs after it. Example: after a fresh load, the user types 12 and presses
        /// Tab. The event is cancelled, the lookup finds the employee, the name and picture are
        /// shown, and because 12 differs from 0, login mode is re-entered and 12 is recorded.
        /// </summary>
        public override void OnValidate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            if (bubbleEvent.Value && eventData.BeforeAction && eventData.ItemUID == myEmpID.DataEntryItem.UniqueID && !myIsFillingGrid) {
                if (myIsLogoutButtonPressed || myIsClearSelectionButtonPressed || myIsUpButtonPressed || myIsDownButtonPressed || 
                    (myIsLoginButtonPressed && ContainerForm.Wizard.IsUserLoggedIn)) 
                    return;

                if ((myIsLoginButtonPressed && !myIsValidEmpID) || myIsTabPressed) {
                    bubbleEvent.Value = false;
                }

                int empID = ContainerForm.GetUDSIntValue(myEmpID);
                BxPPSDataSet.EmployeesRow TheEmp = App.BLLModulesManager.GetMasterDataBLLModule().
                    EmployeeGetByBadgeID(App.DBConnectionParams, empID);
                if (TheEmp == null) {
                    myIsValidEmpID = false;
                    OnEmployeeIDNotFound(empID);
                } else {
                    myIsValidEmpID = true;
                    OnEmployeeChanged(empID);

                    // Re-validating the same employee keeps logged mode and its grid. A different
                    // employee empties the grid and requires a new login.
                    if (empID != myLastEmpIDValidated) SwitchToLoginMode();
                }

                myLastEmpIDValidated = empID;
            }
        }

        /// <summary>
        /// With no selection, this selects the last row. Otherwise it moves the selection up one
        /// row and wraps from row 0 to the last row. For example, with 4 rows and row 0 selected,
        /// row 3 becomes selected. The info panel then follows the new selection.
        /// </summary>
        protected void OnUpButtonPressed() {
            if (myOpenJobsGrid.RowCount == 0) return;

            if (myOpenJobsGrid.AsGridRows == null || myOpenJobsGrid.AsGridRows.SelectedRows == null || 
                myOpenJobsGrid.AsGridRows.SelectedRows.Count == 0) {
                myOpenJobsGrid.AsGridRows.SelectedRows.Add(myOpenJobsGrid.RowCount - 1);
            } else {
                int SelectedRow = myOpenJobsGrid.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                myOpenJobsGrid.AsGridRows.SelectedRows.Clear();
                if (SelectedRow > 0) {
                    myOpenJobsGrid.AsGridRows.SelectedRows.Add(SelectedRow - 1);
                } else {
                    myOpenJobsGrid.AsGridRows.SelectedRows.Add(myOpenJobsGrid.RowCount - 1);
                }
            }

            ContainerForm.DisplayWorkCenterAllocationInfo(myOpenJobsGrid.GetSelectedAllocationCode());
        }

        /// <summary>
        /// With no selection, this selects row 0. Otherwise it moves the selection down one row and
        /// wraps from the last row to 0. For example, with 4 rows and row 3 selected, row 0 becomes
        /// selected.
        /// </summary>
        protected void OnDownButtonPressed() {
            if (myOpenJobsGrid.RowCount == 0) return;

            if (myOpenJobsGrid.AsGridRows == null || myOpenJobsGrid.AsGridRows.SelectedRows == null ||
                myOpenJobsGrid.AsGridRows.SelectedRows.Count == 0) {
                myOpenJobsGrid.AsGridRows.SelectedRows.Add(0);
            } else {
                int SelectedRow = myOpenJobsGrid.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                myOpenJobsGrid.AsGridRows.SelectedRows.Clear();
                if (SelectedRow < myOpenJobsGrid.RowCount - 1) {
                    myOpenJobsGrid.AsGridRows.SelectedRows.Add(SelectedRow + 1);
                } else {
                    myOpenJobsGrid.AsGridRows.SelectedRows.Add(0);
                }
            }            

            ContainerForm.DisplayWorkCenterAllocationInfo(myOpenJobsGrid.GetSelectedAllocationCode());
        }

        /// <summary>
        /// Each flag is true only between the before-action and after-action click events of its
        /// item. "BXNEXT" and "BXBACK" are the wizard's Next and Back items. Next sets the login
        /// flag and Back sets the logout flag.
        /// </summary>
        public void OnClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            if (eventData.ItemUID == "BXNEXT") {
                if (eventData.BeforeAction) myIsLoginButtonPressed = true;
                else myIsLoginButtonPressed = false;
            }
            else if (eventData.ItemUID == "BXBACK") {
                if (eventData.BeforeAction) myIsLogoutButtonPressed = true;
                else myIsLogoutButtonPressed = false;
            }
            else if (eventData.ItemUID == UID_BTCLEARSELECTION) {
                if (eventData.BeforeAction) myIsClearSelectionButtonPressed = true;
                else myIsClearSelectionButtonPressed = false;
            }
            else if (eventData.ItemUID == UID_BTUP) {
                if (eventData.BeforeAction) myIsUpButtonPressed = true;
                else myIsUpButtonPressed = false;
            }
            else if (eventData.ItemUID == UID_BTDOWN) {
                if (eventData.BeforeAction) myIsDownButtonPressed = true;
                else myIsDownButtonPressed = false;
            }
        }

        /// <summary>
        /// Handle Key Down Event
        /// </summary>
        public void OnKeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            // Character code 9 is Tab.
            if (eventData.ItemUID == myEmpID.DataEntryItem.UniqueID && eventData.CharPressed == 9) {
                if (eventData.BeforeAction) myIsTabPressed = true;
                else myIsTabPressed = false;
            }
        }
        #endregion        
        #region Implementation
        /// <summary>
        /// Looks the employee up again from the ID field. When found, it enters logged mode first
        /// so the grid is filled, then passes the field values to the wizard and shows the employee
        /// info. If the grid came back empty, the wizard is asked for the allocation form or the
        /// work center form, depending on configuration. When no employee is found, the logout path
        /// clears the fields.
        /// </summary>
        protected void OnLoginButtonPressed() {
            BxPPSDataSet.EmployeesRow CurrentEmp = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeGetByBadgeID(App.DBConnectionParams, ContainerForm.GetUDSIntValue(myEmpID));
            if (CurrentEmp != null) {
                SwitchToLoggedMode();
                ContainerForm.Wizard.OnUserLoggedIn(ContainerForm, EmpID, EmpName, EmpPinCode, EmpPicture);
                ContainerForm.DisplayEmployeeInfo(CurrentEmp);

                if (myOpenJobsGrid.RowCount == 0) {
                    if (!App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC) {
                        ContainerForm.Wizard.OnRequestAllocationForm(ContainerForm);
                    }
                    else {
                        ContainerForm.Wizard.OnRequestWorkCenterForm(ContainerForm); 
                    }
                }
            } else {
                OnLogoutButtonPressed();
            }
        }

        /// <summary>
        /// Login mode also tells the wizard the user logged out. The ID is then reset to 0, and the
        /// name and picture are blanked.
        /// </summary>
        protected void OnLogoutButtonPressed() {
            SwitchToLoginMode();
            ContainerForm.DisplayWorkCenterAllocationInfo(null);
            ContainerForm.EmptyEmployeeInfo();
            ContainerForm.SetUDSIntValue(myEmpID, 0);
            ContainerForm.SetUDSStringValue(myEmpName, "");
            ((PictureBox)(object)myEmpPicture.Specific).Picture = "";
        }

        /// <summary>
        /// Acts only when logged in. A selected allocation code is passed to the wizard directly.
        /// Without one, allocation mode requests the allocation form. Doc-entry mode passes the
        /// selected row's doc entry, SBO line number and work center, or requests the work center
        /// form when no row is selected.
        /// </summary>
        protected void OnMyOKButtonPressed() {
            string SelectedAllocationCode = myOpenJobsGrid.GetSelectedAllocationCode();

            if (ContainerForm.Wizard.IsUserLoggedIn) {
                if (!BxUIComponentBase.IsEmpty(SelectedAllocationCode))
                    ContainerForm.Wizard.OnOpenJobSelected(ContainerForm, SelectedAllocationCode);
                else {
                    if (!App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC) {
                        ContainerForm.Wizard.OnRequestAllocationForm(ContainerForm);
                    }
                    else {
                        if (myOpenJobsGrid.AsGridRows.SelectedRows.Count > 0) {
                            int RowNumber = myOpenJobsGrid.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                            BxPPSDataSet.ProductionOrders_LinesRow TheLine = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByObjEntry(
                                    App.DBConnectionParams, myOpenJobsGrid.GetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, RowNumber));
                            ContainerForm.Wizard.OnOpenJobSelected(ContainerForm, 
                                myOpenJobsGrid.GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, RowNumber),
                                TheLine.LineNumberSBO,
                                myOpenJobsGrid.GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, RowNumber));
                        }
                        else ContainerForm.Wizard.OnRequestWorkCenterForm(ContainerForm);
                    }
                }
            }
        }

        protected void OnMyCancelButtonPressed() {
            ContainerForm.Close();
        }

        /// <summary>
        /// Besides clearing the grid selection, this blanks the work center and allocation info
        /// panel.
        /// </summary>
        protected void OnClearSelectionButtonPressed() {
            myOpenJobsGrid.UnSelect();
            ContainerForm.DisplayWorkCenterAllocationInfo(null);
        }

        public string GetSelectedAllocationCode() {
            return myOpenJobsGrid.GetSelectedAllocationCode();
        }

        /// <summary>
        /// Called only after a lookup has found the employee. It composes the display name from the
        /// first, middle and last name in the application language, and resolves the picture
        /// through the SBO image path.
        /// </summary>
        protected void OnEmployeeChanged(int empID) {
            BxPPSDataSet.EmployeesRow CurrentEmp = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeGetByBadgeID(App.DBConnectionParams, empID);
            ContainerForm.SetUDSStringValue(myEmpName, BxUtility.ConcatenateFullName(CurrentEmp.FirstNameSBO, CurrentEmp.MiddleNameSBO, CurrentEmp.LastNameSBO, App.Language));
            ((PictureBox)(object)myEmpPicture.Specific).Picture = BxUtility.PathGetFullSBOImagePath(App.DICompany._DICompany, CurrentEmp.PictureSBO);
        }

        /// <summary>
        /// The typed ID is left in the field. Only the PIN, name and picture are blanked before
        /// returning to login mode.
        /// </summary>
        protected void OnEmployeeIDNotFound(int empID) {
            ContainerForm.SetUDSStringValue(myEmpPinCode, "");
            ContainerForm.SetUDSStringValue(myEmpName, "");
            ((PictureBox)(object)myEmpPicture.Specific).Picture = "";
            SwitchToLoginMode();
        }

        /// <summary>
        /// Empties the grid, sets the Login/Cancel captions, notifies the wizard of logout,
        /// disables the grid buttons and unlocks the ID field. From the second call onward, focus
        /// is moved back to the ID field if it is elsewhere.
        /// </summary>
        protected void SwitchToLoginMode() {
            myOpenJobsGrid.Empty();
            myOpenJobsGrid.AutoResizeColumnsAndSetRowHeadersWidth();
            ContainerForm.SetNextButtonCaption(L.BTNEXT_CAPTION_LOGIN);
            ContainerForm.SetBackButtonCaption(L.BTBACK_CAPTION_CANCEL);
            ContainerForm.Wizard.OnUserLoggedOut(ContainerForm);
            EnableOrDisableGridButtons(false);
            myEmpID.Enable = true;

            if (myHasBeenLoaded) {
                if (SBOForm.ActiveItem != myEmpID.DataEntryItemUniqueID) {
                    SBOForm.ActiveItem = myEmpID.DataEntryItemUniqueID;
                }
            } else myHasBeenLoaded = true;
        }

        /// <summary>
        /// Fills the grid with the open jobs queried for the ID currently in the field, with
        /// myIsFillingGrid shielding OnValidate during the fill. The grid buttons are enabled only
        /// if at least one row was returned.
        /// </summary>
        protected void SwitchToLoggedMode() {
            myIsFillingGrid = true;
            myOpenJobsGrid.FillGrid(App.BLLModulesManager.GetPDCBLLModule().PDCBookingsQueryOpenJobsByEmployeeID(
                App.DBConnectionParams, ContainerForm.GetUDSIntValue(myEmpID)));
            myIsFillingGrid = false;
            ContainerForm.SetNextButtonCaption(L.BTNEXT_CAPTION_NEXT);
            ContainerForm.SetBackButtonCaption(L.BTBACK_CAPTION_LOGOUT);
            EnableOrDisableGridButtons(myOpenJobsGrid.RowCount > 0);
            myEmpID.Enable = false;
        }

        /// <summary>
        /// Up, Down and Clear Selection are always enabled or disabled together.
        /// </summary>
        protected void EnableOrDisableGridButtons(bool enable) {
            SBOFormItems.Item(UID_BTUP).Enabled = enable;
            SBOFormItems.Item(UID_BTDOWN).Enabled = enable;
            SBOFormItems.Item(UID_BTCLEARSELECTION).Enabled = enable;
        }
        #endregion
    }
}
