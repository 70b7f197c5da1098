/*
 * Attaches to the procurement confirmation wizard form. Once the wizard reaches pane 8, it runs a
 * background update of the production orders created there, unless App reports that the add-on is
 * also running on a non-production base. The worker disables events, calls the MRP service's
 * UpdateSBOCreatedProdOrders once, and retries once on an RPC server fault. It collects
 * recommendations, which are shown in a separate list form after events are re-enabled.
 */
#region Using directives

using System;
using SAPbouiCOM;
using BxLib;

#endregion

namespace ValmeTor.BxPPSForms
{
	public class SBOFrm_ProcurementConfirmationWizard
		: global::ValmeTor.UISupport.BxPPSSBOForm
	{
		/// <summary>
		/// Form type that this wrapper is bound to.
		/// </summary>
		public const string FORM_TYPE_CODE = "540010007";
		#region UID Constants

		// Buttons
		protected const string UID_BUTTON_NEXT = "_wiz_next_";

		#endregion

		#region Constructors
        public SBOFrm_ProcurementConfirmationWizard(BxLib.BxApplication app, Form form)
            : base(app, form)
        {
        }

        #region Tree Related logic

         
        /// <summary>
        /// Reacts to any item press in the after-action pass while the wizard is on pane 8, not
        /// only to a specific button.
        /// </summary>
        public override void  ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)//listen to the event after it took place
            {
                if (this.SBOForm.PaneLevel == 8)
                {
                    if (!App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
                    {
                        // Runs the update off the UI thread and copies its UI culture for
                        // localized texts.
                        System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(UpdateSBOCreatedProdOrdersThread));
                        thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                        thread.Start();
                    }
                }
            
            }
        }

        private void UpdateSBOCreatedProdOrdersThread()
        {

            App.DebugWriteLine("Updating created Production orders...");


            int count = ServiceManager.OpenBxPPSBSMRP().GetProdOrderCountToFixUp();

            // The bar maximum is three steps per order plus two, e.g. 10 orders give 32. The first
            // step is taken at once.
            App.StartProgressBar(BxPPSLocalization.L.UpdatingCreatedProductionOrders, count * 3+2, true);
            App.IncrementProgressBar();
            // Filled in by the service; any entries here open a recommendation list form in the
            // finally block.
            BxLibCore.BxDictionary<int, System.Collections.Generic.KeyValuePair<int, string>> recomendations = new BxLibCore.BxDictionary<int, System.Collections.Generic.KeyValuePair<int, string>>();
            try
            {
                try
                {
                    App.EnableEvents = false;//We try to minimize applying BuisnessLogic at reading time and wait till its all updated off

                    try {
                        // Called with an empty fix-up list; the service supplies the work.
                        ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrders(new System.Collections.Generic.List<global::ValmeTor.BusinessServiceFramework.BxPPSBSProductionOrder.ProdOrderFixupDataEntry>(), App, recomendations);
                    }
                    catch (System.Exception ex) { 
                        // An RPC server fault gets exactly one retry. If the retry also fails, the
                        // original exception is wrapped and rethrown.
                        if (ex.Message.Contains("RPC_E_SERVERFAULT")) {
                            try {
                                ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrders(new System.Collections.Generic.List<global::ValmeTor.BusinessServiceFramework.BxPPSBSProductionOrder.ProdOrderFixupDataEntry>(), App, recomendations);
                            }
                            catch (System.Exception) {
                                throw new System.Exception("Error in UpdateSBOCreatedProdOrdersThread", ex);                            
                            }
                        }
                        else 
                            throw new System.Exception("Error in UpdateSBOCreatedProdOrdersThread", ex);                            
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors whose message names the BxCC_WOR1_MGMand check get a
                    // milestone-settings message, with the ItemCode from the exception data if
                    // present or an empty item otherwise. All other errors go to HandleException,
                    // whose own failures are swallowed.
                    if (ex.Message.Contains("BxCC_WOR1_MGMand"))
                    {
                        if (ex.Data.Contains("ItemCode"))
                        {
                            App.MessageBox(BxPPSLocalization.L.ForItemTheMilestoneSettingsAreIncorrectInTheBoMFormat(ex.Data["ItemCode"].ToString()));

                        }
                        else
                        {
                            App.MessageBox(BxPPSLocalization.L.ForItemTheMilestoneSettingsAreIncorrectInTheBoMFormat(""));
                            
                        }
                    }
                    else
                    {
                        try
                        {
                            App.HandleException(ex);
                        }
                        catch (System.Exception)
                        {                            
                        }
                    }
                }
            }
            finally
            {
                App.StopProgressBar();
                App.EnableEvents = true;
                // Runs even after a failure, so recommendations gathered before the error are
                // still shown.
                if (recomendations.Count > 0)
                {
                    App.ServiceManager.UIFactory.NewFrm_RecomendationErrorList(recomendations);
                }
            }
        }
        #endregion

		#endregion
	}
}
