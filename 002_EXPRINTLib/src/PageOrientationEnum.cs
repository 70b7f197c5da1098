/*
 * Orientation values start at 1; no member equals 0.
 */
namespace EXPRINTLib {
    // Constants
    public enum PageOrientationEnum {
        
        exPortrait = 1,
        
        exLandscape = 2,
    }
}
