/*
 * Ties the add-on's connect and shutdown hooks to a check for periodic reallocation. After
 * connecting, the DAL manager builds the sequence service and the business transactions reuse it.
 * Translation customizations are then loaded. A one-minute Windows Forms timer starts, but only on
 * the machine named in configuration. Each tick asks the scheduled reallocator to check whether it
 * should run, and shutdown stops the timer.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using BxPPSBOImplementations;

namespace ValmeTor
{
	public partial  class ValmeTor : BxApplication 
	{
        public override void OnApplicationConnected()
        {
            // This flag only produces a debug line here; the startup steps below still run.
            if (DoNotStartAddOn)
            {
                DebugWriteLine(L.SBOAPIDatabaseCompatibilityTestsFailedAddOnExits);
            }
            this.DALModulesManager.InitializeSequenceService();
            // Must follow InitializeSequenceService, because the transactions take over the
            // service the DAL manager has just built.
            BusinessTransactions.InitializeSequenceServiceFromExisting(this.DALModulesManager.GetSequenceService());
            base.OnApplicationConnected();

            LoadAllCustomizedTranslationCustomizations();
            SetupScheduler();
        }

        private void SetupScheduler()
        {
            if (!string.IsNullOrEmpty(ServiceManager.ConfigService.ScheduledReallocatorMachine))
            {
                // Fallback in case reading MachineName throws; the timer then starts only if the
                // configured name is this same text.
                string ss = "@@@";
                try
                {
                    ss = System.Environment.MachineName;
                }
                catch
                {
                }

                if (string.Equals(ServiceManager.ConfigService.ScheduledReallocatorMachine, ss, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.SchedulerTimer = new System.Windows.Forms.Timer();
                    // 60000 ms, so the reallocator is polled once a minute on the thread that runs
                    // the form message loop.
                    this.SchedulerTimer.Interval = 60000;
                    this.SchedulerTimer.Tick += new EventHandler(SchedulerTimer_Tick);
                    this.SchedulerTimer.Start();
                }
            }
        }

        private void SchedulerTimer_Tick(object sender, EventArgs e)
        {
            ServiceManager.ScheduledReallocator.CheckExecution();
        }

        private void ShutDownScheduler()
        {
            // Nothing to stop when no timer was created on this machine or it is already disabled.
            if (this.SchedulerTimer != null && this.SchedulerTimer.Enabled)
                this.SchedulerTimer.Stop();
        }

        protected override void OnShutDown()
        {
            base.OnShutDown();
            ShutDownScheduler();
        }

        private void TestValidateOperationMaterialsChain()
        {
            ServiceManager.OpenBxPPSBSProductionOrder().ValidateOperationMaterialsChain(0);
        }
    }
}
