using System.Globalization;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A matrix of a host form the add-on extends (the lines of a bill of materials or production
    /// order): the host's matrix item, taken over as it is. The form hands the matrix the host
    /// events of its item (ItemEvent_...) and the row menus while it is the active item.
    /// </summary>
    public class BxMatrix : BxUIComponent, BxMultiRowUIItem
    {
        private readonly SAPbouiCOM.Item myItem;

        public BxMatrix(BxApplication app, BxUIComponent parent, SAPbouiCOM.Item sboMatrix)
            : base(app, parent, null)
        {
            myItem = sboMatrix;
            ContainerForm.RegisterMatrix(myItem.UniqueID, this);
        }

        public SAPbouiCOM.Item Item { get { return myItem; } }
        public string UniqueID { get { return myItem.UniqueID; } }
        public SAPbouiCOM.Matrix Matrix { get { return (SAPbouiCOM.Matrix)myItem.Specific; } }
        public BxFormUI ParentForm { get { return ContainerForm; } }
        public BxFormUI GetBxForm() { return ContainerForm; }
        public SAPbouiCOM.Form SBOForm { get { return ContainerForm.SBOForm; } }
        public SAPbouiCOM.ChooseFromListCollection SBOFormChooseFromLists { get { return ContainerForm.SBOFormChooseFromLists; } }
        public BxServiceManager ServiceManager { get { return App.ServiceManager; } }

        /// <summary>The matrix's rows (host rows are numbered from 1).</summary>
        public virtual int RowCount { get { return Matrix.RowCount; } }

        /// <summary>The first selected row (from 1), -1 when none is selected.</summary>
        public int FirstSelectedRow { get { return Matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder); } }

        public SAPbouiCOM.Column FindColumn(string columnUID)
        {
            return Matrix.Columns.Item(columnUID);
        }

        public void SetCellValue(string columnUID, int row, string value)
        {
            BxFormUI.SetSpecificValue(Matrix.GetCellSpecific(columnUID, row), value);
        }

        public void SetCellValue(string columnUID, int row, int value)
        {
            SetCellValue(columnUID, row, value.ToString(CultureInfo.InvariantCulture));
        }

        public string GetCellValue(string columnUID, int row)
        {
            return BxFormUI.GetSpecificValue(Matrix.GetCellSpecific(columnUID, row));
        }

        /// <summary>Shows the image file in a cell of a picture column.</summary>
        public void SetPictureInCell(string columnUID, int row, string picture)
        {
            ((PictureBox)Matrix.GetCellSpecific(columnUID, row)).Picture = picture;
        }

        public void SetPictureInCell(SAPbouiCOM.Column column, int row, string picture)
        {
            ((PictureBox)column.Cells.Item(row).Specific).Picture = picture;
        }

        /// <summary>The image file a cell of a picture column shows.</summary>
        public string GetPictureInCell(SAPbouiCOM.Column column, int row)
        {
            return ((PictureBox)column.Cells.Item(row).Specific).Picture;
        }

        /// <summary>The matrix with all its rows, as the host writes it in XML.</summary>
        public string SerializeAsXMLSBO()
        {
            return Matrix.SerializeAsXML(BoMatrixXmlSelect.mxs_All);
        }

        /// <summary>A row without any value (derived matrices say which cells make a row filled).</summary>
        protected virtual bool CheckRowEmpty(int row)
        {
            foreach (SAPbouiCOM.Column c in Matrix.Columns)
                if (!IsEmpty(GetCellValue(c.UniqueID, row)))
                    return false;
            return true;
        }

        #region Events

        /// <summary>Called by the form for the host events of the matrix's item.</summary>
        public virtual void ItemEventHandler(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            switch (eventData.EventType)
            {
                case BoEventTypes.et_CLICK: ItemEvent_Click(eventData, bubbleEvent); break;
                case BoEventTypes.et_DOUBLE_CLICK: ItemEvent_DoubleClick(eventData, bubbleEvent); break;
                case BoEventTypes.et_VALIDATE: ItemEvent_Validate(eventData, bubbleEvent); break;
                case BoEventTypes.et_GOT_FOCUS: ItemEvent_GotFocus(eventData, bubbleEvent); break;
                case BoEventTypes.et_CHOOSE_FROM_LIST: ItemEvent_ChooseFromList(eventData, bubbleEvent); break;
            }
        }

        public virtual void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        /// <summary>The host duplicates the selected row; an empty row is not duplicated.</summary>
        public virtual void MenuEvent_DuplicateRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                int row = FirstSelectedRow;
                if (row > 0 && CheckRowEmpty(row))
                    bubbleEvent.Value = false;
            }
        }

        #endregion
    }

    /// <summary>Where a choose-from-list was asked for in a matrix: the form, the column (item), the matrix and row.</summary>
    public class CFLContext
    {
        public BxFormUI Client { get; set; }
        public string ItemUID { get; set; }
        public string MatrixID { get; set; }
        public int MatrixRow { get; set; }
    }
}
