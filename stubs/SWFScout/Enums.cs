// Stands in for the enums of SWFScout (commercial SWF-writing library); only the members that
// the flash-movie generator uses.
namespace SWFScout
{
    /// <summary>Unit of the coordinates given to FlashMovie: twips (1/20 pixel), as SWF stores them.</summary>
    public enum SWFSystemCoord { scTWIPS }

    /// <summary>Preloader drawn in the first frame: a solid bar.</summary>
    public enum SWFPreloaderType { ptSOLID }

    /// <summary>imCLIP: the bitmap at its own size (1 pixel = 20 twips); imFIT: stretched over the shape.</summary>
    public enum SWFFillImageMode { imCLIP, imFIT }

    /// <summary>Button states; the values are the state bits of an SWF button record.</summary>
    public enum SWFButtonState { bsUP = 1, bsOVER = 2, bsDOWN = 4, bsHIT = 8 }
}
