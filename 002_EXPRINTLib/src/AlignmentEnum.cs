/*
 * Alignment constants for captions; LeftAlignment is an alias equal to exLeft, 0.
 */
namespace EXPRINTLib {
    // Constants
    public enum AlignmentEnum {
        
        exLeft = 0,
        
        exCenter = 1,
        
        exRight = 2,
        
        exInside = 3,
        
        exOutside = 4,
        
        LeftAlignment = exLeft,
    }
}
