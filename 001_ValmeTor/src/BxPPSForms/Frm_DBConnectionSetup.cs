/*
 * Lets the user view and change the SQL database user name and password held by the application's
 * config service. OnLoadCompleted fills the two edit fields from the config. Pressing OK writes
 * both values back and then clears the application's stored SQL user/password connection
 * parameters; Cancel goes to the base form and saves nothing.
 */
namespace ValmeTor.BxPPSForms
{
  public class Frm_DBConnectionSetup : BxLib.BxFormUI
  {
    #region Constants
    public const string FORM_TYPE_CODE = "BXPPSDBCS";
    #endregion

    #region Private/Protected Variables
    protected BxLib.BxLabeledItem myDBUser;
    protected BxLib.BxLabeledItem myDBPassword;
    #endregion

    #region Constructor
    public Frm_DBConnectionSetup(BxLib.BxApplication app) :
      base(app, BxLib.BxFormBorderStyle.fbs_Fixed, FORM_TYPE_CODE, BxPPSLocalization.L.DBConnectionSetup, 300, 100, BxLib.BxFormMode.fm_View, null, null)
    {
    }
    #endregion

    #region Initialization
    public override void InitializeComponent()
    {
      BxLib.BxItemBox typesBox = new BxLib.BxItemBox(App, this,
        new BxLib.BxLayoutConditions(1, false, 5, true));
      myDBUser = typesBox.AddLabeledEditText(BxPPSLocalization.L.SQLDBUsername, "DBUSR", 0u);
      myDBPassword = typesBox.AddLabeledEditText(BxPPSLocalization.L.SQLDBPassword, "DBPASS", 0u);
      AddOKButton();
      AddCancelButton();
      base.InitializeComponent();
    }

    /// <summary>
    /// Occurs after the form is completely loaded.
    /// </summary>
    protected override void OnLoadCompleted()
    {
      // Only view mode is offered: the add, duplicate and find menus are disabled before the
      // settings are loaded.
      EnableAddModeMenu = false;
      EnableDuplicateMenu = false;
      EnableFindModeMenu = false;
      FormMode = BxLib.BxFormMode.fm_View;

      // The fields are filled from the config before base.OnLoadCompleted runs.
      LoadSettings();

      base.OnLoadCompleted();
    }
    #endregion

    /// <summary>
    /// This method is invoked by the <c>BxApplication</c> object when an item is pressed.
    /// The method saves the settings after the OK button is pressed; other items are passed to the base form.
    /// </summary>
    public override void ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
    {
      // OK presses are handled entirely here and never reach the base handler; every other item,
      // Cancel included, is passed on.
      if (eventData.ItemUID == OKButtonID)
      {
        // The before-action phase is ignored, so settings are saved only once the press has
        // completed.
        if (eventData.BeforeAction)
        {
          // Nothing to do
        }
        else
          SaveSettings();
      }
      else
        base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    }

    protected virtual void LoadSettings()
    {
      myDBUser.DataEntryAsEditText.Value = ((ValmeTor) App).ServiceManager.ConfigService.SQLDatabaseUser;
      myDBPassword.DataEntryAsEditText.Value = ((ValmeTor) App).ServiceManager.ConfigService.SQLDatabasePassword;
    }

    /// <summary>
    /// Writes both values first and clears the stored SQL user/password connection parameters only
    /// afterwards, once the new values are already in the config.
    /// </summary>
    protected virtual void SaveSettings()
    {
      ((ValmeTor) App).ServiceManager.ConfigService.SQLDatabaseUser = myDBUser.DataEntryAsEditText.Value;
      ((ValmeTor) App).ServiceManager.ConfigService.SQLDatabasePassword = myDBPassword.DataEntryAsEditText.Value;
      ((ValmeTor) App).ClearDBConnectionParamsSQLUserPass();
    }
  }
}
