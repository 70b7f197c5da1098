/*
 * Keys that select which print setting get_Settings and set_Settings of IExPrint read or write.
 */
namespace EXPRINTLib {
    // Constants
    public enum FieldsEnum {
        
        exPaperSize = 0,
        
        exPaperSource = 1,
        
        exPageOrientation = 2,
        
        exPrinterName = 3,
        
        exPrinterCopies = 4,
        
        exPrintQuality = 5,
        
        exLeftMargin = 6,
        
        exTopMargin = 7,
        
        exRightMargin = 8,
        
        exBottomMargin = 9,
        
        exDisplayInch = 10,
        
        exFormName = 11,
        
        exPaperWidth = 12,
        
        exPaperHeight = 13,
        
        exCenter = 14,
        
        exMaxProportionalWidth = 15,
        
        /// <summary>
        /// exAllFields sits at 256, apart from the single-setting keys 0 to 15, so it cannot
        /// collide with them.
        /// </summary>
        exAllFields = 256,
    }
}
