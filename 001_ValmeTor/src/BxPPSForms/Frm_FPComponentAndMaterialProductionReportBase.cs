/*
 * Builds a report form over production material planning results, with a display-type combo and a
 * day-type combo above a grid that a subclass supplies in myGrid. PreInitialize stores the
 * planning results. AfterLoadCompleted then fills the grid once from the two combos' current
 * values, and each later combo change refills it. Refills are gated by myIsAfterLoadCompleted, so
 * selections made while the form is being built never reach the grid. A Close button closes the
 * form, and closing always leaves the form in ADD_MODE.
 */
using System;
using BxPPSDataSets;
using BxLibCore;
using BxLib;
using SAPbouiCOM;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public abstract class Frm_FPComponentAndMaterialProductionReportBase : BxPPSFormDA
    {
        #region Constants
            
            /// <summary>
            /// Item UIDs of the two combos; ItemEvent_ComboSelect compares incoming item UIDs
            /// against these to decide whether to refill the grid.
            /// </summary>
            public const string UID_DISPLAYTYPE = "CPRDISTY";

            public const string UID_DAYTYPE = "CPRDAYTY";

            public const string UID_ButtonClose = "BXPCLOSE";

        #endregion

        #region Variables

            /// <summary>
            /// Grid
            /// </summary>
            protected Grd_FPComponentAndMaterialProductionReportBase myGrid;

            /// <summary>
            /// Display Type
            /// </summary>
            protected BxLabeledItem myDisplayTypeComboBox;

            /// <summary>
            /// Day Type
            /// </summary>
            protected BxLabeledItem myDayTypeComboBox;

            /// <summary>
            /// Stored by PreInitialize and passed unchanged to every FillGrid call.
            /// </summary>
            protected ProductionMaterialPlanningResults myPlanningResults;

            /// <summary>
            /// Stays false until AfterLoadCompleted has filled the grid once; while it is false,
            /// combo selections are ignored.
            /// </summary>
            protected bool myIsAfterLoadCompleted;

        #endregion

        #region Constructors

            public Frm_FPComponentAndMaterialProductionReportBase(ValmeTor app, string formType, ProductionMaterialPlanningResults planningResults, string caption)
                : base(app, formType, caption, 900, 600, 2, null, planningResults) {
                
            }

        #endregion
        
        #region Methods

            /// <summary>
            /// Subclasses call this first and then assign myGrid; AfterLoadCompleted dereferences
            /// myGrid, so it must be set by then.
            /// </summary>
            public override void InitializeComponent()
            {
                base.InitializeComponent();

                // Initialize Display Type Combo Box
                //
                BxItemBox diBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
                this.InitializeComboBox(diBox, ref myDisplayTypeComboBox, UID_DISPLAYTYPE, BxPPSDataSets.BxPPSDataSet.VVDisplayType.Me, "S");


                // Initialize Day Type Combo Box
                //
                BxItemBox dBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
                this.InitializeComboBox(dBox, ref myDayTypeComboBox, UID_DAYTYPE, BxPPSDataSets.BxPPSDataSet.VVDayType.Me, "PD");


                SBOForm.AutoManaged = false;
                this.AddButton(BxPPSLocalization.L.Close, UID_ButtonClose);
            }

            
            /// <summary>
            /// Creates the combo and selects its default. The default is looked up with psk_ByValue,
            /// so it must match one of the valid values.
            /// </summary>
            private void InitializeComboBox(BxItemBox itemBox, ref BxLabeledItem comboBox, string uid, BxValidValues validValues, string defaultValue) {
                comboBox = itemBox.AddLabeledComboBox(null, uid, 0, BxLinkedObject.None, uid, null, BxDataType.Combo, 50);
                comboBox.ComboNoTranslation = true;
                
                // Valid values are added only when the form was not loaded from an SRF definition,
                // but the default is selected in both cases.
                if (!this.LoadedFromSRF) comboBox.SetValidValues(validValues, false);
                comboBox.ComboBox.Select(defaultValue, BoSearchKey.psk_ByValue);
            }

            #region Init manually

                protected override void PreInitialize(object instanceParam)
                {
                    base.PreInitialize(instanceParam);
                    // A direct cast, so any instanceParam that is not
                    // ProductionMaterialPlanningResults (or null) throws InvalidCastException
                    // here.
                    this.myPlanningResults = (ProductionMaterialPlanningResults)instanceParam;
                }


                /// <summary>
                /// Uses whatever the combos show at this point; on a form built without SRF, those
                /// are the "S" and "PD" defaults chosen in InitializeComboBox.
                /// </summary>
                protected override void AfterLoadCompleted()
                {
                    base.AfterLoadCompleted();
                    
                    // Fill the grid with data
                    //
                    myGrid.FillGrid(this.myPlanningResults, this.myDisplayTypeComboBox.ComboBox.Selected.Value, this.myDayTypeComboBox.ComboBox.Selected.Value);

                    myIsAfterLoadCompleted = true;
                }

            #endregion

            #region Event Handlers

                public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
                {
                    if (myIsAfterLoadCompleted)
                    {
                        // After event
                        //
                        if ((!eventData.BeforeAction) && (bubbleEvent.Value))
                        {
                            if ((eventData.ItemUID == UID_DISPLAYTYPE) || (eventData.ItemUID == UID_DAYTYPE))
                            {
                                // Fill the grid with data
                                //
                                myGrid.FillGrid(this.myPlanningResults, this.myDisplayTypeComboBox.ComboBox.Selected.Value, this.myDayTypeComboBox.ComboBox.Selected.Value);
                            }
                        }
                    }
                }


                public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
                {
                    // Before event
                    //
                    if (eventData.BeforeAction)
                    {
                        // Handled in the before phase only; the after phase of the same press does
                        // nothing here.
                        if (eventData.ItemUID == UID_ButtonClose)
                        {
                            // Close the form
                            //
                            this.Close();
                        }
                    }
                }


                public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
                {
                    // Reset the mode
                    //
                    if (FormMode != BxFormMode.ADD_MODE) FormMode = BxFormMode.ADD_MODE;
                }

            #endregion

        #endregion
    }
}
