namespace BxExceptions
{
    // The namespace some forms import; the framework's exceptions (BxUserException,
    // BxValidationException) are in BxLib, which every caller imports, so it declares nothing
    // the forms use.
    internal static class BxExceptionsNamespace
    {
    }
}
