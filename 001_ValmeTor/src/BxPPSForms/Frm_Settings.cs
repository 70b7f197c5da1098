/*
 * Builds a configuration settings form with one tab per extension group and checks chosen fields
 * before their values are accepted. InitializeComponent sets the shared myExtendedGroup field
 * before each AddFolder call, and IsEqualGroup compares option definitions against that field.
 * Warehouse, profit center and default time unit entries are checked against the database, and a
 * rejected entry blocks the change. Changing the multi-dimension allocation checkbox sets a flag,
 * and confirming the update afterwards removes SRF files.
 */
using System;
using BxLib;
using BxExtensionModules;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.Engines.ConfigurationManagement;

namespace ValmeTor.BxPPSForms
{
    public class Frm_Settings : TxConfigurationSettingsForm
    {
        /// <summary>
        /// Passed to the base constructor as the form type identifier.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPStg";

        private BxFolderPane myFolderMRP;
        private BxFolderPane myFolderPDC;
        private BxFolderPane myFolderProdOrder;
        private BxFolderPane myFolderMasterData;
        private BxFolderPane myFolderMTO;
        private BxFolderPane myFolderTC;
        private BxFolderPane myFolderFood;

        /// <summary>
        /// Extended group that IsEqualGroup matches against; InitializeComponent reassigns it
        /// before every folder is added.
        /// </summary>
        private BxConfExtGroupEnum myExtendedGroup;

        /// <summary>
        /// True while the MULDIM field differs from the allocation setting currently held by the
        /// configuration service.
        /// </summary>
        private bool myMultiDimAlloc;

        public Frm_Settings(BxApplication app)
            : base(app, FORM_TYPE_CODE, L.BxSettings)
        {

        }

        /// <summary>
        /// Base initialization runs first. Each group assignment must come directly before its
        /// AddFolder call; moving one shifts which options IsEqualGroup accepts for that folder.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            myExtendedGroup = BxConfExtGroupEnum.MRP;
            myFolderMRP = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_MRP, "BXSMRP", 1);
            myExtendedGroup = BxConfExtGroupEnum.PDC;
            myFolderPDC = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_PDC, "BXSPDC", 1);
            myExtendedGroup = BxConfExtGroupEnum.ProductionOrder;
            myFolderProdOrder = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFGProductionOrder, "BXFPROD", 1);
            myExtendedGroup = BxConfExtGroupEnum.MasterData;
            myFolderMasterData = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_MasterData, "BXFMSDT", 1);
            myExtendedGroup = BxConfExtGroupEnum.MTO;
            myFolderMTO = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_MTO, "BXFMTO", 1);
            myExtendedGroup = BxConfExtGroupEnum.ThinClient1;
            myFolderTC = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_THINCLIENT, "BXFTC", 1);
            myExtendedGroup = BxConfExtGroupEnum.ThinClient2;
            myFolderTC = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_THINCLIENT2, "BXFTC2", 1);
            myExtendedGroup = BxConfExtGroupEnum.Food;
            myFolderFood = AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_FOOD, "BXFFP", 1);
            myExtendedGroup = BxConfExtGroupEnum.ScheduledReallocator;
            AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.ScheduledReallocator, "BXFSR", 1);
            myExtendedGroup = BxConfExtGroupEnum.CustomSettings;
            AddFolder(true, TxConfigurationGroupEnum.BxExtensions, myTabStrip, L.CFG_CustomSettings, "BXFCS", 1);
        }

        protected override bool IsEqualGroup(TxConfigurationOptionDef confOptDef)
        {
            // The cast to BxConfOptionDef is reached only when the group is BxExtensions, because
            // && short-circuits.
            return confOptDef.Group == TxConfigurationGroupEnum.BxExtensions &&
                (confOptDef as BxConfOptionDef).ExtendedGroup == myExtendedGroup;
        }

        /// <summary>
        /// Runs the base validation first, then checks fields only in the before-action phase.
        /// Setting bubbleEvent.Value to false rejects the entered value.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == "BOMREJWH")
                {
                    // An empty warehouse code passes without a lookup; a non-empty code must name
                    // an existing warehouse.
                    if (!BxCoreUtility.IsEmpty(GetFieldValue("BOMREJWH")) &&
                        !(App as ValmeTor).BLLModulesManager.GetBLLModule().WarehousesExists(App.DBConnectionParams, GetFieldValue("BOMREJWH")))
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.RejectedWarehouseSetOnBXCoreSettingsFormDo);
                    }
                }
                else if (eventData.ItemUID == "ITMOPWH")
                {
                    if (!BxCoreUtility.IsEmpty(GetFieldValue("ITMOPWH")) &&
                        !(App as ValmeTor).BLLModulesManager.GetBLLModule().WarehousesExists(App.DBConnectionParams, GetFieldValue("ITMOPWH")))
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.DefaultWarehouseForOperationItem);
                    }
                }
                else if (eventData.ItemUID == "DTUOM")
                {
                    String code = GetFieldValue("DTUOM");
                    // A null row means no time unit has this code.
                    BxPPSDataSets.BxPPSDataSet.TimeUnitsRow rwUoM = (App as ValmeTor).BLLModulesManager.GetMasterDataBLLModule().TimeUnitsGetByKey(App.DBConnectionParams, code);
                    if (rwUoM == null)
                    {
                        // Replaces the unknown code with the seconds unit's code. The message then
                        // shows the rejected code together with the seconds unit's name.
                        SetFieldValue("DTUOM", (App as ValmeTor).BLLModulesManager.GetUnitConversionModule().TimeUnits.GetSecondsUnit().Code);
                        App.MessageBox(L.DefaultTimeUoMInvalidFormat(code, (App as ValmeTor).BLLModulesManager.GetUnitConversionModule().TimeUnits.GetSecondsUnit().Name));
                        bubbleEvent.Value = false;
                    }
                }
                else if (eventData.ItemUID == "BXPPSDWH") // Default Production Warehouse for Manual Rejection and Batch PD&CS
                {
                    if (!BxCoreUtility.IsEmpty(GetFieldValue("BXPPSDWH")) &&
                        !(App as ValmeTor).BLLModulesManager.GetBLLModule().WarehousesExists(App.DBConnectionParams, GetFieldValue("BXPPSDWH")))
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.DefaultProductionWarehouseForManRejBatPDCS);
                    }
                }
                else if (eventData.ItemUID == "BXPPSDWB") // Default Base Item Warehouse for Manual Rejection and Batch Production Dates Calculation and Sycronization
                {
                    if (!BxCoreUtility.IsEmpty(GetFieldValue("BXPPSDWB")) &&
                        !(App as ValmeTor).BLLModulesManager.GetBLLModule().WarehousesExists(App.DBConnectionParams, GetFieldValue("BXPPSDWB")))
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.DefaultBaseItemWarehouseForManRejBatPDCSe);
                    }
                }
                else if (eventData.ItemUID == "BXPPSPRC") // Profit Center for Manual Rejection and Batch PD&CS
                {
                    // A null lookup result means no profit center has this code.
                    if (!BxCoreUtility.IsEmpty(GetFieldValue("BXPPSPRC")) &&
                        (App as ValmeTor).BLLModulesManager.GetBLLModule().ProfitCenterGetByCode(App.DBConnectionParams, GetFieldValue("BXPPSPRC")) == null)
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.ProfitCenterForManRejBatPDCSetOnBXCoreS);
                    }
                }
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            // Acts only in the after-action phase, after the base handler has run.
            if (!eventData.BeforeAction)
            {
                if (eventData.FormMode == BxFormMode.Update && eventData.ItemUID == OKButtonID)
                {
                    // Only SRF files are removed, and only when the MULDIM value differed from the
                    // stored setting at its last change.
                    if (myMultiDimAlloc)
                    {
                        (App as ValmeTor).RemoveSRFFilesCore();
                    }
                }
                else if (eventData.ItemUID == "MULDIM")
                {
                    String multiDimAllocStr = GetFieldValue("MULDIM");
                    // For example, if the stored setting is true and the field parses to false,
                    // the flag becomes true; setting the field back to true clears it.
                    myMultiDimAlloc = (BxCoreUtility.BoolParse(multiDimAllocStr) != (App as ValmeTor).ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
                }
            }
        }
    }
}
