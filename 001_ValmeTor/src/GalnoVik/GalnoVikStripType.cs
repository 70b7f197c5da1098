/*
 * Strip kinds: the time line and three resource kinds.
 */
namespace GalnoVik
{
    public enum GalnoVikStripType
    {
        TimeLine,
        WorkCenter,
        Employee,
        Tools
    }
}
