/*
 * Checks the rows that TransactionNotificationValidation_Setup keeps in the validation table for
 * one add-on ID, counting them with plain SQL over a connection built from the settings. One
 * definition with a custom check and a unique-field check is installed twice, then removed by
 * passing false as the last argument.
 */
using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;
using TxBOImplementations;
using Xunit;

namespace AddOnFramework.Tests
{
    /// <summary>The transaction notification checks an add-on registers: installing replaces them per object type, removing drops them.</summary>
    public class TransactionNotificationTests
    {
        private readonly BxDBConnectionParams myParams = BxDBConnectionParams.FromSettings();

        private long Count(string addOnID)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                return System.Convert.ToInt64(tx.ExecuteScalar("SELECT COUNT(*) FROM [" + TxBOTransactions.TNVALIDATIONTABLE + "] WHERE [AddOnID] = @a", "@a", addOnID));
        }

        [Fact]
        public void InstallTwiceKeepsOneSetAndRemoveDropsIt()
        {
            // A random ID keeps rows from other runs out of the count.
            string addOnID = "T" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            var definition = new BOTransactionNotificationDefinition
            {
                ObjectType = "202", TableNameSource = "OWOR",
                TNDefinitionDetailCustom = new List<BOTransactionNotificationDefinitionDetailCustom>
                    { new BOTransactionNotificationDefinitionDetailCustom { Condition = "1 = 1", ErrorMessage = "no", PKColumnName = "DocEntry", TransactionType = "'D'" } },
                TNDefinitionDetailUniqueField = new List<BOTransactionNotificationDefinitionDetailUniqueField>
                    { new BOTransactionNotificationDefinitionDetailUniqueField { Condition = "1 = 1", ErrorMessage = "dup", TransactionType = "'A', 'U'", UniqueFieldName = "U_BXPBxID" } }
            };
            var transactions = new TxBOTransactions();
            transactions.TransactionNotificationValidation_Setup(myParams, new List<BOTransactionNotificationDefinition> { definition }, addOnID, true);
            transactions.TransactionNotificationValidation_Setup(myParams, new List<BOTransactionNotificationDefinition> { definition }, addOnID, true);
            // Two rows, one per detail of the definition, because the second install replaced the
            // first set instead of adding to it.
            Assert.Equal(2, Count(addOnID));
            transactions.TransactionNotificationValidation_Setup(myParams, new List<BOTransactionNotificationDefinition> { definition }, addOnID, false);
            // Removal drops every row of this add-on ID.
            Assert.Equal(0, Count(addOnID));
        }
    }
}
