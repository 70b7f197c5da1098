using System;
using System.Data;
using BxDALInterfaces;
using MySqlConnector;

namespace BxDALforADONET
{
    /// <summary>A statement run in a transaction (the given text as written); longRunning lifts the command timeout.</summary>
    public class BxSqlCommand : IDisposable
    {
        private readonly MySqlCommand myCommand;

        public BxSqlCommand(string sql, BxADONETTransaction transaction)
            : this(sql, transaction, false)
        {
        }

        public BxSqlCommand(string sql, BxADONETTransaction transaction, bool longRunning)
        {
            myCommand = transaction.CreateCommand(sql);
            if (longRunning)
                myCommand.CommandTimeout = 0;
        }

        public object ExecuteScalar()
        {
            object result = myCommand.ExecuteScalar();
            return result is DBNull ? null : result;
        }

        public int ExecuteNonQuery()
        {
            return myCommand.ExecuteNonQuery();
        }

        public void Dispose()
        {
            myCommand.Dispose();
        }
    }

    /// <summary>The first row of a query, read in a session of its own.</summary>
    public class BxADONETRecordSet : IDisposable
    {
        private readonly DataTable myResult;

        public BxADONETRecordSet(BxDBConnectionParams dbConnectionParams, string sql, params object[] parameters)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(dbConnectionParams, true))
                myResult = tx.Query(sql, parameters);
        }

        public bool EoF { get { return myResult.Rows.Count == 0; } }

        /// <summary>The field of the first row; null when there is no row or the field is NULL.</summary>
        public object GetFieldValue(string fieldName)
        {
            if (EoF)
                return null;
            object value = myResult.Rows[0][fieldName];
            return value is DBNull ? null : value;
        }

        public int GetFieldInt(string fieldName)
        {
            object value = GetFieldValue(fieldName);
            return value == null || (value is string && ((string)value).Trim().Length == 0) ? 0 : Convert.ToInt32(value);
        }

        public void Dispose()
        {
            myResult.Dispose();
        }
    }

    /// <summary>
    /// The numbers that become the codes of the add-on's rows, kept in the database table [@BXPSEQUENCE] so that
    /// every session draws different ones.
    /// </summary>
    public class BxADONETSequenceService : BxISequenceService
    {
        public const string SEQUENCE_TABLE = "[@BXPSEQUENCE]";
        public const string SEQUENCE_CODE = "BXPPS";
        private readonly BxDBConnectionParams myParams;

        public BxADONETSequenceService(BxDBConnectionParams dbConnectionParams)
        {
            myParams = dbConnectionParams;
        }

        /// <summary>The company database the sequence lives in.</summary>
        public BxDBConnectionParams DBConnectionParams { get { return myParams; } }

        /// <summary>Creates the sequence table and its row when they are missing.</summary>
        public void SetUpSequence()
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("CREATE TABLE IF NOT EXISTS " + SEQUENCE_TABLE + " ([Code] NVARCHAR(50) NOT NULL PRIMARY KEY, [Name] NVARCHAR(100) NULL, [U_NextNumber] BIGINT NOT NULL)");
                if (tx.ExecuteScalar("SELECT COUNT(*) FROM " + SEQUENCE_TABLE + " WHERE [Code] = @code", "@code", SEQUENCE_CODE).Equals(0L))
                    tx.ExecuteSQL("INSERT INTO " + SEQUENCE_TABLE + " ([Code], [Name], [U_NextNumber]) VALUES (@code, @code, 1)", "@code", SEQUENCE_CODE);
                tx.Commit();
            }
        }

        /// <summary>Moves the next number above the highest one already used (codes taken over from existing rows).</summary>
        public void SetNextNumberAbove(long usedNumber)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("UPDATE " + SEQUENCE_TABLE + " SET [U_NextNumber] = @n WHERE [Code] = @code AND [U_NextNumber] < @n", "@n", usedNumber + 1, "@code", SEQUENCE_CODE);
                tx.Commit();
            }
        }

        private long Take(int count)
        {
            if (count < 0) // a block of none (an order without operations) is empty
                throw new ArgumentOutOfRangeException("count");
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                if (tx.ExecuteSQL("UPDATE " + SEQUENCE_TABLE + " SET [U_NextNumber] = LAST_INSERT_ID([U_NextNumber] + @count) WHERE [Code] = @code", "@count", count, "@code", SEQUENCE_CODE) != 1)
                    throw new InvalidOperationException("the sequence " + SEQUENCE_TABLE + " is not set up");
                long next = Convert.ToInt64(tx.ExecuteScalar("SELECT LAST_INSERT_ID()"));
                tx.Commit();
                return next - count;
            }
        }

        public string GetNextNumber()
        {
            return Take(1).ToString();
        }

        public void GetBlock(int blockSize, out string firstUsableNumber, out string lastUsableNumber)
        {
            long first = Take(blockSize);
            firstUsableNumber = first.ToString();
            lastUsableNumber = (first + blockSize - 1).ToString();
        }
    }
}
