/*
 * Runs the production order form's MRP allocation as one unit of work. Part one runs under a
 * two-step progress bar with status text, then the bar is stopped and part two runs. An
 * application flag is raised for the whole run and lowered in the finally block, so it is cleared
 * whether the run succeeds or fails.
 */
using System;

using SAPbobsCOM;

using BxPPSLocalization;

using BxLibCore;

namespace ValmeTor.BxPPSForms
{
    public class AllocationLongTimeThreadRunner
    {
        protected SBOFrm_ProductionOrder myProdOrderFrm;
        protected ValmeTor myAppUI;

        public AllocationLongTimeThreadRunner( SBOFrm_ProductionOrder frm )
        {
            myProdOrderFrm = frm;
            myAppUI = frm.App;
        }

        public void Work()
        {
            try
            {
                myAppUI.DontValidateActiveTransactionExistanceDuringProgressBarEvent = true;
                myAppUI.StartSBOProgressBar( L.RunningMRPAllocationForProductionOrder, 2, false );
                myAppUI.ShowBlueText( L.RunningMRPAllocationForProductionOrder );

                myProdOrderFrm.DoAllocation_Part1();

                myAppUI.StopSBOProgressBar();

                myProdOrderFrm.DoAllocation_Part2();
            }


            catch( Exception e )
            {
                // Stopping the bar can itself throw. That exception is swallowed so the original
                // exception still gets reported.
                try
                {
                    myAppUI.StopSBOProgressBar();
                }
                catch( Exception ) { }

                if( myAppUI != null )
                {
                    try
                    {
                        myAppUI.HandleException( e );
                    }
                    catch( Exception ) { }
                }
            }
            finally
            {
                myAppUI.DontValidateActiveTransactionExistanceDuringProgressBarEvent = false;
            }
        }
    }
}
