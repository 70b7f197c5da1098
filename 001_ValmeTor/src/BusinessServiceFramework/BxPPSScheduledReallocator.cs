/*
 * Runs a configured query of production order entries at set times of day on a background thread,
 * reallocates those orders through MRP and reports the outcome as a system alert. CheckExecution
 * is the entry point: it reads today's scheduled times and the last run time from the
 * configuration service and starts JustDoIt on a new thread when a scheduled time has passed
 * unserved. JustDoIt turns the query rows into entries, calls ReAllocateByDocEntries, and builds
 * the alert text from the Fatal log items. The ReallocatorThread property is the shared state:
 * while it is non-null CheckExecution starts nothing new, and JustDoIt clears it when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using BxPPSDALModules;
using BxPPSBLLModules;
using BxPPS_DAL;
using System.Threading;
using System.Globalization;
using TxDataSets;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Holds the application reference and the thread of the current run.
    /// </summary>
    public class BXPPSScheduledReallocator
    {
        #region PROPERTIES
        /**************************************************************************************/
        /// <summary>
        /// Gets or sets the App (ValmeTor application class).
        /// </summary>
        /// <value>
        /// The App.
        /// </value>
        private ValmeTor App
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the ReallocatorThread.
        /// </summary>
        /// <value>
        /// The ReallocatorThread.
        /// </value>
        private Thread ReallocatorThread
        {
            get;
            set;
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        #region BXPPSScheduledReallocator

        /// <summary>
        /// Initializes a new instance of the <see cref="BXPPSScheduledReallocator"/> class.
        /// </summary>
        /// <param name="app">The bx PPS core.</param>
        public BXPPSScheduledReallocator(ValmeTor app)
        {
            App = app;
        }

        #endregion BXPPSScheduledReallocator
  
        #endregion CONSTRUCTORS

        #region METHODST

        #region CheckExecution

        /// <summary>
        /// Checks the execution.
        /// </summary>
        public void CheckExecution()
        {
            // A non-null thread means a run is still going; JustDoIt resets this to null in its
            // finally block.
            if (ReallocatorThread == null)
            {
                string message;
                // On a parse failure the list is null and the message is set, so the message must
                // be checked before the list is used.
                List<DateTime> scheduledTimes = ParseScheduledTimesForToday(App.ServiceManager.ConfigService.ScheduledReallocatorTimes, out message);

                // An invalid setting is reported instead of run, and the alert repeats on every
                // call until the setting is corrected.
                if (string.IsNullOrEmpty(message))
                {
                    // Yields DateTime.MinValue when no run has been recorded, so any scheduled
                    // time that has already passed today triggers a run.
                    DateTime lastExecution = ParseLastExecution();
                    // Example: times 06:00 and 14:00, now 15:00, last run today at 06:05; 14:00 is
                    // later than the last run and earlier than now, so a run starts. If the last
                    // run was at 14:10, nothing starts.
                    if (NeedsExecution(scheduledTimes, lastExecution))
                    {
                        ReallocatorThread = new Thread(new ThreadStart(JustDoIt));
                        ReallocatorThread.Start();
                    }
                }
                else
                {
                    // The parse error goes out through the same alert channel as run results.
                    SendMessage(message);
                }
            }
        }

        #endregion CheckExecution

        #region SendMessage

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void SendMessage(string message)
        {
            try
            {
                // An empty recipient setting falls back to the user name "manager".
                string recipient = App.ServiceManager.ConfigService.ScheduledReallocatorRecipient;
                if (string.IsNullOrEmpty(recipient))
                    recipient = "manager";

                // The subject is the localized title plus the current time. Exceptions are only
                // logged, so a failing alert cannot break JustDoIt's finally block or
                // CheckExecution.
                App.SendSystemAlertMessage(L.ScheduledReallocator + " [" + App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(DateTime.Now) + "]", message, recipient);
            }
            catch (Exception e)
            {
                BxCoreUtility.LogError(e.ToString());
            }
        }

        #endregion SendMessage

        #region GetUserCodeByName

        /// <summary>
        /// Gets the user code by a specific name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        private int GetUserCodeByName(string userName)
        {
            // Looks the user up by name and yields its InternalKeySBO, or 1 when no row is found.
            TxDataSet.UsersRow manager = App.TxBOTransactions.Users_GetByUserName(App.DBConnectionParams, userName);

            return manager == null ? 1 : manager.InternalKeySBO;
        }

        #endregion GetUserCodeByName

        #region NeedsExecution

        /// <summary>
        /// Determines whether the check for Execution is needed.
        /// </summary>
        /// <param name="scheduledTimes">The scheduled times.</param>
        /// <param name="lastScheduledExecution">The last scheduled execution.</param>
        /// <returns></returns>
        private bool NeedsExecution(List<DateTime> scheduledTimes, DateTime lastScheduledExecution)
        {
            DateTime now = DateTime.Now;

            // Both comparisons are strict: a scheduled time equal to now or to the last run does
            // not count.
            foreach (DateTime scheduled in scheduledTimes)
            {
                if (now > scheduled && scheduled > lastScheduledExecution)
                    return true;
            }

            return false;
        }

        #endregion NeedsExecution

        #region ParseLastExecution

        /// <summary>
        /// Parses the last execution.
        /// </summary>
        private DateTime ParseLastExecution()
        {
            try
            {
                string lastExecutionString = App.ServiceManager.ConfigService.ScheduledReallocatorLastExecution;
                if (!string.IsNullOrEmpty(lastExecutionString))
                {
                    // Expects the "yyyy-MM-dd HH:mm" text that JustDoIt writes; splitting on '-',
                    // ' ' and ':' gives year, month, day, hour and minute in that order, and
                    // seconds are set to zero.
                    string[] split = lastExecutionString.Split(new char[] { '-', ' ', ':' });
                    return new DateTime(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), int.Parse(split[4]), 0);
                }
            }
            catch
            {
            }
            // A missing or unparsable value is treated as never run.
            return DateTime.MinValue;
        }

        #endregion ParseLastExecution

        #region JustDoIt

        /// <summary>
        /// Logic of the Scheduled Reallocator.
        /// </summary>
        public void JustDoIt()
        {
            // The progress bar is opened with six steps and is always closed in the finally block.
            App.StartProgressBar(L.ScheduledReallocatingInProgress, 6);
            string log = "";
            try
            {
                List<string> queryErrors = new List<string>();
                // The query text comes from the configuration and runs with no parameters; each
                // result row is a list of column values.
                List<List<object>> queryResults = App.BLLModulesManager.GetBLLModule().UserQueryExecute_General(null, App.ServiceManager.ConfigService.ScheduledReallocatorQuery, new Dictionary<string, string>(), ref queryErrors);

                App.IncrementProgressBar();

                // An empty result skips the reallocation and reports that no orders were found.
                if (queryResults.Count > 0)
                {
                    List<int> productionOrderIDs = new List<int>();

                    try
                    {
                        foreach (List<object> row in queryResults)
                        {
                            // The first column of every row must parse as an integer; one bad row
                            // abandons the whole list and leaves only the error text in the log.
                            productionOrderIDs.Add(int.Parse(row[0].ToString()));
                        }
                    }
                    catch
                    {
                        log = L.InvalidProductionOrderIDsInQueryResults;
                    }

                    // The log is still empty only when every row parsed.
                    if (string.IsNullOrEmpty(log))
                    {
                        BxDictionary<int, KeyValuePair<int, string>> errors = new BxDictionary<int, KeyValuePair<int, string>>();
                        string updateError = "";

                        // Orders are fixed up before reallocation so MRP works on corrected data.
                        App.ServiceManager.OpenBxPPSBSProductionOrder().FixupProductionOrdersIfNeeded(productionOrderIDs, errors, App);
                        App.IncrementProgressBar();

                        List<BxPPSMRPLogItem> resultList = ReAllocateByDocEntries(productionOrderIDs);

                        // GetLogText keeps only Fatal entries, so warnings never make the run
                        // count as failed.
                        foreach (BxPPSMRPLogItem logItem in resultList)
                            updateError += GetLogText(logItem);

                        if (string.IsNullOrEmpty(updateError))
                            log = L.ScheduledReallocatorFinishedSuccessfully;
                        else
                            log = L.ScheduledReallocatorFinishedItsJobWithTheFollowingErrors + Environment.NewLine + updateError;
                    }
                }
                else
                {
                    log = L.NoProductionOrdersFoundDuringScheduledReallocation;
                }
            }
            catch (Exception e)
            {
                // Any exception, including the rethrow from QueryProductionOrders, becomes the
                // alert text.
                log = e.ToString();
            }
            finally
            {
                App.StopProgressBar();

                // The run time is stored even after a failure, in the format ParseLastExecution
                // reads, so a failed run is not retried until the next scheduled time passes.
                App.ServiceManager.ConfigService.ScheduledReallocatorLastExecution = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                SendMessage(log);

                // Clearing the thread lets the next CheckExecution start another run.
                ReallocatorThread = null;
            }
        }

        #endregion JustDoIt

        #region ReAllocateByDocEntries

        /// <summary>
        /// Reallocates the production orders that are specified with the DocEntries.
        /// </summary>
        /// <param name="docEntries">The doc entries for production orders that are to be reallocated.</param>
        public List<BxPPSMRPLogItem> ReAllocateByDocEntries(List<int> docEntries)
        {
            List<BxPPSDataObjectSet.ProductionOrdersObjectRow> releasedProdOrderList = new List<BxPPSDataObjectSet.ProductionOrdersObjectRow>();
            List<BxPPSDataObjectSet.ProductionOrdersObjectRow> plannedProdOrderList = new List<BxPPSDataObjectSet.ProductionOrdersObjectRow>();
            // Fills both lists by order status; orders with other statuses end up in neither.
            QueryProductionOrders(docEntries, releasedProdOrderList, plannedProdOrderList);

            // Separate statistics collect the log entries of the released and the planned MRP
            // runs.
            BxPPSMRPStatistics MRPStatisticsReleased = new BxPPSMRPStatistics(App.DIApplication, true);
            BxPPSMRPStatistics MRPStatisticsPlanned = new BxPPSMRPStatistics(App.DIApplication, true);

            if (releasedProdOrderList.Count > 0)
            {
                // Released orders are run with the flag set to false, planned orders with it set
                // to true.
                App.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(releasedProdOrderList, false, MRPStatisticsReleased, App);
                // Purchase orders for outsourced operations are generated for all given entries,
                // only when the setting is on and at least one released order was found.
                if (App.ServiceManager.ConfigService.AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation)
                {
                    // generate PO for outsourced WOs if any
                    BxPPSBSMRP.GeneratePurchaseOrdersForOutsourcedOperations(App, docEntries);
                }
            }
            if (plannedProdOrderList.Count > 0)
                App.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(plannedProdOrderList, true, MRPStatisticsPlanned, App);

            MRPStatisticsReleased.GetAllLogEntries();
            // Union merges both logs and drops entries that are equal under the log item type's
            // equality.
            return MRPStatisticsReleased.GetAllLogEntries().Union(MRPStatisticsPlanned.GetAllLogEntries()).ToList();
        }

        #endregion ReAllocateByDocEntries

        #region QueryProductionOrders

        /// <summary>
        /// Queries the production orders.
        /// </summary>
        /// <param name="poDocEntries">The PO doc entries.</param>
        /// <param name="releasedProdOrderList">The released prod order list.</param>
        /// <param name="plannedProdOrderList">The planned prod order list.</param>
        private void QueryProductionOrders(List<int> poDocEntries, List<BxPPSDataObjectSet.ProductionOrdersObjectRow> releasedProdOrderList, List<BxPPSDataObjectSet.ProductionOrdersObjectRow> plannedProdOrderList)
        {
            //Get production orders to reallocate
            BxPPSDataObjectSet.ProductionOrdersObjectList prodOrders = null;

            BxPPSBLLModule bllModule = App.BLLModulesManager.GetBLLModule();
            // The DAL module and the read-only transaction are both disposed when the using blocks
            // end.
            using (BxPPSDALModule dalModule = BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
            {
                using (BxIADONETTransaction dalTransaction = bllModule.StartADONETReadOnlyTransaction(App.DALModulesManager.GetDALModule(), App.DBConnectionParams))
                {
                    try
                    {
                        prodOrders = bllModule.ProdOrdersQueryByDocEntriesInTransaction(poDocEntries, dalModule, dalTransaction);

                        //Download prod. order lines and filter them by status
                        foreach (BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder in prodOrders)
                        {
                            // Lines are loaded per order and attached to it, so MRP gets each
                            // order with its lines.
                            BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = bllModule.ProdOrderLinesQueryByDocEntryInner(dalModule, dalTransaction, prodOrder.AbsoluteEntrySBO);

                            prodOrder.ProductionOrders_Lines = new List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>();
                            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in lines)
                                prodOrder.ProductionOrders_Lines.Add(line);

                            // Only Planned and Released orders are kept.
                            if (prodOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Planned)
                                plannedProdOrderList.Add(prodOrder);
                            else if(prodOrder.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                                releasedProdOrderList.Add(prodOrder);
                        }

                        // The transaction only reads, so the commit just closes it.
                        dalTransaction.Commit();

                    }
                    catch (Exception e)
                    {
                        // Rolls back and rethrows with the same message, keeping the original
                        // exception as the inner one.
                        dalTransaction.Rollback();
                        throw new Exception(e.Message, e);
                    }
                }
            }
        }

        #endregion QueryProductionOrders

        #region GetLogText

        /// <summary>
        /// Gets the log text.
        /// </summary>
        /// <param name="logItem">The log item.</param>
        private string GetLogText(BxPPSMRPLogItem logItem)
        {
            // Fatal entries yield their text plus a newline; other types yield an empty string.
            if (logItem.Type == BxPPSDataSet.VVMRPErrorEntryTypeEnum.Fatal)
            {
                return logItem.Log + Environment.NewLine;
            }
            else
                return "";
        }

        #endregion GetLogText
      
        #region ParseScheduledTimesForToday

        /// <summary>
        /// Parses the scheduled times for today.
        /// </summary>
        /// <param name="scheduledTimesString">The scheduled times string.</param>
        /// <param name="message">The message</param>
        private List<DateTime> ParseScheduledTimesForToday(string scheduledTimesString, out string message)
        {
            try
            {
                List<DateTime> scheduledTimesList = new List<DateTime>();

                // Entries are split by ',' or ';' and each is read as hour:minute; "6:00; 14:30"
                // gives today at 06:00 and 14:30. An empty entry, such as after a trailing comma,
                // fails the whole setting.
                string[] split = scheduledTimesString.Split(new char[] { ',', ';' });
                foreach (string timeString in split)
                {
                    string[] splitHourMin = timeString.Trim().Split(new char[] { ':' });

                    int hour = int.Parse(splitHourMin[0]);
                    int minute = int.Parse(splitHourMin[1]);

                    // TimeSpan accepts hours above 23, so "25:00" lands at 01:00 tomorrow.
                    scheduledTimesList.Add(DateTime.Today + new TimeSpan(hour, minute, 0));
                }

                message = null;
                return scheduledTimesList;
            }
            catch
            {
                // A null setting, a missing minute part or a non-numeric value all end here with
                // the localized error text.
                message = L.InvalidScheduledTimesInTheSetting;
                return null;
            }
        }

        #endregion ParseScheduledTimesForToday

        #endregion METHODS
    }
}
