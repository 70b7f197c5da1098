/*
 * Gives the production add-on's DI core its typed managers and add-on values, and runs SQL
 * validator scripts that check the database for consistency. Most properties either cast the
 * hosting UI application to ValmeTor and read from it, or look up managers by the current
 * DBConnectionParams. All the validation overloads end in ExecuteDBValidatorSQLFile, which runs a
 * named script with placeholder/value pairs, joins any messages into one text and may show an
 * error form. The file also holds the index and foreign-key hooks for schema work, the database
 * version constants, and the transaction notification rules for production orders and bills of
 * materials.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using SAPbobsCOM;
using SAPbouiCOM;

using BxExtensionModules;
using BxLib;
using BxLibCore;
using BxDALInterfaces;
using TxBOImplementations;
using TxLocalization;
using TxDataSets;
using BxDALforADONET;
using BxDALforSBODIAPI;
using BxExtensionModules.UIMessageSupport;
using BxPPSBLLModules;
using BxPPSBOImplementations;
using ValmeTor.BusinessServiceFramework;
using BxPPSDALModules;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor
{
	public partial class BxPPSDICore :
		BxLib.BxDIApplication,
        BxPPSIDICore
	{
        #region Public Properties and simple one line methods

        /// <summary>
        /// Looked up on every read from the current DBConnectionParams. Being declared new, it
        /// hides the base member, so code that holds a base-typed reference gets the base manager
        /// instead.
        /// </summary>
        public new virtual BxPPS_BLL.BxPPS_BLLModulesManager BLLModulesManager
        {
            get
            {
                return BxPPS_BLL.BxPPS_BLLModulesManager.Get(DBConnectionParams);
            }
        }

        /// <summary>
        /// Looked up the same way as BLLModulesManager, from DBConnectionParams on every read.
        /// </summary>
        public new virtual BxPPS_DAL.BxPPS_DALModulesManager DALModulesManager
        {
            get
            {
                return BxPPS_DAL.BxPPS_DALModulesManager.Get(DBConnectionParams);
            }
        }

        /// <summary>
        /// Casts the base service manager, so a base manager of any other type throws
        /// InvalidCastException here.
        /// </summary>
        public new BxPPSServiceManager ServiceManager
        {
            get
            {
                return (BxPPSServiceManager)base.ServiceManager;
            }
        }

        public BxPPSBusinessTransactions BusinessTransactions
        {
            get
            {
                // These members assume myUIApplication is a ValmeTor; the BxApplication
                // constructor does not enforce that.
                return ((ValmeTor)myUIApplication).BusinessTransactions;
            }
        }

        /// <summary>
        /// Overrides the base check, so database readiness follows the flag kept by the UI
        /// application.
        /// </summary>
        public override bool DBConnectionParamsInitialized
        {
            get
            {
                return ((ValmeTor)myUIApplication).DBConnectionParamsInitialized;
            }
        }

        public string ShortAddonName
        {
            get
            {
                return ((ValmeTor)myUIApplication).ShortAddonName;
            }
        }

        public string LongAddonName
        {
            get
            {
                return ((ValmeTor)myUIApplication).LongAddonName;
            }
        }


		#endregion

        #region Constructors & Destructors

        /// <summary>
        /// Both constructors only forward the application to the base constructor.
        /// </summary>
        public BxPPSDICore(ValmeTor app)
            : base(app)
        {
        }

        public BxPPSDICore(BxApplication app)
            : base(app)
        {
        }

        #endregion

        #region DB Consistency Validation

        /// <summary>
        /// Validates DB for a given BoM and corresponding ProdOrder.
        /// </summary>
        /// <param name="treeCode"></param>
        public bool ValidateBoMDBConsistency(string treeCode)
        {
            // Defaults to showing the error form; the collected text is dropped.
            return ValidateBoMDBConsistency(treeCode, true);
        }

        /// <summary>
        /// Null until the first read, which copies the UI application's value; later reads return
        /// that cached value for the life of this object.
        /// </summary>
        private System.Nullable<bool> mySBOVersionIs2007OrLater = null;
        public bool SBOVersionIs2007OrLater
        {
            get
            {
                if (mySBOVersionIs2007OrLater == null)
                    mySBOVersionIs2007OrLater = ((ValmeTor)myUIApplication).SBOVersionIs2007OrLater;
                return (bool)mySBOVersionIs2007OrLater;
            }
        }

        /// <summary>
        /// When false, every ExecuteDBValidatorSQLFile call returns false without running its
        /// script, so all Validate methods report nothing.
        /// </summary>
        protected bool myEnableAutomatedDBConsistencyValidation = true;
        public bool EnableAutomatedDBConsistencyValidation
        {
            get { return myEnableAutomatedDBConsistencyValidation; }
            set { myEnableAutomatedDBConsistencyValidation = value; }
        }

        /// <summary>
        /// Shows the error form on failure and discards the message text.
        /// </summary>
        public virtual bool ExecuteDBValidatorSQLFile(string fileName,
            params string[] args)
        {
            return ExecuteDBValidatorSQLFile(fileName, true, args);
        }

        public virtual bool ExecuteDBValidatorSQLFile(
            string fileName, bool showErrorFormOnError, params string[] args)
        {
            string errors;
            bool ret = ExecuteDBValidatorSQLFile(fileName, showErrorFormOnError, out errors, args);
            return ret;
        }

        public virtual bool ExecuteDBValidatorSQLFile(
            string fileName, bool showErrorFormOnError, out string errors,
            params string[] args)
        {
            // Stays null unless a message arrives, and null is what the final check treats as "no
            // problems". Appending to a null string starts from empty text, so messages "a" and
            // "b" give "a\nb\n".
            errors = null;
            if (EnableAutomatedDBConsistencyValidation)
            {
                // The configured limit, in seconds, applies to each script run on either database
                // type.
                int timeout = ServiceManager.ConfigService.ValidatorSQLTimeoutSeconds;

                // HANA returns plain strings and SQL Server returns SqlError objects; both
                // branches flatten them into the same newline-separated text.
                if (BxCoreUtility.DBTYPE_HANA)
                {
                    IList<string> errs = BxADONETTransaction.ExecuteSQLFileWithTimeoutHANA(
                        fileName, DBConnectionParams, timeout, false,
                        args);
                    foreach (string err in errs)
                    {
                        BxCoreUtility.DebugWriteLine(err);
                        errors += err + "\n";
                    }
                }
                else
                {
                    IList<SqlError> errs = BxADONETTransaction.ExecuteSQLFileWithTimeout(
                        fileName, DBConnectionParams, timeout, false,
                        args);
                    foreach (SqlError err in errs)
                    {
                        BxCoreUtility.DebugWriteLine(err.Message);
                        errors += err.Message + "\n";
                    }
                }

                if (errors != null)
                {
                    // Every colon in the messages becomes '|', both in the text shown and in the
                    // text handed back through errors.
                    errors = errors.Replace(':', '|');

                    // Only the displayed copy gets \r\n line breaks; the returned errors keeps
                    // plain \n.
                    if (showErrorFormOnError)
                        this._ErrorMessageForm(
                            BxPPSLocalization.L.DatabaseConsistencyValidationFailed,
                            errors.Replace("\n", "\r\n"));
                }

                // The result is true only when at least one message was collected. When automated
                // validation is disabled, the method returns false without running the script.
                return (errors != null);
            }
            else
                return false;
        }

        /// <summary>
        /// Validates DB for a given BoM and corresponding ProdOrder.
        /// </summary>
        /// <param name="treeCode"></param>
        /// <param name="showErrorFormIfNeeded"></param>
        public bool ValidateBoMDBConsistency(string treeCode, bool showErrorFormIfNeeded)
        {
            // Passes the choice of showing the form through and drops the message text.
            string errors;
            bool ret = ValidateBoMDBConsistency(treeCode, showErrorFormIfNeeded, out errors);
            return ret;
        }

        /// <summary>
        /// Validates DB for a given BoM and corresponding ProdOrder.
        /// </summary>
        /// <param name="treeCode"></param>
        /// <param name="showErrorFormIfNeeded"></param>
        public bool ValidateBoMDBConsistency(string treeCode, bool showErrorFormIfNeeded,
            out string errors)
        {
            errors = null;
            // The BoM check script exists only for SQL Server, so HANA returns false without
            // running anything.
            if (BxCoreUtility.DBTYPE_HANA)
                return false;

            // These clauses are pasted into check_BoM.sql in place of its two placeholders, one
            // for the BoM lines and one for the BoM operations.
            string whereClauseItt1;
            string whereClauseOper;
            // An empty tree code checks every BoM, since the clauses only require a non-null
            // parent code. A code such as "A1" limits both checks to that BoM through the literal
            // built by StringToSQLString.
            if (BxCoreUtility.IsEmpty(treeCode))
            {
                whereClauseItt1 = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.ParentItemSBOColumn) +
                    " IS NOT NULL";
                whereClauseOper = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTreeOperation.MainProductCodeColumn) +
                    " IS NOT NULL";
            }
            else
            {
                whereClauseItt1 = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.ParentItemSBOColumn) +
                    " = " + BxCoreUtility.StringToSQLString(treeCode);
                whereClauseOper = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTreeOperation.MainProductCodeColumn) +
                    " = " + BxCoreUtility.StringToSQLString(treeCode);
            }
            // Placeholders and their replacement texts are passed as alternating arguments.
            return ExecuteDBValidatorSQLFile("check_BoM.sql", showErrorFormIfNeeded, out errors,
                "%SQLITT1WhereClauseForTreeCode", whereClauseItt1,
                "%SQLOPERWhereClauseForTreeCode", whereClauseOper);
        }

        /// <summary>
        /// Validates DB for a given ProdOrder, including the ones that have not been
        /// added yet.
        /// </summary>
        /// <param name="docEntry"></param>
        public bool ValidateProductionOrdersDBConsistency(int docEntry)
        {
            return ValidateProductionOrdersDBConsistency(docEntry, true);
        }

        /// <summary>
        /// Validates DB for a given ProdOrder, including the ones that have not been
        /// added yet.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="showErrorFormOnError"></param>
        public bool ValidateProductionOrdersDBConsistency(int docEntry, bool showErrorFormOnError)
        {
            string whereClauseWOR1;
            string whereClauseOper;
            // When BxCoreUtility.IsEmpty judges the docEntry empty, both clauses become IS NOT
            // NULL and cover every production order line and operation.
            if (BxCoreUtility.IsEmpty(docEntry))
            {
                whereClauseWOR1 = BxCoreUtility.DBColumnName(
                    BxPPSDataSet.Me.ProductionOrders_Lines.DocumentAbsoluteEntrySBOColumn)
                    + " IS NOT NULL";
                whereClauseOper = BxCoreUtility.DBColumnName(
                    BxPPSDataSet.Me.ProductionOrderOperation.ProductionOrderDocEntryColumn)
                    + " IS NOT NULL";
            }
            else
            {
                whereClauseWOR1 = BxCoreUtility.DBColumnName(
                    BxPPSDataSet.Me.ProductionOrders_Lines.DocumentAbsoluteEntrySBOColumn)
                    + " = " + BxCoreUtility.IntToSQLString(docEntry);
                whereClauseOper = BxCoreUtility.DBColumnName(
                    BxPPSDataSet.Me.ProductionOrderOperation.ProductionOrderDocEntryColumn)
                    + " = " + BxCoreUtility.IntToSQLString(docEntry);
            }
            // Both scripts always run, because |= does not short-circuit, and each may show its
            // own error form. The result is true if either one reported a message. The second
            // script gets no placeholders, so it runs the same way whatever docEntry is given.
            bool ret = false;
            ret |= ExecuteDBValidatorSQLFile("check_PrO_justForExactDocEntryPart.sql", showErrorFormOnError,
                "%SQLWOR1WhereClauseForTreeCode", whereClauseWOR1,
                "%SQLOPERWhereClauseForTreeCode", whereClauseOper);
            ret |= ExecuteDBValidatorSQLFile(
                "check_PrO_forAllPrOsPart.sql", showErrorFormOnError);
            return ret;
        }

        /// <summary>
        /// Validates DB for a given ProdOrder list, including the ones that have not been
        /// added yet.
        /// </summary>
        /// <param name="docEntries"></param>
        public bool ValidateProductionOrdersDBConsistency(List<int> docEntries)
        {
            return ValidateProductionOrdersDBConsistency(docEntries, true);
        }

        /// <summary>
        /// Validates DB for a given ProdOrder list, including the ones that have not been
        /// added yet.
        /// </summary>
        /// <param name="docEntries"></param>
        /// <param name="showErrorFormOnError"></param>
        public bool ValidateProductionOrdersDBConsistency(List<int> docEntries,
            bool showErrorFormOnError)
        {
            // A null or empty list runs no script and returns false. This differs from the
            // single-entry overload, where an empty entry widens the check to all orders.
            bool ret = false;
            if (docEntries != null && docEntries.Count > 0)
            {
                // ClauseIN builds a membership test of the column against the given entries, for
                // example the list 5 and 7 for both the line and the operation column.
                string whereClauseWOR1 = BxCoreUtility.ClauseIN<int>(
                    BxCoreUtility.DBColumnName(
                    BxPPSDataSet.Me.ProductionOrders_Lines.DocumentAbsoluteEntrySBOColumn), docEntries);
                string whereClauseOper = BxCoreUtility.ClauseIN<int>(
                    BxCoreUtility.DBColumnName(
                    BxPPSDataSet.Me.ProductionOrderOperation.ProductionOrderDocEntryColumn), docEntries);
                ret |= ExecuteDBValidatorSQLFile("check_PrO_justForExactDocEntryPart.sql", showErrorFormOnError,
                    "%SQLWOR1WhereClauseForTreeCode", whereClauseWOR1,
                    "%SQLOPERWhereClauseForTreeCode", whereClauseOper);
                ret |= ExecuteDBValidatorSQLFile(
                    "check_PrO_forAllPrOsPart.sql", showErrorFormOnError);
            }
            return ret;
        }

        /// <summary>
        /// Validates DB for consistency.
        /// </summary>
        public bool ValidateDBConsistency()
        {
            // Picks the script by database type and uses the overload that shows the error form on
            // failure.
            string SQLFile = BxCoreUtility.DBTYPE_HANA ?
                "HANA_validateDB.sql" : "validateDB.sql";
            return ExecuteDBValidatorSQLFile(SQLFile);
        }

        #endregion

    }

    /// <summary>
    /// Supplies the schema-maintenance hooks for indexes, foreign keys and constraints. Most
    /// members forward to the BLL module reached through the stored application, so the application
    /// must have its BLL manager available when a hook is called.
    /// </summary>
    public class BxPPSIndexAndFKParameters : TxIndexAndFKParameters
    {
        protected ValmeTor myApp;

        public ValmeTor App
        {
            get
            {
                return myApp;
            }
        }

        public BxPPSIndexAndFKParameters(ValmeTor app)
        {
            myApp = app;
        }

        public virtual void InstallCustomConstraints(BxIDALTransaction tx)
        {
            // The BLL module installs triggers for the custom constraints inside the caller's
            // transaction.
            App.BLLModulesManager.GetBLLModule().InstallTriggers(tx);
        }

        public virtual void RemoveCustomConstraints(BxIDALTransaction tx)
        {
            App.BLLModulesManager.GetBLLModule().RemoveCheckConstraints(tx);
        }

        public virtual void InstallForeignKeys(BxIDALTransaction tx)
        {
        }

        public virtual void RemoveForeignKeys(BxIDALTransaction tx)
        {
            // Foreign-key constraints are removed by the BLL module within the given transaction.
            App.BLLModulesManager.GetBLLModule().RemoveFKConstraints(tx);
        }

        public virtual void AlterColumns(BxIDALTransaction tx)
        {
            // Runs the script inside the caller's transaction, so rolling back tx also undoes the
            // column changes.
            tx.ExecuteSQLFileInThisTransaction("bxAlterSomeColumns.sql");
        }

        public virtual void AddIncludesForIndexesAndSBOIndexes(BxIDALTransaction tx)
        {
            App.BLLModulesManager.GetBLLModule().AddIncludesForIndexesAndSBOIndexes(tx);
        }

        /// <summary>
        /// Built on first read with BxPPSDataSet.Me as its only data set. The same list instance is
        /// returned every time after that, so anything a caller adds stays for later callers.
        /// </summary>
        protected List<BxIDataSet> myDataSets = null;
        public virtual List<BxIDataSet> DataSets
        {
            get
            {
                if (myDataSets == null)
                {
                    myDataSets = new List<BxIDataSet>();
                    myDataSets.Add(BxPPSDataSet.Me);
                }
                return myDataSets;
            }
        }
    }

    class BxPPSVersions
    {

        /// <summary>
        /// These are public static fields rather than constants, so their values can be reassigned
        /// at run time.
        /// </summary>
        public static string DATABASEVERSION = "1379";

        public static string DATABASEVERSIONBASEDONHASH = "046A3A86FFD4C922BD97C00575D3BB63";

        public static string FKCONSTRAINTINDICATORKEYNAME = "BxFK_BXPPRODTREEOPER_BXPMPCod_OITT_Code";

    }

    /// <summary>
    /// Builds the rules that refuse DI transactions on production orders and bills of materials.
    /// Each rule pairs an SQL condition with a localized message, the key column and the
    /// transaction types it applies to.
    /// </summary>
    public class TransactionNotificationDefinitions
    {
        /// <summary>
        /// The codes already include their SQL quotes, so they can be dropped straight into a list.
        /// ADD and UPDATE together give "'A', 'U'".
        /// </summary>
        private const string TRANSACTIONTYPE_ADD    = "'A'";
        private const string TRANSACTIONTYPE_UPDATE = "'U'";
        private const string TRANSACTIONTYPE_DELETE = "'D'";
        private const string TRANSACTIONTYPE_CANCEL = "'C'";
        private const string TRANSACTIONTYPE_CLOSE  = "'L'";

        /// <summary>
        /// Every call builds a new list, and each property below builds new definition objects on
        /// every read.
        /// </summary>
        public static List<BOTransactionNotificationDefinition> GetBOTransactionNotificationDefinition()
        { 
            List<BOTransactionNotificationDefinition> list = new List<BOTransactionNotificationDefinition>();

            list.Add(ProductionOrder);
            list.Add(BoM);
  
            return list;
        }

        private static BOTransactionNotificationDefinition ProductionOrder
        {
            get
            {
                //basic information
                BOTransactionNotificationDefinition BO = new BOTransactionNotificationDefinition()
                {
                    ObjectType     = "202",
                    TableNameSource= "OWOR"
                };
                //(I)/1
                BO.TNDefinitionDetailCustom = new List<BOTransactionNotificationDefinitionDetailCustom>();
                // The first rule refuses an update when a line of the order with row type 1 and a
                // non-zero U_BXPMSTyp has a booking that is not undone and has one of the listed
                // posting codes. The second rule refuses a delete while a booking for this order
                // points to a BxID that no longer appears in any WOR1 line.
                BO.TNDefinitionDetailCustom.Add(
                    new BOTransactionNotificationDefinitionDetailCustom()
                    {
                        Condition =  "exists (select * from WOR1 pol, [@BXPPDCMATQTY] pdcm, [@BXPPDCBOOKING] pdcb where " +
                                    " pol.DocEntry = @objectkey and pol.U_BXPBxID = pdcm.U_BXPPrLMI and pdcm.U_BXPBCod = pdcb.Code and " +
                                    " pol.U_BXPRowTy = 1 and pol.U_BXPMSTyp != 0 and pdcb.U_BXPIsUnd = 'N' and " +
                                    "pdcb.U_BXPPstCd in (4, 5, 7, 8, 10, 11))",
                        ErrorMessage   = BxPPSLocalization.L.TransactionNotificationMilestonedMatWithPartOrCompPDC,
                        PKColumnName   = BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn.ColumnName,
                        TransactionType= TRANSACTIONTYPE_UPDATE
                    }
                );
                //(II)/1
                BO.TNDefinitionDetailCustom.Add(
                    new BOTransactionNotificationDefinitionDetailCustom()
                    {
                        Condition   = "exists (SELECT [U_BXPPrOOI] " +
                                      "FROM [@BXPPDCBOOKING] " +
                                      "WHERE [U_BXPPrOOI] NOT IN (SELECT DISTINCT U_BXPBxID FROM WOR1)" +
                                      " AND [U_BXPPrODE] = @objectkey)",
                        ErrorMessage= BxPPSLocalization.L.PDCBookingsExistForThisProductionOrderRowsCannotBeDeleted,
                        PKColumnName= BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn.ColumnName,
                        TransactionType = TRANSACTIONTYPE_DELETE
                    }
                );
                //(III)/1 
                BO.TNDefinitionDetailUniqueField = new List<BOTransactionNotificationDefinitionDetailUniqueField>();
                // Requires BxID to be unique across production orders on both add and update. The
                // condition 1 = 1 makes the rule apply to every document.
                BO.TNDefinitionDetailUniqueField.Add(
                    new BOTransactionNotificationDefinitionDetailUniqueField()
                    {
                        Condition = "1 = 1",
                        ErrorMessage = BxPPSLocalization.L.BxIDNotUniquePPSNotRunning,
                        PKColumnName = BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn.ColumnName,
                        TransactionType =  TRANSACTIONTYPE_ADD + ", " + TRANSACTIONTYPE_UPDATE,
                        UniqueFieldName= BxPPSDataSet.Me.ProductionOrders.BxIDColumn.ColumnName
                    }
                );
                 
                return BO;
            }
        }

        /// <summary>
        /// Rules for bills of materials, with the object type taken from the DI API enum and the
        /// source table OITT. The custom rule list is created but left empty.
        /// </summary>
        private static BOTransactionNotificationDefinition BoM
        {
            get
            {
                BOTransactionNotificationDefinition BO = new BOTransactionNotificationDefinition()
                {
                    ObjectType     = ((int)BoObjectTypes.oProductTrees).ToString(),
                    TableNameSource= "OITT"
                };
                   
                BO.TNDefinitionDetailCustom = new List<BOTransactionNotificationDefinitionDetailCustom>();

                BO.TNDefinitionDetailCustomForDeletion = new List<BOTransactionNotificationDefinitionDetailCustomForDeletion>();
                // Refuses to delete a BoM while rows in @BXPPRODTREEOPER still refer to it through
                // U_BXPMPCod. The condition 1 = 1 applies this check to every BoM.
                BO.TNDefinitionDetailCustomForDeletion.Add(
                    new BOTransactionNotificationDefinitionDetailCustomForDeletion()
                    {
                        Condition   = "1 = 1",
                        ErrorMessage= BxPPSLocalization.L.ProdTreeOperExistForThisBoMRowsCannotBeDeleted,
                        PKColumnName= "[U_BXPMPCod]",
                        TableNameTarget = "[@BXPPRODTREEOPER]",
                        TransactionType = TRANSACTIONTYPE_DELETE
                    }
                );

                return BO;
            }
        }

        
        

    }
}
