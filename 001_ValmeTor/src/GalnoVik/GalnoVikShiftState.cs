/*
 * Lists shift states: each Normal state is paired with an Extra one, plus Unavailable. The two
 * multi-allocated states come after both closed ones.
 */
namespace GalnoVik
{
    public enum GalnoVikShiftState
    {
        NormalEmpty,
        NormalPlanned,
        NormalReleased,
        NormalRecommended,
        NormalRecommendedVirtual,
        NormalClosed,
        ExtraEmpty,
        ExtraPlanned,
        ExtraReleased,
        ExtraRecommended,
        ExtraRecommendedVirtual,
        ExtraClosed,
        NormalMultiAllocated,
        ExtraMultiAllocated,
        Unavailable
    }
}
