/*
 * Caption positions; exTop is an alias of exHeader, both 0.
 */
namespace EXPRINTLib {
    // Constants
    public enum PositionEnum {
        
        exHeader = 0,
        
        exFooter = 1,
        
        exTop = exHeader,
    }
}
