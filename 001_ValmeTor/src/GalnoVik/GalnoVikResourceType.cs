/*
 * Resource kinds; unlike GalnoVikStripType this enum also has Constraint.
 */
namespace GalnoVik
{
    public enum GalnoVikResourceType
    {
        WorkCenter,
        Employee,
        Tools,
        Constraint
    }
}
