namespace BxLib
{
    /// <summary>Key codes the client reports in CharPressed of key events.</summary>
    public enum SAPCharPressedEnum
    {
        HorizontalTab = 9,
    }
}
