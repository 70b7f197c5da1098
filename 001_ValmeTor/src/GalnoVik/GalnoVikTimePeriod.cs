/*
 * Period lengths: hourly, per shift or daily.
 */
namespace GalnoVik
{
    public enum GalnoVikTimePeriod
    {
        Hourly,
        PerShift,
        Daily
    }
}
