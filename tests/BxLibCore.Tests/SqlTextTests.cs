/*
 * Checks the SQL text built from data table schemas. Table and column names come from the
 * DBTableName and DBColumnName extended properties and are bracket-quoted, and clauses quote and
 * escape their values.
 */
using System.Collections.Generic;
using System.Data;
using BxLibCore;
using Xunit;

namespace BxLibCore.Tests
{
    public class SqlTextTests
    {
        /// <summary>
        /// Builds a one-column table. With a null dbName, DBColumnName is left unset, which the
        /// transient check relies on.
        /// </summary>
        private static DataColumn Column(string name, string dbName)
        {
            DataTable table = new DataTable("Recipe");
            table.ExtendedProperties["DBTableName"] = "@BXPRECIPE";
            DataColumn column = table.Columns.Add(name, typeof(string));
            if (dbName != null) column.ExtendedProperties["DBColumnName"] = dbName;
            return column;
        }

        [Fact]
        public void NamesComeFromTheSchemaAndAreBracketQuoted()
        {
            DataColumn column = Column("ItemCode", "U_ItemCode");
            Assert.Equal("[@BXPRECIPE]", BxCoreUtility.QDBTableName(column.Table));
            Assert.Equal("[U_ItemCode]", column.QDBColumnName());
            Assert.Equal("ItemCode", BxCoreUtility.ColumnNameWithoutU_Prefix(column));
            Assert.True(BxCoreUtility.IsTransientColumn(Column("ItemNameTrans", null)));
        }

        [Fact]
        public void ClausesQuoteValuesAndHandleNullAndEmptyLists()
        {
            DataColumn column = Column("ItemCode", "U_ItemCode");
            // The apostrophe is doubled inside the literal, null gives IS NULL, and true is
            // written as 'Y'.
            Assert.Equal("[U_ItemCode] = 'O''Brien'", BxCoreUtility.ClauseEQ(column, "O'Brien"));
            Assert.Equal("[U_ItemCode] IS NULL", BxCoreUtility.ClauseEQ(column, null));
            Assert.Equal("[U_ItemCode] = 'Y'", BxCoreUtility.ClauseEQ(column, true));
            // Duplicates are dropped, so three values give two entries. An empty list gives 1=0,
            // which matches no row.
            Assert.Equal("[U_ItemCode] IN ('a', 'b')", BxCoreUtility.ClauseIN(column, new List<string> { "a", "b", "a" }));
            Assert.Equal("1=0", BxCoreUtility.ClauseIN(column, new List<int>()));
            // An empty upper bound leaves only the lower limit.
            Assert.Equal("[U_ItemCode] >= 'A'", BxCoreUtility.ClauseRange(column, "A", ""));
        }

        [Fact]
        public void FindFilterUsesOnlyFilledFieldsAndStarAsWildcard()
        {
            DataColumn code = Column("Code", "Code");
            DataColumn name = code.Table.Columns.Add("Name");
            name.ExtendedProperties["DBColumnName"] = "Name";
            // The star becomes % and a % is added at the end, so W*1 matches W, anything, 1,
            // anything. The empty name field adds no condition.
            Assert.Equal("[Code] LIKE 'W%1%'", BxCoreUtility.QueryFilterForFindWithLike(code, "W*1", name, ""));
        }
    }
}
