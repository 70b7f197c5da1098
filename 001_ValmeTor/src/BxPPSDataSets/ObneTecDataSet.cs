// The data set as the ObneTec forms name it: the same tables, rows and valid values as
// BxPPSDataSet (the business modules hand the same rows to both), under its own name. Its list of
// rejected batch PDC transactions names the columns with the field prefix "U_BXP": the forms strip
// those five letters to find the column in the grid, which names it without.
namespace ObneTecDataSets
{
    public class ObneTecDataSet : BxPPSDataSets.BxPPSDataSet
    {
        private static ObneTecDataSet me;

        /// <summary>The data set the ObneTec forms take their column names from, made on first use.</summary>
        public static new ObneTecDataSet Me
        {
            get
            {
                if (me == null)
                {
                    var set = new ObneTecDataSet();
                    foreach (System.Data.DataColumn column in set.PDCManagingRejectedBatchPDCTransactions.Columns)
                        column.ColumnName = "U_BXP" + column.ColumnName;
                    me = set;
                }
                return me;
            }
        }
    }
}
