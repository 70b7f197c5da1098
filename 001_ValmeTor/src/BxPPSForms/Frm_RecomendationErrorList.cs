/*
 * Shows a read-only list of production-order messages handed in by the caller, with one grid row
 * per dictionary entry. The dictionary travels through the base constructor's instance parameter,
 * and PreInitialize unpacks it. InitializeComponent builds the icon, production order and message
 * columns, and OnLoadCompleted fills them through RefreshGrid. Closing the form empties the list
 * and drops the reference to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using ValmeTor.UISupport;

using BxPPSLocalization;

/// <summary>
/// Frm_RecomendationErrorList
/// </summary>
namespace ValmeTor.BxPPSForms
{
    public class Frm_RecomendationErrorList : BxPPSFormDA
    {
        /// <summary>
        /// The form type code by default
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPOREL";

        /// <summary>
        /// The uid by default for the grid
        /// </summary>
        public const string UID_Grid = "BXPMELGr";

        /// <summary>
        /// The uid type of the column
        /// </summary>
        public const string UID_COL_Type = "BXPTYPCOL";
        /// <summary>
        /// The uid of the message to be set in the table
        /// </summary>
        public const string UID_COL_Message = "BXPMSGCOL";


        /// <summary>
        /// The grid
        /// </summary>
        public BxPPSGridDA myGrid;

        /// <summary>
        /// The type of the entry
        /// </summary>
        public BxGridColumn myEntryTypeColumn;

        /// <summary>
        /// The column with the message
        /// </summary>
        public BxGridColumn myEntryMessageColumn;

        public BxGridColumn myProdOrderDocNumberColumn;

        /// <summary>
        /// Each entry's value pairs a production order document number (Key) with its message text
        /// (Value). The outer key is only used to walk the entries.
        /// </summary>
        public BxDictionary<int, KeyValuePair<int, string>> myErrorList;

        protected string InformationIconPath
        {
            get
            {
                return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_InformationIcon);
            }
        }
        protected string WarningIconPath
        {
            get
            {
                return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_WarningIcon);
            }
        }
        protected string ErrorIconPath
        {
            get
            {
                return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_ErrorIcon);
            }
        }

        /// <summary>
        /// The list is wrapped in an object array so that it reaches PreInitialize as the instance
        /// parameter.
        /// </summary>
        public Frm_RecomendationErrorList(BxApplication app, BxDictionary<int, KeyValuePair<int, string>> errorList)
            : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.ErrorList, 600, 300, 2, null, new object[] { errorList })
        {

        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            var args = instanceParam as object[];
            // args[0] is the same dictionary object the caller passed in, not a copy of it.
            myErrorList = args[0] as BxDictionary<int, KeyValuePair<int, string>>;
        }

        /// <summary>
        /// All record navigation and edit menus are switched off, so the form only displays the
        /// list and offers an OK button.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            this.EnableAddModeMenu = false;
            this.EnableCancelMenu = false;
            this.EnableDuplicateMenu = false;
            this.EnableFindModeMenu = false;
            this.EnableMatrixAddRowMenu = false;
            this.EnableMatrixDeleteRowMenu = false;
            this.EnableNavigationButtons = false;
            this.EnableRemoveMenu = false;
            this.EnableRestoreMenu = false;

            // Grid

            myGrid = new BxPPSGridDA(App, this, new BxLayoutConditions(2, true, 5, false), UID_Grid, 15, false, null);

            myEntryTypeColumn = myGrid.AddColumn(BxPPSLocalization.L.Type, UID_COL_Type, BoGridColumnType.gct_Picture, BoFieldsType.ft_AlphaNumeric, 100, BoLinkedObject.lf_None);
            myEntryTypeColumn.Editable = false;
            myProdOrderDocNumberColumn = myGrid.AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.MRPErrorLog.ProdOrderDocNumberTransColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen);
            myProdOrderDocNumberColumn.Caption = BxPPSLocalization.L.ProdOrder;
            myProdOrderDocNumberColumn.Editable = false;
            myEntryMessageColumn = myGrid.AddColumn(BxPPSLocalization.L.Message, UID_COL_Message, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 65535, BoLinkedObject.lf_None);
            myEntryMessageColumn.Editable = false;

            this.AddOKButton();
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            // This branch runs only after the close has happened. Because the dictionary is the
            // caller's own instance, Clear also empties it for the caller.
            if (!eventData.BeforeAction)
            {
                myErrorList.Clear();
                myErrorList = null;
            }
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            RefreshGrid();
        }

        /// <summary>
        /// To refresh and set in the grid all the info available in the pool
        /// </summary>
        protected void RefreshGrid()
        {
            // Freeze holds back redraw during the fill, and the finally block makes UnFreeze run
            // even if a write fails.
            Freeze();

            try
            {
                // Rows are sized up front to the entry count, so the loop below only writes
                // values. An empty list yields an empty grid.
                myGrid.InitRows(myErrorList.Count);

                int row = 0;
                foreach (var key in myErrorList.Keys)
                {
                    // Every row gets the error icon, whatever its message says.
                    string iconPath = this.ErrorIconPath;
                    myGrid.SetValueString(myEntryTypeColumn.UniqueID, row, iconPath);
                    myGrid.SetValueString(myEntryMessageColumn.UniqueID, row, myErrorList[key].Value);
                    myGrid.SetValueInt(myProdOrderDocNumberColumn.UniqueID, row, myErrorList[key].Key);
                    row++;
                }

                myGrid.AutoResizeColumnsAndSetRowHeadersWidth();
                // The width is set after the auto-resize so that the resize cannot widen the icon
                // column again.
                myEntryTypeColumn.Width = 32;
            }
            finally
            {
                UnFreeze();
            }
        }
    }
}
