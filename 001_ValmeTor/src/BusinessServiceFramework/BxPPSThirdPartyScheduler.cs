using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using TxBOImplementations;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxDALInterfaces;
using BxPPSLocalization;
using BxPPSDALModules;
using BxPPS_DAL;
using BxDALforADONET;
using TxDataSets;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// This is a business service component for scheduling with 3rd-party scheduler.
    /// </summary>
    public class BxPPSThirdPartyScheduler
    {
        /******************************************************************************/
        #region PROPERTIES
        /// <summary>
        /// Gets or sets the application.
        /// </summary>
        /// <value>
        /// The app.
        /// </value>
        private ValmeTor App { get; set; }
        
        /// <summary>
        /// Set only by Initialize; the timestamp methods need Initialize to have been called first.
        /// </summary>
        private BxPPSBLLModule BLL { get; set; }
        #endregion PROPERTIES

        /******************************************************************************/
        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="BxPPSThirdPartyScheduler"/> class.
        /// </summary>
        /// <param name="app">The application.</param>
        public BxPPSThirdPartyScheduler(ValmeTor app)
        {
            this.App = app;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            BLL = App.BLLModulesManager.GetBLLModule();
        }
        #endregion CONSTRUCTORS

        /******************************************************************************/
        #region METHODS

        #region Schedule
        /// <summary>
        /// Initiates the schedule.
        /// </summary>
        /// <param name="dbConnectionParams">The database connection parameters.</param>
        /// <param name="transactionID">The transaction identifier, e.g. <c>"BxP3SR1"</c>.</param>
        /// <param name="requestDate">The request date.</param>
        /// <param name="extShiftPlanDays">The ext shift plan days.</param>
        /// <param name="extProductionOrders">The ext production orders.</param>
        /// <param name="extOperations">The ext operations.</param>
        /// <param name="extAllocations">The ext allocations.</param>
        /// <param name="extResources">The ext resources.</param>
        /// <returns></returns>
        public virtual List<TxDataSet.LogRow> Schedule(BxDBConnectionParams dbConnectionParams, string transactionID, DateTime? requestDate,
            List<BxPPSDataSet.ShiftPlanDayRow> extShiftPlanDays,
            Dictionary<int, BxPPSDataObjectSet.ProductionOrdersObjectRow> extProductionOrders,
            Dictionary<int, List<BxPPSDataObjectSet.ProductionOrderOperationObjectRow>> extOperations,
            Dictionary<int, List<BxPPSDataSet.ResourceAllocationRow>> extAllocations,
            Dictionary<int, List<BxPPSDataSet.ResourceCapacitySegmentRow>> extResources)
        {
            // dbConnectionParams is not passed on; the scheduling call takes its context from App.
            BxPPSBSMRP mrpService = App.ServiceManager.OpenBxPPSBSMRP();
            List<TxDataSet.LogRow> logItems
                = mrpService.RunThirdPartyScheduling(App, transactionID, requestDate, extShiftPlanDays, extProductionOrders, extOperations, extAllocations, extResources);
            return logItems;
        }
        #endregion Schedule

        #region GetSchedulerLastRead
        /// <summary>
        /// Gets the last read of the scheduler UTC timestamp.
        /// </summary>
        /// <param name="dbConnectionParams">The database connection parameters.</param>
        /// <returns>A timestamp in variant-six numberic format (leftmost-padded with zeroes) or empty value.</returns>
        public virtual string GetSchedulerLastRead(BxDBConnectionParams dbConnectionParams)
        {
            // Stored under the config key "BXP3PSLR"; it must match the key used by
            // SetSchedulerLastRead.
            return this.BLL.GetBXConfigValue(dbConnectionParams, "BXP3PSLR");
        }

        /// <summary>
        /// Sets the last read of the scheduler timestamp.
        /// </summary>
        /// <param name="dbConnectionParams">The database connection parameters.</param>
        /// <param name="timeStamp">The timestamp variant six.</param>
        public virtual void SetSchedulerLastRead(BxDBConnectionParams dbConnectionParams, string timeStamp)
        {
            // The value is stored as given; its format is not checked.
            BLL.SetBXConfigValue(dbConnectionParams, "BXP3PSLR", timeStamp);
        }
        #endregion GetSchedulerLastRead

        #region GetSchedulerLastWrite
        /// <summary>
        /// Gets the last write of the scheduler UTC timestamp.
        /// </summary>
        /// <param name="dbConnectionParams">The database connection parameters.</param>
        /// <returns>A timestamp in variant-six numberic format (leftmost-padded with zeroes) or empty value</returns>
        public virtual string GetSchedulerLastWrite(BxDBConnectionParams dbConnectionParams)
        {
            // Stored under the config key "BXP3PSLW"; it must match the key used by
            // SetSchedulerLastWrite.
            return this.BLL.GetBXConfigValue(dbConnectionParams, "BXP3PSLW");
        }

        /// <summary>
        /// Sets the last write of the scheduler timestamp.
        /// </summary>
        /// <param name="dbConnectionParams">The database connection parameters.</param>
        /// <param name="timeStamp">The timestamp.</param>
        public virtual void SetSchedulerLastWrite(BxDBConnectionParams dbConnectionParams, string timeStamp)
        {
            // The value is stored as given; its format is not checked.
            BLL.SetBXConfigValue(dbConnectionParams, "BXP3PSLW", timeStamp);
        }
        #endregion GetSchedulerLastWrite

        #endregion METHODS
    }
}
