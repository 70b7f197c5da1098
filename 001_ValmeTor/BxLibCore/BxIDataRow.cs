using System.Data;

namespace BxLibCore
{
    /// <summary>A row of a user table: its key Code and its Name (the add-on keeps both the same).</summary>
    public interface BxIDataRow
    {
        string Code { get; set; }
        string Name { get; set; }
    }

    public static partial class BxCoreUtility
    {
        /// <summary>SetCodeAndName for a user-table row known by its interface (the row is a DataRow).</summary>
        public static void SetCodeAndName(this BxIDataRow row, object unifier, bool makeUnique)
        {
            SetCodeAndName((DataRow)row, unifier, makeUnique);
        }
    }
}
