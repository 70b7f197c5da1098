/*
 * Common base for the PDC wizard's folder panes. It exposes App and the container form as their
 * wizard types, offers empty virtual hooks for buttons, validation, item presses and
 * choose-from-list requests, and works out how many grid rows to drop on screens shorter than full
 * HD.
 */
using System;

using System.Windows.Forms;

using SAPbouiCOM;

using BxLib;

using BxLibCore;
using ValmeTor.UISupport;
using BxPPSLocalization;
using TxLocalization;

namespace ValmeTor.BxPPSForms
{
    public class Fdr_PDCWizardBase : BxPPSFolderPane
    {

        new protected ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        new protected Frm_PDCSimpleShopFloorWizard ContainerForm
        {
            get { return (Frm_PDCSimpleShopFloorWizard)base.ContainerForm; }
        }

        public Fdr_PDCWizardBase(BxApplication app, BxTabStrip parent, string caption, string uid, int boxStacks) 
            : base(app, parent, caption, uid, boxStacks)
        {
        }

        public virtual void OnNextButtonPressed()
        {
        }

        public virtual void OnBackButtonPressed()
        {
        }

        public virtual void OnValidate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
        }

        public virtual void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
        }

        public virtual void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText) {
        }

        /// <summary>
        /// Null means the pane has no grid; the allocation pane returns its grid UID.
        /// </summary>
        public virtual string GetFirstGridUID()
        {
            return null;
        }

        protected int GetRowsToDisplayDecrementComparedToFHDResolution
        {
            get
            {
                // With ClientHeight 720, 851 − 720 = 131, and 131 / 18.67 ≈ 7.02 rounds to 7. A
                // ClientHeight above 851 gives a negative result, so callers subtracting it get
                // more rows.
                int borderOffset = 851 - SBOForm.ClientHeight;
                int rows_to_display_decrement_comparedto_FHDResolu = (int)Math.Round(borderOffset / 18.67);

                return rows_to_display_decrement_comparedto_FHDResolu;
            }
        }
    }
}
