/*
 * Frame line styles for pages, from no frame at 0 to dash-dot-dot at 5.
 */
namespace EXPRINTLib {
    // Constants
    public enum PageFrameStyleEnum {
        
        exNoPageFrame = 0,
        
        exPageFrameSolid = 1,
        
        exPageFrameDot = 2,
        
        exPageFrameDash = 3,
        
        exPageFrameDashDot = 4,
        
        exPageFrameDashDotDot = 5,
    }
}
