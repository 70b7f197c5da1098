using System;
using System.Collections.Generic;
using System.Data;
using BxDALInterfaces;

namespace BxDALInterfaces
{
    /// <summary>A data set whose tables the database setup installs (the typed data sets implement it).</summary>
    public interface BxIDataSet
    {
        DataTableCollection Tables { get; }
        DataRelationCollection Relations { get; }
        string DataSetName { get; }
    }
}

namespace BxDALforADONET
{
    /// <summary>
    /// The add-on's steps of the index and foreign key job. The add-on derives its parameters and declares the steps
    /// (RemoveForeignKeys, RemoveCustomConstraints, AlterColumns, AddIncludesForIndexesAndSBOIndexes,
    /// InstallForeignKeys, InstallCustomConstraints, each taking the job's transaction, and DataSets); Run calls
    /// those the derived parameters declare, in that order, between creating the data sets' tables and indexes.
    /// </summary>
    public abstract class TxIndexAndFKParameters
    {
        private void Step(string name, BxIDALTransaction tx)
        {
            System.Reflection.MethodInfo step = GetType().GetMethod(name, new[] { typeof(BxIDALTransaction) });
            if (step == null)
                return;
            try
            {
                step.Invoke(this, new object[] { tx });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw new InvalidOperationException(name + ": " + e.InnerException.Message, e.InnerException);
            }
        }

        /// <summary>Runs the job: the removing steps, the data sets' tables, fields and indexes, then the installing steps.</summary>
        public List<string> Run(BxDBConnectionParams dbConnectionParams, bool installForeignKeys)
        {
            List<string> done = new List<string>();
            using (BxADONETTransaction tx = new BxADONETTransaction(dbConnectionParams, false))
            {
                Step("RemoveForeignKeys", tx);
                Step("RemoveCustomConstraints", tx);
                Step("AlterColumns", tx);
                tx.Commit();
            }
            System.Reflection.PropertyInfo dataSets = GetType().GetProperty("DataSets");
            if (dataSets != null)
                foreach (BxIDataSet dataSet in (IEnumerable<BxIDataSet>)dataSets.GetValue(this, null))
                    done.AddRange(new BxADONETDatabaseSetup(dbConnectionParams) { InstallForeignKeys = installForeignKeys }.SetupOrUpgradeFromDataSet((DataSet)dataSet));
            using (BxADONETTransaction tx = new BxADONETTransaction(dbConnectionParams, false))
            {
                Step("AddIncludesForIndexesAndSBOIndexes", tx);
                if (installForeignKeys)
                    Step("InstallForeignKeys", tx);
                Step("InstallCustomConstraints", tx);
                tx.Commit();
            }
            return done;
        }
    }
}
