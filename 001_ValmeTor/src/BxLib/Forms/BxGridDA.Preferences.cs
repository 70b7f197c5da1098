namespace BxLib
{
    /// <summary>The grid's stored column layout.</summary>
    public partial class BxGridDA
    {
        /// <summary>Gives the grid the column widths stored for it and stores them again when the form closes.</summary>
        protected void _RestoreColumnUIProperties()
        {
            ContainerForm.EnableFormPreferencesForMatrixID(UniqueID);
        }
    }
}
