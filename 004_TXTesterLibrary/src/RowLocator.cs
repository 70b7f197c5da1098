/*
 * Decides whether a matrix or grid row satisfies the column conditions of a LocateRow script
 * command. One condition comes from the command's own Column attribute and one from each
 * LocateColumn child, each value first run through the executor's variable substitution and then
 * the language dictionary. A row matches only when every condition holds, with numbers compared
 * within a tolerance and text compared ignoring case.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Globalization;

namespace TXTesterLibrary
{
    public class RowLocator
    {
        protected List<Condition> myConditions;
        public const decimal EPSILON = .001M;

        /// <summary>
        /// Child items of other types in cmd.Items are skipped, and an empty Column attribute adds
        /// nothing from the command itself.
        /// </summary>
        public RowLocator(BXTestScriptLocateRow cmd, TXTestScriptExecutor tex)
        {
            myConditions = new List<Condition>();
            if (!BxLibCore.BxCoreUtility.IsEmpty(cmd.Column))
                myConditions.Add(new Condition(cmd.Column, cmd.CondOper, tex.SubstituteVariable(cmd.Value), tex));
            if (cmd.Items != null)
            {
                foreach (object o in cmd.Items)
                {
                    if (o is BXTestScriptLocateRowLocateColumn){
                        BXTestScriptLocateRowLocateColumn c = (BXTestScriptLocateRowLocateColumn)o;
                        myConditions.Add(new Condition(c.Column, c.CondOper, tex.SubstituteVariable(c.Value), tex));
                    }
                }
            }
        }

        /// <summary>
        /// With no conditions no row matches. Cell text is read through tex.GetValue using the
        /// column's type, and the first failing condition ends the scan.
        /// </summary>
        public bool Matches(Matrix matrix, int row, TXTestScriptExecutor tex)
        {
            if (myConditions.Count == 0) return false;
            foreach (Condition c in myConditions)
            {
                Column col = TXTestApplication.FindMatrixColumn(matrix, c.ColumnID);
                string val = tex.GetValue(matrix.GetCellSpecific(c.ColumnID, row), col.Type);
                if (!c.Matches(val)) return false;
            }
            return true;
        }

        /// <summary>
        /// Values come from the grid's DataTable rather than its cells; the grid column is looked
        /// up only so that an unknown column ID throws.
        /// </summary>
        public bool Matches(Grid grid, int row, TXTestScriptExecutor tex)
        {
            if (myConditions.Count == 0) return false;
            SAPbouiCOM.DataColumns dtCols = grid.DataTable.Columns;
            foreach (Condition c in myConditions)
            {
                SAPbouiCOM.GridColumn gCol = TXTestApplication.FindGridColumn(grid, c.ColumnID);
                if (gCol == null) throw new ScriptErrorException("Column not found in Grid. " + this);

                SAPbouiCOM.DataColumn dCol = dtCols.Item(c.ColumnID);
                DataCell dCell = dCol.Cells.Item(row);
                string val = tex.ToValueString(dCell.Value);
                if (!c.Matches(val)) return false;
            }
            return true;
        }

        public bool IsEmpty
        {
            get
            {
                return myConditions == null || myConditions.Count == 0;
            }
        }

        public string ConditionAsString
        {
            get
            {
                List<string> cond = new List<string>();
                foreach (Condition c in myConditions)
                {
                    // OrigValue holds the text before the language transform, so a condition
                    // renders as e.g. "Qty = 5", or "Col = y(x)" when the transform changed x into
                    // y, and the parts are joined with "; ".
                    cond.Add(c.ColumnID + " " + c.CondOper + " " + c.Value + (c.OrigValue != c.Value ? "("+c.OrigValue+")" : ""));
                }
                return String.Join("; ", cond.ToArray());
            }
        }
    }

    public class Condition {
        public string ColumnID;
        public string CondOper;
        public string Value;
        public string OrigValue;

        public Condition(string columnID, string condOper, string val, TXTestScriptExecutor tex)
        {
            OrigValue = val;
            string v = tex.LanguageDictionary.LanguageTransform(val);
            if (BxLibCore.BxCoreUtility.IsEmpty(condOper)) condOper = "="; // empty condOper defaults to =
            ColumnID = columnID;
            CondOper = condOper;
            Value = v;
        }


        /// <summary>
        /// When both the cell and the expected value parse as invariant decimals they compare
        /// numerically within EPSILON: "1.0004" equals "1" but "1.002" does not, and a difference
        /// of exactly 0.001 satisfies neither operator. Otherwise the text is compared ignoring
        /// case, and under "=" only a Value of "*" matches any non-empty cell. Any operator other
        /// than "=" and "!=" throws.
        /// </summary>
        public bool Matches(string cellValue)
        {
            decimal d1, d2;
            bool b1 = decimal.TryParse(cellValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out d1);
            bool b2 = decimal.TryParse(Value, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out d2);
            if (CondOper == "=")
            {
                if (b1 && b2)
                {
                    if (Math.Abs(d1-d2) < RowLocator.EPSILON) return true;
                }
                else
                {
                    if ((Value == "*" && !BxLibCore.BxCoreUtility.IsEmpty(cellValue)) || String.Compare(cellValue, Value, true, CultureInfo.InvariantCulture) == 0) return true;
                }
            }
            else if (CondOper == "!=")
            {
                if (b1 && b2)
                {
                    if (Math.Abs(d1 - d2) > RowLocator.EPSILON) return true;
                }
                else
                {
                    if (String.Compare(cellValue, Value, true, CultureInfo.InvariantCulture) != 0) return true;
                }
            }
            else throw new ScriptErrorException("Operator " + CondOper + " not supported.");
            return false;
        }
    }


}
