/*
 * Lists calculation messages in a read-only grid: an icon column for information, warning or
 * error, and a message column. The error list is passed through the form's instance parameter,
 * unpacked in PreInitialize, and drawn into the grid by RefreshGrid once loading completes. The
 * three icon path properties resolve image paths through the layout BLL module each time they are
 * read.
 */
using System;
using SAPbouiCOM;
using BxPPSDataSets;
using BxLib;
using BxLibCore;
using BxLib.TemplateForms;
using BxLib.DataProviders;
using BxLib.Messager;
using BxDALforADONET;

using BxPPSBLLModules;
using BxPPSDALModules;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms.MaCC
{
    public class Frm_MaCCErrorList : BxPPSFormDA
    {
        #region 常数

        public const string FORM_TYPE_CODE = "BXPMACCEL";

        public const string UID_Grid = "BXPMELGr";
        public const string UID_COL_Type = "BXPTYPCOL";
        public const string UID_COL_Message = "BXPMSGCOL";

        #endregion

        #region 变量

        public BxPPSGridDA myGrid;
        public BxGridColumn myEntryTypeColumn;
        public BxGridColumn myEntryMessageColumn;

        public BxPPSBLLModules.MaCC.MaCCErrorList myErrorList;

        #endregion

        #region 属性与入口

        /// <summary>
        /// Resolves the path on each read, once per matching row during RefreshGrid.
        /// </summary>
        protected string InformationIconPath
        {
            get
            {
                PBxLayoutBllModule bllModule = App.BLLModulesManager.GetBLLModule();
                return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, bllModule.PICPATH_InformationIcon);
            }
        }

        protected string WarningIconPath
        {
            get
            {
                PBxLayoutBllModule bllModule = App.BLLModulesManager.GetBLLModule();
                return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, bllModule.PICPATH_WarningIcon);
            }
        }

        protected string ErrorIconPath
        {
            get
            {
                PBxLayoutBllModule bllModule = App.BLLModulesManager.GetBLLModule();
                return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, bllModule.PICPATH_ErrorIcon);
            }
        }

        /// <summary>
        /// The error list is wrapped in an object array as the instance parameter; PreInitialize
        /// reads it back from slot 0.
        /// </summary>
        public Frm_MaCCErrorList(BxApplication app, BxPPSBLLModules.MaCC.MaCCErrorList errorLog)
            : 
			base(app, Frm_MaCCErrorList.FORM_TYPE_CODE, BxPPSLocalization.L.CalculationErrorsAndWarnings, 600, 300, BoFormBorderStyle.fbs_Fixed, null, new object[] { errorLog })
        {
        }
        #endregion

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            object[] param = instanceParam as object[];
            this.myErrorList = param[0] as BxPPSBLLModules.MaCC.MaCCErrorList;
        }

        #region 实现基类抽象方法
        /// <summary>
        /// Turns off every record and matrix menu and the navigation buttons, because the form only
        /// displays messages. The type column is a picture column that holds an icon path.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();
            EnableAddModeMenu = false;
            EnableCancelMenu = false;
            EnableDuplicateMenu = false;
            EnableFindModeMenu = false;
            EnableMatrixAddRowMenu = false;
            EnableMatrixDeleteRowMenu = false;
            EnableNavigationButtons = false;
            EnableRemoveMenu = false;
            EnableRestoreMenu = false;

            myGrid = new BxPPSGridDA(this.App, this, new BxLayoutConditions(BoFormMode.fm_OK_MODE, true, 5, false), UID_Grid, 15, false, null);
            myEntryTypeColumn = myGrid.AddColumn(BxPPSLocalization.L.Type, UID_COL_Type, BoGridColumnType.gct_Picture, BoFieldsType.ft_AlphaNumeric, 254, default(BoLinkedObject));
            myEntryTypeColumn.Editable = false;
            myEntryMessageColumn = myGrid.AddColumn(BxPPSLocalization.L.Message, UID_COL_Message, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 254, default(BoLinkedObject));
            myEntryMessageColumn.Editable = false;

            AddOKButton();
        }
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            RefreshGrid();
        }
        #endregion

        /// <summary>
        /// Sizes the grid to the list's count and writes one row per entry, in list order. A level
        /// that matches none of the three cases leaves an empty icon path. The form is unfrozen in
        /// finally.
        /// </summary>
        protected void RefreshGrid()
        {
            Freeze();
            try
            {
                myGrid.InitRows(myErrorList.Count);
                int rowNo = 0;
                foreach (var err in myErrorList)
                {
                    string iconPath = "";
                    switch (err.Level)
                    {
                        case BxPPSDataSet.VVMRPErrorEntryTypeEnum.Infomation:
                            iconPath = InformationIconPath;
                            break;
                        case BxPPSDataSet.VVMRPErrorEntryTypeEnum.Warning:
                            iconPath = WarningIconPath;
                            break;
                        case BxPPSDataSet.VVMRPErrorEntryTypeEnum.Error:
                            iconPath = ErrorIconPath;
                            break;
                    }
                    myGrid.SetValueString(myEntryTypeColumn.UniqueID, rowNo, iconPath);
					myGrid.SetValueString(myEntryMessageColumn.UniqueID, rowNo, err.ErrorMessage);
                    rowNo++;
                }
                myGrid.AutoResizeColumnsAndSetRowHeadersWidth();
				// Set after the auto-resize, which would otherwise change the icon column's width.
				myEntryTypeColumn.Width = 32;
            }
            finally
            {
                UnFreeze();
            }
        }
    }
}
