/*
 * Watches the document chooser list opened from another form. When a row is chosen, by the choose
 * button or by a double-click, and the parent is a sales-quotation target document, it looks up
 * the quotation by the selected DocNum and stores its DocEntry on the parent form.
 */
using System;
using System.Collections.Generic;
using BxLib;
using ValmeTor.UISupport;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_SalesQuotationChooser : BxPPSSBOForm
    {
        /// <summary>Purchase Quotation, Sales Quotation, Sales Order, Copy Purchase Document To...Copy Sales Document To... - Show List.</summary>
        public const string FORM_TYPE_CODE = "10022";

        public const string UID_MATRIX = "7";
        public const string UID_MATRIXCOL_DocNum = "DocNum";

        /// <summary>
        /// The choose button; ItemEvent_Click acts on it after the click has been handled.
        /// </summary>
        public const string UID_BUTTONCHOOSE = "1";

        public SBOFrm_SalesQuotationChooser(BxApplication app, SAPbouiCOM.Form form)
            : base(app, form)
        {
        }

        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Click(eventData, bubbleEvent);

            if (myParentForm != null && eventData.ItemUID == UID_BUTTONCHOOSE && !eventData.BeforeAction)
            {
                SetQuoteItemPropertyXRelatedDocEntry();
            }
        }

        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_DoubleClick(eventData, bubbleEvent);

            // The double-click path has no BeforeAction test, so it runs on both phases of the
            // event.
            if (myParentForm != null && eventData.ItemUID == UID_MATRIX)
            {
                SetQuoteItemPropertyXRelatedDocEntry();
            }
        }

        protected void SetQuoteItemPropertyXRelatedDocEntry()
        {
            if (IsSalesQuotationTargetDocument(myParentForm.TypeID))
            {
                Matrix matrix = (Matrix)FindItem(UID_MATRIX).Specific;
                // If no row is selected, the index is negative and the parent is left untouched.
                int selectedRow = matrix.GetNextSelectedRow();
                if (selectedRow < 0)
                {
                    return;
                }
                string docNum = ((EditText)matrix.Columns.Item(UID_MATRIXCOL_DocNum).Cells.Item(selectedRow).Specific).Value;

                // An empty DocNum cell is skipped; otherwise Int32.Parse needs numeric text and
                // throws on anything else.
                if (!String.IsNullOrEmpty(docNum))
                {
                    BxPPSDataSets.BxPPSDataSet.SalesQuotationsRow row = App.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsGetByDocNum(
                    App.DBConnectionParams,
                    Int32.Parse(docNum));

                    // Stores the quotation's DocEntry on the parent, not the displayed DocNum.
                    myParentForm.SalesQuotationDocEntry = row.DocEntrySBO;
                }
            }
        }
    }
}
