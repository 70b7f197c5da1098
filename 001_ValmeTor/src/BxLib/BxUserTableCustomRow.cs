// The values of a user table row's own (user-defined) fields, and such rows by row code.
using System.Collections.Generic;

namespace BxLib
{
    /// <summary>The user-defined field values of one row of a user table: field name (U_...) to value.</summary>
    public class BxUserTableCustomRow
    {
        private readonly Dictionary<string, object> myFieldsValues = new Dictionary<string, object>();

        public string Code { get; set; }

        public Dictionary<string, object> FieldsValues { get { return myFieldsValues; } }
    }

    /// <summary>User-defined field values of user table rows, by row code.</summary>
    public class BxUserTableCustomRowCollection : Dictionary<string, BxUserTableCustomRow>
    {
    }
}
