/*
 * Keys for the ItemCaption and ItemToolTip indexed properties of IExPrint.
 */
namespace EXPRINTLib {
    // Constants
    public enum ItemCaptionEnum {
        
        exSetup = 0,
        
        exPrint = 1,
        
        exClose = 2,
        
        exPageWidth = 3,
        
        exWholePage = 4,
        
        exTwoPage = 5,
        
        exReady = 6,
        
        exPage = 7,
        
        exPrinting = 8,
        
        exCancel = 9,
        
        exPrintPreview = 10,
        
        exAdjustMargin = 11,

        /// <summary>
        /// Values jump to 100 here, so the toolbar keys form a range separate from 0 to 11.
        /// </summary>
        exToolBarMagnify = 100,

        exToolBarOnePage = 101,

        exToolBarTwoPage = 102,

        exToolBarSetup = 103,

        exToolBarPrint = 104,

        exToolBarClose = 105,
    }
}
