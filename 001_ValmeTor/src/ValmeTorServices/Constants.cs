namespace ValmeTor.Constants
{
    /// <summary>Fixed values the forms share.</summary>
    public static class constVal
    {
        /// <summary>The folder of the bill-of-materials tree view's row-type images (the value the other repair callers pass).</summary>
        public const string UDFImageName = "treeviewimg";
    }
}
