using System.Collections.Generic;
using static TxDataSets.TxDataSet;

namespace BxLib
{
    /// <summary>
    /// The settings form of an add-on: a folder for each standard group of options (a derived form
    /// adds its own), one field per option (its UID is the option's code), filled from the
    /// configuration service; OK in update mode stores every field whose value changed.
    /// </summary>
    public class TxConfigurationSettingsForm : BxFormUI
    {
        protected BxTabStrip myTabStrip;
        private TxConfigurationGroupEnum myGroup;
        private readonly List<TxConfigurationOptionDef> myShownOptions = new List<TxConfigurationOptionDef>();

        public TxConfigurationSettingsForm(BxApplication app, string typeID, string caption)
            : base(app, BxFormBorderStyle.fbs_Sizable, typeID, caption, 640, 520, 1, null, null)
        {
        }

        protected TxConfigService ConfigService
        {
            get { return App.ServiceManager.ConfigService; }
        }

        public override void InitializeComponent()
        {
            myTabStrip = new BxTabStrip(App, this, new BxLayoutConditions(1, true, 5, true));
            AddFolder(false, TxConfigurationGroupEnum.GlobalBxSettings, myTabStrip, "General", "TXFGEN", 1);
            AddFolder(false, TxConfigurationGroupEnum.GeneralProductionSchedulingSettings, myTabStrip, "Scheduling", "TXFSCH", 1);
            AddFolder(false, TxConfigurationGroupEnum.PDCSettings, myTabStrip, "PDC", "TXFPDC", 1);
            AddFolder(false, TxConfigurationGroupEnum.Other, myTabStrip, "Other", "TXFOTH", 1);
            AddOKButton();
            AddCancelButton();
            base.InitializeComponent();
        }

        /// <summary>Whether the option belongs on the folder being added (its group, by default).</summary>
        protected virtual bool IsEqualGroup(TxConfigurationOptionDef confOptDef)
        {
            return confOptDef.Group == myGroup;
        }

        /// <summary>
        /// Adds a folder with a field for each option of the group; with extended, the options are
        /// those IsEqualGroup accepts (a derived form narrows its own folders there).
        /// </summary>
        protected BxFolderPane AddFolder(bool extended, TxConfigurationGroupEnum group, BxTabStrip tabStrip, string caption, string uid, int boxStacks)
        {
            BxFolderPane pane = tabStrip.AddFolder(caption, uid, boxStacks);
            myGroup = group;
            BxItemBox box = new BxItemBox(App, pane, new BxLayoutConditions(1, true, 5, true));
            foreach (TxConfigurationOptionDef def in ConfigService.ConfigurationOptionDefs)
            {
                if (extended ? !IsEqualGroup(def) : def.Group != group)
                    continue;
                BxLabeledItem item;
                if (def.ValueType == VVConfigurationValueTypesEnum.BooleanYN)
                    item = box.AddLabeledCheckbox(def.Name, def.Code, def.Code);
                else if (def.ValidValues != null)
                    item = box.AddLabeledComboBox(def.Name, def.Code, 0u, def.ValidValues);
                else
                    item = box.AddLabeledEditText(def.Name, def.Code);
                item.ValueAsString = ConfigService.GetSettingString(def);
                item.Enable = !def.ReadOnly;
                myShownOptions.Add(def);
            }
            return pane;
        }

        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            foreach (TxConfigurationOptionDef def in myShownOptions)
            {
                string value = GetFieldValue(def.Code) ?? "";
                if (!def.ReadOnly && value != ConfigService.GetSettingString(def))
                    ConfigService.SetSettingString(def, value);
            }
        }
    }
}
