using System;
using System.Collections.Generic;
using System.Data;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using TxDataSets;

namespace TxBOImplementations
{
    /// <summary>
    /// A business object's transaction notification checks: when a transaction of the given type
    /// on the object meets a condition, the host refuses it with the error message.
    /// </summary>
    public class BOTransactionNotificationDefinition
    {
        public string ObjectType { get; set; }
        public string TableNameSource { get; set; }
        public List<BOTransactionNotificationDefinitionDetailCustom> TNDefinitionDetailCustom { get; set; }
        public List<BOTransactionNotificationDefinitionDetailUniqueField> TNDefinitionDetailUniqueField { get; set; }
        public List<BOTransactionNotificationDefinitionDetailCustomForDeletion> TNDefinitionDetailCustomForDeletion { get; set; }
    }

    /// <summary>A check given by its SQL condition (@objectkey is the key of the object in the transaction).</summary>
    public class BOTransactionNotificationDefinitionDetailCustom
    {
        public string Condition { get; set; }
        public string ErrorMessage { get; set; }
        public string PKColumnName { get; set; }
        /// <summary>Quoted transaction type codes ('A', 'U', 'D', 'C', 'L'), comma separated.</summary>
        public string TransactionType { get; set; }
    }

    /// <summary>Refuses the transaction when another object has the same value in the field.</summary>
    public class BOTransactionNotificationDefinitionDetailUniqueField : BOTransactionNotificationDefinitionDetailCustom
    {
        public string UniqueFieldName { get; set; }
    }

    /// <summary>Refuses deleting the object while rows of the target table still point to it through the key column.</summary>
    public class BOTransactionNotificationDefinitionDetailCustomForDeletion : BOTransactionNotificationDefinitionDetailCustom
    {
        public string TableNameTarget { get; set; }
    }

    /// <summary>
    /// Transactions of the framework on the company database: users, numbering series, and the
    /// transaction notification checks an add-on registers. The checks are kept in the table
    /// BX_TNVALIDATION (one row per check, by add-on and object type), which the notification
    /// procedure of the company reads.
    /// </summary>
    public class TxBOTransactions
    {
        public const string TNVALIDATIONTABLE = "BX_TNVALIDATION";

        /// <summary>The user with the user code, or null.</summary>
        public TxDataSet.UsersRow Users_GetByUserName(BxDBConnectionParams dbParams, string userName)
        {
            TxDataSet.UsersDataTable table = new TxDataSet.UsersDataTable();
            using (BxADONETTransaction tx = new BxADONETTransaction(dbParams, true))
                tx.Fill(table, "[USER_CODE] = @u", null, "@u", userName);
            return table.Count == 0 ? null : table[0];
        }

        /// <summary>The numbering series of the object type: series number to series name.</summary>
        public BxSortedDictionary<int, string> Series_GetByObjectType(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes objectType)
        {
            BxSortedDictionary<int, string> result = new BxSortedDictionary<int, string>();
            using (BxADONETTransaction tx = new BxADONETTransaction(dbParams, true))
                foreach (DataRow row in tx.Query("SELECT [Series], [SeriesName] FROM [NNM1] WHERE [ObjectCode] = @o", "@o", ((int)objectType).ToString()).Rows)
                    result[Convert.ToInt32(row[0])] = Convert.ToString(row[1]);
            return result;
        }

        /// <summary>
        /// The checks that follow from a data set: every table with a BxID column must keep its
        /// BxIDs unique on add and update.
        /// </summary>
        public void TransactionNotificationValidation_Setup(BxDBConnectionParams dbParams, DataSet dataSet, string addOnID, bool install)
        {
            List<BOTransactionNotificationDefinition> definitions = new List<BOTransactionNotificationDefinition>();
            foreach (DataTable table in dataSet.Tables)
            {
                if (!table.ExtendedProperties.ContainsKey("DBTableName") || !table.Columns.Contains("BxID") || BxCoreUtility.IsTransientColumn(table.Columns["BxID"]))
                    continue;
                string dbTable = BxCoreUtility.DBTableName(table);
                BOTransactionNotificationDefinition definition = new BOTransactionNotificationDefinition { ObjectType = dbTable, TableNameSource = dbTable };
                definition.TNDefinitionDetailUniqueField = new List<BOTransactionNotificationDefinitionDetailUniqueField>
                {
                    new BOTransactionNotificationDefinitionDetailUniqueField
                    {
                        Condition = "1 = 1", ErrorMessage = "BxID not unique: " + dbTable, TransactionType = "'A', 'U'",
                        UniqueFieldName = BxCoreUtility.DBColumnName(table.Columns["BxID"])
                    }
                };
                definitions.Add(definition);
            }
            TransactionNotificationValidation_Setup(dbParams, definitions, addOnID, install);
        }

        /// <summary>Installs (or, with install false, removes) the add-on's checks for each object type given.</summary>
        public void TransactionNotificationValidation_Setup(BxDBConnectionParams dbParams, List<BOTransactionNotificationDefinition> definitions, string addOnID, bool install)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(dbParams))
            {
                tx.ExecuteSQL("CREATE TABLE IF NOT EXISTS [" + TNVALIDATIONTABLE + "] ([AddOnID] NVARCHAR(20) NOT NULL, [ObjectType] NVARCHAR(50) NOT NULL, " +
                    "[TableName] NVARCHAR(50), [Kind] CHAR(1) NOT NULL, [TransactionType] NVARCHAR(50), [Condition] TEXT, [PKColumnName] NVARCHAR(100), " +
                    "[FieldName] NVARCHAR(100), [ErrorMessage] NVARCHAR(254))");
                foreach (BOTransactionNotificationDefinition definition in definitions)
                {
                    tx.ExecuteSQL("DELETE FROM [" + TNVALIDATIONTABLE + "] WHERE [AddOnID] = @a AND [ObjectType] = @o", "@a", addOnID, "@o", definition.ObjectType);
                    if (!install)
                        continue;
                    foreach (BOTransactionNotificationDefinitionDetailCustom detail in Details(definition))
                    {
                        BOTransactionNotificationDefinitionDetailUniqueField unique = detail as BOTransactionNotificationDefinitionDetailUniqueField;
                        BOTransactionNotificationDefinitionDetailCustomForDeletion deletion = detail as BOTransactionNotificationDefinitionDetailCustomForDeletion;
                        tx.ExecuteSQL("INSERT INTO [" + TNVALIDATIONTABLE + "] ([AddOnID], [ObjectType], [TableName], [Kind], [TransactionType], [Condition], [PKColumnName], [FieldName], [ErrorMessage]) " +
                            "VALUES (@a, @o, @t, @k, @tt, @c, @pk, @f, @e)",
                            "@a", addOnID, "@o", definition.ObjectType, "@t", deletion != null ? deletion.TableNameTarget : definition.TableNameSource,
                            "@k", unique != null ? "U" : deletion != null ? "D" : "C", "@tt", detail.TransactionType, "@c", detail.Condition,
                            "@pk", detail.PKColumnName, "@f", unique != null ? unique.UniqueFieldName : null, "@e", detail.ErrorMessage);
                    }
                }
                tx.Commit();
            }
        }

        private static IEnumerable<BOTransactionNotificationDefinitionDetailCustom> Details(BOTransactionNotificationDefinition definition)
        {
            List<BOTransactionNotificationDefinitionDetailCustom> details = new List<BOTransactionNotificationDefinitionDetailCustom>();
            if (definition.TNDefinitionDetailCustom != null) details.AddRange(definition.TNDefinitionDetailCustom);
            if (definition.TNDefinitionDetailUniqueField != null) details.AddRange(definition.TNDefinitionDetailUniqueField);
            if (definition.TNDefinitionDetailCustomForDeletion != null) details.AddRange(definition.TNDefinitionDetailCustomForDeletion);
            return details;
        }
    }
}
