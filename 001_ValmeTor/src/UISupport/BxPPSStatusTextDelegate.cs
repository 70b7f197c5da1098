/*
 * Declares a callback that turns any object parameter into status text.
 */
namespace ValmeTor.UISupport
{
    public delegate string BxPPSStatusTextDelegate(object param);
}
