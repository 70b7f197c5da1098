/*
 * Carries one UI item event (form, item, column, row, key pressed, before/after and success flags)
 * as read-only properties, with a text dump and two derived checks on the column and the form
 * type.
 */
namespace TXTesterLibraryWinForm
{
    public class BxItemEvent
    {

        /// <summary>
        /// These fields are only read in this class, so a new instance holds null strings, zero
        /// ints and false flags.
        /// </summary>
        private string myFormTypeEx = null;
        private string myFormUID = null;
        private string myColUID = null;
        private string myItemUID = null;
        private int myRow;
        private bool myBeforeAction;
        private bool myActionSuccess;
        private int myCharPressed;
        private bool myItemChanged;
        private bool myInnerEvent;
        private int myFormTypeCount;
        private int myPopUpIndicator;

        public BxItemEvent()
        {
        }

        public string FormTypeEx
        {
            get
            {
                return myFormTypeEx;
            }
        }
        public string FormUID
        {
            get
            {
                return myFormUID;
            }
        }
        public string ColUID
        {
            get
            {
                return myColUID;
            }
        }
        public string ItemUID
        {
            get
            {
                return myItemUID;
            }
        }
        public int Row
        {
            get
            {
                return myRow;
            }
        }
        public bool BeforeAction
        {
            get
            {
                return myBeforeAction;
            }
        }
        public bool ActionSuccess
        {
            get
            {
                return myActionSuccess;
            }
        }
        public int CharPressed
        {
            get
            {
                return myCharPressed;
            }
        }
        public bool ItemChanged
        {
            get
            {
                return myItemChanged;
            }
        }
       
        /// <summary>
        /// Concatenation writes null strings as empty text, so a new instance yields
        /// "{,FormTypeEx=,FormUID=,ItemUID=,ColUID=,Row=0,ItemChanged=False,BeforeAction=False,ActionSuccess=False,CharPressed=0,PopUpIndicator=0}":
        /// a comma follows the brace, and the inner-event and form-type-count fields are left out.
        /// </summary>
        public override string ToString()
        {
            return "{" +
                    ",FormTypeEx=" + myFormTypeEx +
                    ",FormUID=" + myFormUID +
                    ",ItemUID=" + myItemUID +
                    ",ColUID=" + myColUID +
                    ",Row=" + myRow +
                    ",ItemChanged=" + myItemChanged +
                    ",BeforeAction=" + myBeforeAction +
                    ",ActionSuccess=" + myActionSuccess +
                    ",CharPressed=" + myCharPressed +
                    ",PopUpIndicator=" + myPopUpIndicator +
                 "}";
        }
        /// <summary>
        /// True only when the column UID equals "RowsHeader" exactly, with a case-sensitive match;
        /// a null column UID gives false.
        /// </summary>
        public bool IsRowHeaderEvent
        {
            
            get
            {
                return (myColUID == "RowsHeader");
            }
        }
        /// <summary>
        /// Checks whether the form type starts with '-'; a null form type throws
        /// NullReferenceException and an empty one throws IndexOutOfRangeException.
        /// </summary>
        public bool IsUDFFormEvent
        {
            get
            {
                return (myFormTypeEx[0] == '-');
            }
        }
    }
}
