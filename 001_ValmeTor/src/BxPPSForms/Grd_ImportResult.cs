/*
 * Grid that shows one row for each ImportResultItem on a results tab. The constructor packs the
 * list, parent form, code link object and document form into an array that PreInitialize unpacks.
 * InitializeComponent relies on those values to decide its columns. OnLoadCompleted fills the rows
 * from the list, and a link press on a document number opens that document in the document form
 * set at construction.
 */
using BxLib;
using ValmeTor.UISupport;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ValmeTor.BxPPSForms
{
    public class Grd_ImportResult : BxPPSGridDA
    {
        // Parameters
        protected List<ImportResultItem> myResultList;
        protected BoLinkedObject myCodeLinkedObject;
        protected BoFormObjectEnum myDocForm;
        private Frm_ImporterResult myParentForm;

        // Columns
        protected const string UID_CodeColumn = "CCODE";
        protected const string UID_DocNumColumn = "CDOCN";
        protected const string UID_DocEntryColumn = "CDOCE";
        protected const string UID_LineRefColumn = "CLNR";
        protected const string UID_MessageColumn = "CMSG";
        
        protected BxGridColumn myCodeColumn;
        protected BxGridColumn myDocEntryColumn;
        protected BxGridColumn myDocNumberColumn;        
        protected BxGridColumn myLineReferenceColumn;
        protected BxGridColumn myMessageColumn;

        protected BxSBOValueFormaterService mySBOValueFormatterService;

        public Grd_ImportResult(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, List<ImportResultItem> resultList
            , Frm_ImporterResult parentForm, BoLinkedObject codeLinkedObject, BoFormObjectEnum docForm)
            : base(app, parent, layoutConditions, uid, rows, false, new object[] { resultList,parentForm, codeLinkedObject, docForm })
        {
        }

        /// <summary>
        /// Unpacks in the constructor's array order. The myDocForm set here decides, in
        /// InitializeComponent, whether the document number column exists.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            object[] parameters = (object[])instanceParam;
            myResultList = (List<ImportResultItem>)parameters[0];
            myParentForm = (Frm_ImporterResult)parameters[1];
            myCodeLinkedObject = (BoLinkedObject)parameters[2];
            myDocForm = (BoFormObjectEnum)parameters[3];
            base.PreInitialize(instanceParam);
        }

        /// <summary>
        /// The document number column exists only when a document form is given. With fo_None, as
        /// in validation-only mode, the grid has only code, line reference and message columns.
        /// </summary>
        public override void InitializeComponent()
        {
            myCodeColumn = AddColumn("Product Number", UID_CodeColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 50, myCodeLinkedObject);

            if (myDocForm != BoFormObjectEnum.fo_None)
            {
                myDocNumberColumn = AddColumn("DocNo", UID_DocNumColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 50, BoLinkedObject.lf_Items);
            }

            myLineReferenceColumn = AddColumn("Line Reference", UID_LineRefColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 15);
            myMessageColumn = AddColumn("Message", UID_MessageColumn, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 1000);

            Editable = false;
            base.InitializeComponent();
        }

        /// <summary>
        /// Rows are filled in list order, so two items fill rows 0 and 1. Document numbers are
        /// written only when that column was added in InitializeComponent.
        /// </summary>
        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);

            InitRows(myResultList.Count);

            SBODataTableDA dataTable = GetDataTableData();
            int row = 0;
            foreach (ImportResultItem currLine in myResultList)
            {
                dataTable.SetValueString(row, UID_CodeColumn, currLine.ItemId);
                if (myDocForm != BoFormObjectEnum.fo_None)
                {
                    dataTable.SetValueInt(row, UID_DocNumColumn, currLine.DocNumber);
                }
                dataTable.SetValueString(row, UID_LineRefColumn, currLine.LineRef);
                dataTable.SetValueString(row, UID_MessageColumn, currLine.ResultMsg);
                row++;
            }

            SetDataTableData(dataTable);

            AutoResizeColumnsAndSetRowHeadersWidth();
            SetFieldsVisibilityAndEditability();
        }

        /// <summary>
        /// Only the document number column is handled here, and only before the action. The first
        /// list item with that number supplies the DocEntry used to open myDocForm, so items that
        /// share a number all open the first one's document. Setting bubbleEvent to false stops the
        /// default link handling, and returning skips the base handler.
        /// </summary>
        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                if (eventData.ColUID == UID_DocNumColumn)
                {
                    int docNo = GetValueInt(UID_DocNumColumn, eventData.Row);
                    ImportResultItem line = myResultList.Find(currLine => currLine.DocNumber == docNo);

                    string docEntry = line.DocEntry;
                    App.SBOApplication.OpenForm(myDocForm, null, docEntry);

                    bubbleEvent.Value = false;


                    return;
                }
            }

            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// Called after the data is set in OnLoadCompleted, keeping the grid read-only.
        /// </summary>
        public void SetFieldsVisibilityAndEditability()
        {
            Editable = false;
        }
    }
}
