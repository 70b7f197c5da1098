/*
 * Time scale steps, from a whole day down to one minute.
 */
namespace GalnoVik
{
    public enum GalnoVikTimeScale
    {
        Day,
        Hour,
        HalfAnHour,
        Minutes20,
        Minutes15,
        Minutes10,
        Minutes5,
        Minute1
    }
}
