/*
 * Extends the goods return form, type code 182. It gives lazily cached access to the line matrix
 * (item 38) and to six of its columns. Like the other document forms, it opens a given document
 * number through find mode on item 8. After a document is added and committed, and the object is
 * not a draft, it reads DocEntry from the event's object key. It then asks the production order
 * BLL module to update outsourcing data for that goods return.
 */
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using BxDALforSBODIAPI;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_GoodsReturn : global::ValmeTor.UISupport.BxPPSSBOForm
    {
        public const string FORM_TYPE_CODE = "182";

        /// <summary>
        /// UIDs of form items; the COLID values are column UIDs inside the matrix with UID_Matrix.
        /// </summary>
        public const string UID_DocNumber = "8";
        public const string UID_Matrix = "38";
        public const string COLID_ItemCode = "1";
        public const string COLID_Quantity = "11";
        public const string COLID_BaseType = "43";
        public const string COLID_BaseRef = "44";
        public const string COLID_BaseEntry = "45";
        public const string COLID_BaseLine = "46";

        /// <summary>
        /// Cached COM references, each filled the first time its property is read and reused after
        /// that; null means not fetched yet.
        /// </summary>
        protected Matrix myMatrixCached;
        protected Column myItemCodeColumnCached;
        protected Column myQuantityColumnCached;
        protected Column myBaseTypeColumnCached;
        protected Column myBaseRefColumnCached;
        protected Column myBaseEntryColumnCached;
        protected Column myBaseLineColumnCached;

        private int myDocNumToFind;

        public SBOFrm_GoodsReturn(BxApplication app, Form form, int docNum)
            : base(app, form, docNum)
        {
            // Runs in the constructor after the base constructor has finished.
            CreateTestDataSourceIfNotExists();
        }


        protected override void PreInitialize(object instanceParam)
        {
            // The cast throws unless the parameter is a boxed int; zero means no document is
            // loaded.
            myDocNumToFind = (int)instanceParam;
            // Added before the base PreInitialize call, so that call already finds this UID in the
            // inherited list.
            myUIDsToDisableAndNotUsedInUDFForm.Add("U_BXPUndon");
            base.PreInitialize(instanceParam);
        }

        protected override void OnLoadCompleted()
        {
            App.StopProgressBar();
            base.OnLoadCompleted();
        }

        protected SAPbouiCOM.Matrix Matrix
        {
            get
            {
                // The first access looks up item 38 and casts it to Matrix; later reads return the
                // stored reference.
                if (myMatrixCached == null)
                    myMatrixCached = (Matrix)(FindItem(UID_Matrix).Specific);
                return myMatrixCached;
            }
        }

        protected SAPbouiCOM.Column ItemCodeColumn
        {
            get
            {
                // Goes through the Matrix property, so the matrix itself is fetched first if it is
                // not cached yet; the other column properties work the same way.
                if (myItemCodeColumnCached == null)
                    myItemCodeColumnCached = Matrix.Columns.Item(COLID_ItemCode);
                return myItemCodeColumnCached;
            }
        }

        protected SAPbouiCOM.Column QuantityColumn
        {
            get
            {
                if (myQuantityColumnCached == null)
                    myQuantityColumnCached = Matrix.Columns.Item(COLID_Quantity);
                return myQuantityColumnCached;
            }
        }

        protected SAPbouiCOM.Column BaseTypeColumn
        {
            get
            {
                if (myBaseTypeColumnCached == null)
                    myBaseTypeColumnCached = Matrix.Columns.Item(COLID_BaseType);
                return myBaseTypeColumnCached;
            }
        }

        protected SAPbouiCOM.Column BaseRefColumn
        {
            get
            {
                if (myBaseRefColumnCached == null)
                    myBaseRefColumnCached = Matrix.Columns.Item(COLID_BaseRef);
                return myBaseRefColumnCached;
            }
        }

        protected SAPbouiCOM.Column BaseEntryColumn
        {
            get
            {
                if (myBaseEntryColumnCached == null)
                    myBaseEntryColumnCached = Matrix.Columns.Item(COLID_BaseEntry);
                return myBaseEntryColumnCached;
            }
        }

        protected SAPbouiCOM.Column BaseLineColumn
        {
            get
            {
                if (myBaseLineColumnCached == null)
                    myBaseLineColumnCached = Matrix.Columns.Item(COLID_BaseLine);
                return myBaseLineColumnCached;
            }
        }

        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (myDocNumToFind != 0)
                {
                    Select();
                    // Find mode is set before the number is written, so pressing OK searches for
                    // that document.
                    FormMode = BxFormMode.fm_FIND_MODE;
                    ((SAPbouiCOM.EditText)(FindItem(UID_DocNumber).Specific)).Value = BxCoreUtility.IntToString(myDocNumToFind);
                    ClickOKButton();
                }
            }
        }

        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);
            if (bubbleEvent.Value)
            {
                if (eventData.BeforeAction)
                {
                }
                else
                {
                    //this is the place where we should update Outsourcing data. At this stage, the data committed to the database.
                    if (eventData.ActionSuccess && eventData.SBOBusinessObjectCode != SAPbobsCOM.BoObjectTypes.oDrafts)
                    {
                        // The object key carries the new document's key. The DocEntry tag value is
                        // parsed with int.Parse, which throws if the value is null or not a whole
                        // number.
                        int docEntry = int.Parse(BxUtility.GetBusinessObjectKeyTagValue(eventData.ObjectKey, "DocEntry"));
                        App.BLLModulesManager.GetProdOrderBLLModule().OutsourcingDataUpdateForGoodsReturn(App.DBConnectionParams, docEntry);
                    }
                }
            }
        }
    }
}
