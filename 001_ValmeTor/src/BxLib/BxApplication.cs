using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace BxLib
{
    /// <summary>Languages of the company database (the DI API's valid values), used to build the menus.</summary>
    public enum SBODIVVLanguageEnum
    {
        Hebrew = 1,
        English = 3,
        Polish = 5,
        German = 9,
        Italian = 13,
        Hungarian = 14,
        French = 22,
        Spanish = 23,
        Russian = 24,
    }

    /// <summary>
    /// An add-on of the host client: connects to its UI API, builds the add-on's menus under the standard
    /// parents, and hands the host's events to the add-on (menus) and to the framework's forms (items, menus, data).
    /// </summary>
    public abstract partial class BxApplication
    {
        // standard parents of the host's menu bar
        public const string MENU_MODULES = "43520";
        public const string MENU_ADMINISTRATION = "3328";
        public const string MENU_ADMINISTRATION_SETUP = "8448";
        public const string MENU_PRODUCTION = "4352";
        public const string MENU_MRP = "43543";
        public const string MENU_HUMANRESOURCES = "3584";
        public const string MENU_TOOLS = "4864";
        public const string MENU_ADDONS = "43523";
        public const string MENU_MESSAGEBOARD = "BXPPSMSGBRD";

        private readonly bool myDIOnly;
        private SAPbouiCOM.Application mySBOApplication;
        protected BxServiceManager myServiceManager;
        private readonly Dictionary<string, BxFormUI> myForms = new Dictionary<string, BxFormUI>();
        private readonly HashSet<string> myMenuIDs = new HashSet<string>();
        private bool myEventsConnected;
        protected SAPbouiCOM.ProgressBar mySBOProgressBar;
        /// <summary>The progress bar text shows the position and the maximum.</summary>
        protected bool myForceAdvancedProgressBar;
        /// <summary>Connected by BrokerConnect: no client, no menus, no forms.</summary>
        protected bool myBrokerOnly;
        private string myProgressBarText;
        private int myProgressBarPosition;
        private int myProgressBarMaximum;
        private bool myIsProgressbarStopped;

        protected BxApplication()
        {
        }

        protected BxApplication(bool diOnly)
        {
            myDIOnly = diOnly;
        }

        public bool IsDIOnly { get { return myDIOnly; } }

        public SAPbouiCOM.Application SBOApplication { get { return mySBOApplication; } }

        /// <summary>True when the client started the add-on: it passes its connection string as the first argument.</summary>
        public bool IsStartedBySBO
        {
            get { return Environment.GetCommandLineArgs().Length > 1; }
        }

        protected virtual string AddOnIdentifier { get { return GetType().Name; } }
        public virtual string AddOnID { get { return AddOnIdentifier; } }
        public virtual string ShortAddonName { get { return AddOnIdentifier; } }
        public virtual string ShortAddonNameNonTranslated { get { return AddOnIdentifier; } }
        public virtual string LongAddonName { get { return AddOnIdentifier; } }
        protected virtual string HelpBaseFileName { get { return AddOnIdentifier; } }

        public virtual string LogFilePrefix
        {
            get { return AddOnIdentifier; }
        }

        /// <summary>Empty shows a message box to the user; a button number ("1".."3") answers every message box with that button (unattended runs).</summary>
        public string AutoClickMessageBoxButton { get; set; }

        /// <summary>False while the add-on itself drives the host: its events are then not handled.</summary>
        public bool EnableEvents { get; set; } = true;
        public bool EnableItemEvents { get; set; } = true;

        public bool LogBubbleEventChanges { get; set; }

        /// <summary>The last item clicked on any form of the client (before the client acted on it).</summary>
        public BxItemEvent LastItemClicked { get; private set; }

        // ---- start --------------------------------------------------------------

        public virtual void Connect(SAPbouiCOM.Application sboApplication)
        {
            mySBOApplication = sboApplication;
            try
            {
                SAPbobsCOM.Company company = mySBOApplication.Company.GetDICompany() as SAPbobsCOM.Company;
                DoNotStartAddOn = company == null || !company.Connected;
            }
            catch (Exception ex)
            {
                DebugWriteLine(ex.ToString());
                DoNotStartAddOn = true;
            }
            myServiceManager = CreateServiceManager();
            OnServiceManagerCreated();
            if (!DoNotStartAddOn)
                OnDatabaseSetupOrUpgradeIfNeeded();
            myEventDelayer = new BxEventDelayer(this);   // on the add-on's UI thread, whose loop replays the events
            SetupEventHandlers();
            ConstructMenus(Language);
            OnApplicationConnected();
        }

        private System.Globalization.CultureInfo myCulture;

        /// <summary>Gives the calling thread (a worker the add-on started) the culture of the add-on, so that texts and numbers come out as on the client.</summary>
        public void ChangeCultureInfo()
        {
            if (myCulture == null)
                myCulture = CultureOfLanguage(Language);
            System.Threading.Thread.CurrentThread.CurrentCulture = myCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = myCulture;
        }

        private static System.Globalization.CultureInfo CultureOfLanguage(SBODIVVLanguageEnum language)
        {
            switch (language)
            {
                case SBODIVVLanguageEnum.Hebrew: return System.Globalization.CultureInfo.GetCultureInfo("he-IL");
                case SBODIVVLanguageEnum.Polish: return System.Globalization.CultureInfo.GetCultureInfo("pl-PL");
                case SBODIVVLanguageEnum.German: return System.Globalization.CultureInfo.GetCultureInfo("de-DE");
                case SBODIVVLanguageEnum.Italian: return System.Globalization.CultureInfo.GetCultureInfo("it-IT");
                case SBODIVVLanguageEnum.Hungarian: return System.Globalization.CultureInfo.GetCultureInfo("hu-HU");
                case SBODIVVLanguageEnum.French: return System.Globalization.CultureInfo.GetCultureInfo("fr-FR");
                case SBODIVVLanguageEnum.Spanish: return System.Globalization.CultureInfo.GetCultureInfo("es-ES");
                case SBODIVVLanguageEnum.Russian: return System.Globalization.CultureInfo.GetCultureInfo("ru-RU");
                default: return System.Globalization.CultureInfo.GetCultureInfo("en-US");
            }
        }

        public SBODIVVLanguageEnum Language
        {
            get
            {
                if (mySBOApplication == null)
                    return SBODIVVLanguageEnum.English;
                int language = (int)mySBOApplication.Language;
                return Enum.IsDefined(typeof(SBODIVVLanguageEnum), language) ? (SBODIVVLanguageEnum)language : SBODIVVLanguageEnum.English;
            }
        }

        public BxServiceManager ServiceManager { get { return myServiceManager; } }

        private BxIDIApplication myDIApplication;

        /// <summary>The data-side application that the services are given.</summary>
        public virtual BxIDIApplication DIApplication
        {
            get
            {
                if (myDIApplication == null)
                    myDIApplication = new BxDIApplication(this);
                return myDIApplication;
            }
        }

        private BxDALInterfaces.BxDBConnectionParams myDBConnectionParams;

        /// <summary>The company database: the one the client's company is connected to, or the one in the client's settings when the add-on runs without a client.</summary>
        public BxDALInterfaces.BxDBConnectionParams DBConnectionParams
        {
            get
            {
                if (myDBConnectionParams == null)
                    myDBConnectionParams = mySBOApplication != null
                        ? BxDALInterfaces.BxDBConnectionParams.FromCompany((SAPbobsCOM.Company)mySBOApplication.Company.GetDICompany())
                        : BxDALInterfaces.BxDBConnectionParams.FromSettings();
                return myDBConnectionParams;
            }
        }

        /// <summary>True once the database connection parameters have been taken from the client.</summary>
        public virtual bool DBConnectionParamsInitialized
        {
            get { return myDBConnectionParams != null; }
        }

        private BxDALforSBODIAPI.BxSBODICompany myDICompany;

        /// <summary>The DI API company: the client's (it lives in the client), or one connected in this process when there is no client (broker).</summary>
        public BxDALforSBODIAPI.BxSBODICompany DICompany
        {
            get
            {
                if (myDICompany == null)
                {
                    SAPbobsCOM.Company company;
                    if (mySBOApplication != null)
                        company = (SAPbobsCOM.Company)mySBOApplication.Company.GetDICompany();
                    else
                    {
                        company = new SAPbobsCOM.Company();
                        if (company.Connect() != 0)
                            throw new InvalidOperationException(company.GetLastErrorDescription());
                    }
                    myDICompany = new BxDALforSBODIAPI.BxSBODICompany(company);
                }
                return myDICompany;
            }
        }

        /// <summary>Forgets the connection parameters (after the SQL user or password changed); they are taken again on next use.</summary>
        public void ClearDBConnectionParamsSQLUserPass()
        {
            myDBConnectionParams = null;
        }

        /// <summary>Connects without a client: only the database and the services (a broker process).</summary>
        public void BrokerConnect(BxDALInterfaces.BxDBConnectionParams session)
        {
            myDBConnectionParams = session;
            myServiceManager = CreateServiceManager();
            OnServiceManagerCreated();
        }

        protected virtual BxServiceManager CreateServiceManager()
        {
            return new BxServiceManager(this);
        }

        public virtual void OnServiceManagerCreated()
        {
        }

        public virtual void ConstructMenus(SBODIVVLanguageEnum language)
        {
        }

        public virtual void OnApplicationConnected()
        {
        }

        /// <summary>Hands the customized translations of the translation-customization table to the string tables (the add-on overrides it).</summary>
        public virtual void LoadAllCustomizedTranslationCustomizations()
        {
        }

        protected virtual void OnShutDown()
        {
        }

        protected virtual void OnCompanyChanged()
        {
        }

        protected virtual void OnLanguageChanged()
        {
        }

        /// <summary>Raised when the add-on has to end (the client shuts down or changes company); Program's message loop ends on it.</summary>
        public event EventHandler Exiting;

        public void Exit()
        {
            StopEventHandlers();
            OnShutDown();
            if (Exiting != null)
                Exiting(this, EventArgs.Empty);
        }

        // ---- forms --------------------------------------------------------------

        /// <summary>Called by a framework form once its host form exists: the host's events for it reach the form from now on.</summary>
        public void RegisterForm(BxFormUI form)
        {
            lock (myForms)
                myForms[form.UniqueID] = form;
        }

        public void UnregisterForm(BxFormUI form)
        {
            lock (myForms)
            {
                BxFormUI registered;
                if (myForms.TryGetValue(form.UniqueID, out registered) && registered == form)
                    myForms.Remove(form.UniqueID);
                BxFormUI.RemoveRightClickMenus(this);
                // a form that held others while it was open (DisableForServerForm) lets them go
                foreach (BxFormUI client in myForms.Values)
                    client.EnableAfterServerForm(form);
            }
        }

        public BxFormUI GetBxFormByID(string formUID)
        {
            BxFormUI form;
            lock (myForms)
                myForms.TryGetValue(formUID ?? "", out form);
            return form;
        }

        /// <summary>The framework form that is active on the host, or null when the active form is none of ours.</summary>
        public BxFormUI GetActiveForm()
        {
            SAPbouiCOM.Form active = mySBOApplication == null ? null : mySBOApplication.Forms.ActiveForm;
            return active == null ? null : GetBxFormByID(active.UniqueID);
        }

        /// <summary>The host form of the type opened last (a system form as well as one of ours), or null.</summary>
        public SAPbouiCOM.Form FindLastFormForTypeID(string typeID)
        {
            SAPbouiCOM.Form last = null;
            if (mySBOApplication != null)
                foreach (SAPbouiCOM.Form form in mySBOApplication.Forms)
                    if (form.TypeEx == typeID)
                        last = form;
            return last;
        }

        public BxFormUI GetBxFormUIByFormTypeEx(string formTypeEx)
        {
            BxFormUI last = null;
            lock (myForms)
            {
                foreach (BxFormUI form in myForms.Values)
                    if (form.SBOForm != null && form.SBOForm.TypeEx == formTypeEx)
                        last = form;
            }
            return last;
        }

        // ---- events -------------------------------------------------------------

        protected virtual void SetupEventHandlers()
        {
            if (myEventsConnected || mySBOApplication == null)
                return;
            mySBOApplication.ItemEvent += SBOApplication_ItemEvent;
            mySBOApplication.MenuEvent += SBOApplication_MenuEvent;
            mySBOApplication.FormDataEvent += SBOApplication_FormDataEvent;
            mySBOApplication.ProgressBarEvent += SBOApplication_ProgressBarEvent;
            mySBOApplication.AppEvent += SBOApplication_AppEvent;
            mySBOApplication.RightClickEvent += SBOApplication_RightClickEvent;
            myEventsConnected = true;
        }

        protected virtual void StopEventHandlers()
        {
            if (!myEventsConnected)
                return;
            mySBOApplication.ItemEvent -= SBOApplication_ItemEvent;
            mySBOApplication.MenuEvent -= SBOApplication_MenuEvent;
            mySBOApplication.FormDataEvent -= SBOApplication_FormDataEvent;
            mySBOApplication.ProgressBarEvent -= SBOApplication_ProgressBarEvent;
            mySBOApplication.AppEvent -= SBOApplication_AppEvent;
            mySBOApplication.RightClickEvent -= SBOApplication_RightClickEvent;
            myEventsConnected = false;
        }

        private void SBOApplication_ItemEvent(string FormUID, ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!EnableEvents || !EnableItemEvents)
                return;
            BxBubbleEvent bubbleEvent = new BxBubbleEvent();
            try
            {
                if (BXSRFTools.BXMessageBoard.IsMessageDelivery(FormUID, pVal))
                {
                    MessageBoardEventHandler();
                    return;
                }
                BxItemEvent eventData = pVal is SAPbouiCOM.IChooseFromListEvent ? new BxChooseFromListEvent(pVal, ((SAPbouiCOM.IChooseFromListEvent)pVal).SelectedObjects) : new BxItemEvent(pVal);
                if (TraceItemEvents)
                    DebugWriteLine("ItemEvent " + pVal.EventType + (pVal.BeforeAction ? " before " : " after ") + FormUID + "/" + pVal.ItemUID + " row " + pVal.Row);
                if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_CLICK && pVal.BeforeAction)
                    LastItemClicked = eventData;
                BxFormUI form = GetBxFormByID(FormUID);
                if (form == null && pVal.EventType == SAPbouiCOM.BoEventTypes.et_FORM_LOAD && !pVal.BeforeAction)
                {
                    OnFormLoadEvent(mySBOApplication.Forms.Item(FormUID), ref eventData, bubbleEvent);
                    // the form the add-on wrapped the host's form in gets the load too (FormEvent_FormLoad)
                    form = GetBxFormByID(FormUID);
                    if (form != null && bubbleEvent.Value)
                        form.ItemEventHandler(eventData, bubbleEvent);
                }
                else if (form != null)
                    form.ItemEventHandler(eventData, bubbleEvent);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            BubbleEvent = bubbleEvent.Value;
        }

        private void SBOApplication_MenuEvent(ref SAPbouiCOM.MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!EnableEvents)
                return;
            BxBubbleEvent bubbleEvent = new BxBubbleEvent();
            try
            {
                BxMenuEvent menuEvent = new BxMenuEvent(pVal);
                MenuEventHandler(menuEvent, bubbleEvent);
                // the form menus (find, add, navigation, rows...) go to the active framework form, whatever the add-on's handler returned on
                BxFormUI form = IsThisApplicationsMenu(pVal.MenuUID) ? null : GetActiveForm();
                if (form != null)
                    form.MenuEventHandler(menuEvent, bubbleEvent);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            BubbleEvent = bubbleEvent.Value;
        }

        private void SBOApplication_RightClickEvent(ref SAPbouiCOM.ContextMenuInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!EnableEvents)
                return;
            BxBubbleEvent bubbleEvent = new BxBubbleEvent();
            try
            {
                if (eventInfo.BeforeAction)
                    BxFormUI.RemoveRightClickMenus(this);
                BxFormUI form = GetBxFormByID(eventInfo.FormUID);
                if (form != null)
                    form.RightClickEventHandler(eventInfo, bubbleEvent);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            BubbleEvent = bubbleEvent.Value;
        }

        private void SBOApplication_FormDataEvent(ref SAPbouiCOM.BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!EnableEvents)
                return;
            BxBubbleEvent bubbleEvent = new BxBubbleEvent();
            try
            {
                BxFormUI form = GetBxFormByID(BusinessObjectInfo.FormUID);
                if (form != null)
                    form.FormDataEventHandler(new BxBusinessObjectInfo(BusinessObjectInfo), bubbleEvent);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            BubbleEvent = bubbleEvent.Value;
        }

        private void SBOApplication_ProgressBarEvent(ref SAPbouiCOM.ProgressBarEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (pVal.EventType == SAPbouiCOM.BoProgressBarEventTypes.pbet_ProgressBarStopped && !pVal.BeforeAction)
                myIsProgressbarStopped = true;
            if (!DontValidateActiveTransactionExistanceDuringProgressBarEvent && myDICompany != null && myDICompany.InTransaction)
                DebugWriteLine("Progress bar event " + pVal.EventType + " while a DI API transaction is open");
        }

        private void SBOApplication_AppEvent(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                switch (EventType)
                {
                    case SAPbouiCOM.BoAppEventTypes.aet_LanguageChanged:
                        OnLanguageChanged();
                        break;
                    case SAPbouiCOM.BoAppEventTypes.aet_CompanyChanged:
                        OnCompanyChanged();
                        Exit();
                        break;
                    case SAPbouiCOM.BoAppEventTypes.aet_ShutDown:
                    case SAPbouiCOM.BoAppEventTypes.aet_ServerTerminition:
                        Exit();
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The add-on's menu handler (overridden by the add-on; it calls this base last).
        /// The base opens the message board for its menu; the form menus go to the active form after this handler.
        /// </summary>
        protected virtual void MenuEventHandler(BxMenuEvent pVal, BxBubbleEvent bubbleEvent)
        {
            if (!pVal.BeforeAction && pVal.MenuUID == MENU_MESSAGEBOARD)
                MessageBoard.Form.Select();
        }

        /// <summary>A host form that is not the framework's has been loaded: the add-on may wrap it (system forms it extends).</summary>
        protected virtual void OnFormLoadEvent(SAPbouiCOM.Form form, ref BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
        }

        private BXSRFTools.BXMessageBoard myMessageBoard;

        /// <summary>The client's message board (shared with the client's other add-ons).</summary>
        public BXSRFTools.BXMessageBoard MessageBoard
        {
            get
            {
                if (myMessageBoard == null && mySBOApplication != null)
                    myMessageBoard = new BXSRFTools.BXMessageBoard(mySBOApplication);
                return myMessageBoard;
            }
        }

        /// <summary>A message is on the message board (for any add-on: the handler reads it with MessageBoard.GetMessage and checks its destination).</summary>
        public virtual void MessageBoardEventHandler()
        {
        }

        /// <summary>An element was dropped on one of the add-on's drag-and-relate entries.</summary>
        public virtual void OnDragAndRelateEvent(string darID, BxEventData droppedElement)
        {
        }

        public virtual void HandleException(Exception ex)
        {
            DebugWriteLine(ex.ToString());
            // the inner exceptions' messages follow the outer one (as the first commit's handlers join them)
            string message = ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                message = message + ", " + inner.Message;
            ShowErrorText(message);
            if (EnableShowExceptionWindow)
                MessageBox(message);
        }

        // ---- menus --------------------------------------------------------------

        public BxMenuItem ModulesMenu { get { return GetMenuItem(MENU_MODULES); } }
        public BxMenuItem ProductionMenu { get { return GetStandardMenu(MENU_PRODUCTION, "Production"); } }
        public BxMenuItem MRPMenu { get { return GetStandardMenu(MENU_MRP, "MRP"); } }
        public BxMenuItem HumanResourcesMenu { get { return GetStandardMenu(MENU_HUMANRESOURCES, "Human Resources"); } }
        public BxMenuItem ToolsMenu { get { return GetMenuItem(MENU_TOOLS); } }
        public BxMenuItem AddOnsMenu { get { return GetStandardMenu(MENU_ADDONS, "Add-Ons"); } }
        public BxMenuItem SetupMenu { get { return GetMenuItem(MENU_ADMINISTRATION_SETUP); } }

        /// <summary>A standard module popup; a client that lacks it gets it under Modules.</summary>
        private BxMenuItem GetStandardMenu(string uid, string title)
        {
            BxMenuItem menu = GetMenuItem(uid);
            if (menu == null && ModulesMenu != null)
                menu = AppendMenu(ModulesMenu, uid, title, BxMenuType.PopUp);
            return menu;
        }

        public BxMenuItem GetMenuItem(string uid)
        {
            if (!MenuExists(uid))
                return null;
            return new BxMenuItem(mySBOApplication.Menus.Item(uid));
        }

        public bool MenuExists(string uid)
        {
            return mySBOApplication != null && mySBOApplication.Menus.Exists(uid);
        }

        /// <summary>Adds an entry at the end of the parent's popup (or returns it if it is already there).</summary>
        public BxMenuItem AppendMenu(BxMenuItem parent, string uid, string title, BxMenuType type)
        {
            return AddMenu(parent, uid, title, type, -1);
        }

        public BxMenuItem AddMenu(BxMenuItem parent, string uid, string title, BxMenuType type, int position)
        {
            return AddMenu(parent, uid, title, type, position, null);
        }

        public BxMenuItem AddMenu(BxMenuItem parent, string uid, string title, BxMenuType type, int position, string imagePath)
        {
            myMenuIDs.Add(uid);
            if (MenuExists(uid))
                return GetMenuItem(uid);
            if (parent == null)
                throw new ArgumentNullException("parent", "No parent menu for " + uid);
            SAPbouiCOM.MenuCreationParams creation = (SAPbouiCOM.MenuCreationParams)mySBOApplication.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
            creation.UniqueID = uid;
            creation.String = title;
            creation.Type = type == BxMenuType.PopUp ? SAPbouiCOM.BoMenuType.mt_POPUP : type == BxMenuType.Separator ? SAPbouiCOM.BoMenuType.mt_SEPERATOR : SAPbouiCOM.BoMenuType.mt_STRING;
            creation.Position = position;
            creation.Enabled = true;
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                creation.Image = imagePath;
            return new BxMenuItem(parent.SBOMenuItem.SubMenus.AddEx(creation));
        }

        /// <summary>True for the menu entries this add-on created.</summary>
        public bool IsThisApplicationsMenu(string menuID)
        {
            return myMenuIDs.Contains(menuID);
        }

        public void ActivateMenuItem(string menuID)
        {
            mySBOApplication.ActivateMenuItem(menuID);
        }

        // ---- status texts and message boxes ------------------------------------

        public void ShowErrorText(string text)
        {
            SetStatusText(text, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
        }

        public void ShowBlueText(string text)
        {
            SetStatusText(text, SAPbouiCOM.BoStatusBarMessageType.smt_None);
        }

        public void ShowGreenText(string text)
        {
            SetStatusText(text, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
        }

        private void SetStatusText(string text, SAPbouiCOM.BoStatusBarMessageType type)
        {
            DebugWriteLine(type + ": " + text);
            if (mySBOApplication != null)
                mySBOApplication.StatusBar.SetText(text, SAPbouiCOM.BoMessageTime.bmt_Short, type);
        }

        public int MessageBox(string text)
        {
            return MessageBox(text, 1, "Ok", "", "");
        }

        public int MessageBox(string text, int defaultButton, string button1, string button2)
        {
            return MessageBox(text, defaultButton, button1, button2, "");
        }

        /// <summary>Shows a message box on the client; returns the number of the button pressed.</summary>
        public int MessageBox(string text, int defaultButton, string button1, string button2, string button3)
        {
            DebugWriteLine("MessageBox: " + text);
            int autoButton = BxLibCore.BxCoreUtility.IntParse(AutoClickMessageBoxButton);
            if (autoButton > 0 || mySBOApplication == null)
                return autoButton > 0 ? autoButton : defaultButton;
            return mySBOApplication.MessageBox(text, defaultButton, button1, button2, button3);
        }

        // ---- progress bar -------------------------------------------------------

        public void StartProgressBar(string text, int maximum)
        {
            StartProgressBar(text, maximum, true);
        }

        public void StartProgressBar(string text, int maximum, bool cancellable)
        {
            StopProgressBar();
            myIsProgressbarStopped = false;
            myProgressBarPosition = 0;
            myProgressBarMaximum = maximum;
            myProgressBarText = text;
            if (mySBOApplication != null)
                mySBOProgressBar = mySBOApplication.StatusBar.CreateProgressBar(ProgressBarDisplayText, Math.Max(maximum, 1), cancellable);
        }

        /// <summary>The text shown: with the advanced progress bar, followed by "position / maximum".</summary>
        private string ProgressBarDisplayText
        {
            get { return myForceAdvancedProgressBar ? myProgressBarText + " (" + myProgressBarPosition + " / " + myProgressBarMaximum + ")" : myProgressBarText; }
        }

        public void IncrementProgressBar()
        {
            IncrementProgressBar(1);
        }

        public void IncrementProgressBar(int amount)
        {
            myProgressBarPosition = Math.Min(myProgressBarPosition + amount, Math.Max(myProgressBarMaximum, myProgressBarPosition));
            if (mySBOProgressBar != null)
            {
                mySBOProgressBar.Value = Math.Min(myProgressBarPosition, mySBOProgressBar.Maximum);
                if (myForceAdvancedProgressBar)
                    mySBOProgressBar.Text = ProgressBarDisplayText;
            }
        }

        public void ProgressBarSetText(string text)
        {
            myProgressBarText = text;
            if (mySBOProgressBar != null)
                mySBOProgressBar.Text = ProgressBarDisplayText;
        }

        public void ShowProgressbarText(string text)
        {
            if (mySBOProgressBar != null)
                ProgressBarSetText(text);
            else
                ShowBlueText(text);
        }

        public int ProgressBarCurrentPosition { get { return myProgressBarPosition; } }

        /// <summary>Set by jobs that keep a DI API transaction open while they show a progress bar on purpose.</summary>
        public bool DontValidateActiveTransactionExistanceDuringProgressBarEvent { get; set; }

        /// <summary>True when the user stopped the running progress bar.</summary>
        public bool IsProgressbarStopped { get { return myIsProgressbarStopped; } }

        public void StopProgressBar()
        {
            if (mySBOProgressBar == null)
                return;
            try
            {
                mySBOProgressBar.Stop();
            }
            finally
            {
                if (Marshal.IsComObject(mySBOProgressBar))
                    Marshal.ReleaseComObject(mySBOProgressBar);
                mySBOProgressBar = null;
            }
        }

        public void StartVariableProgressBar(string text, int maximum)
        {
            StartProgressBar(text, maximum, true);
        }

        public void UpdateVariableProgressBar(int position)
        {
            IncrementProgressBar(position - myProgressBarPosition);
        }

        /// <summary>A bar whose maximum grows while the work runs: sets the maximum, then the position.</summary>
        public void UpdateVariableProgressBar(int position, int maximum)
        {
            myProgressBarMaximum = maximum;
            if (mySBOProgressBar != null)
                mySBOProgressBar.Maximum = maximum;
            UpdateVariableProgressBar(position);
        }

        public void UpdateVariableProgressBar(int position, string text)
        {
            UpdateVariableProgressBar(position);
            ProgressBarSetText(text);
        }

        public void StopVariableProgressBar()
        {
            StopProgressBar();
        }

        // ---- misc ---------------------------------------------------------------

        /// <summary>A form width for the client's desktop: the preferred width, but not wider than the desktop and not below the minimum.</summary>
        public int CalculateFormWidth(int minimum, int preferred)
        {
            int desktop = mySBOApplication == null ? preferred : mySBOApplication.Desktop.Width - 20;
            return Math.Max(minimum, Math.Min(preferred, desktop));
        }

        public int CalculateFormHeight(int preferred)
        {
            int desktop = mySBOApplication == null ? preferred : mySBOApplication.Desktop.Height - 100;
            return Math.Max(100, Math.Min(preferred, desktop));
        }

        /// <summary>Opens a system form through its menu and returns it (the active form of the given type afterwards).</summary>
        public SAPbouiCOM.Form OpenSBOForm(string menuID, string formType)
        {
            ActivateMenuItem(menuID);
            SAPbouiCOM.Form form = mySBOApplication.Forms.ActiveForm;
            if (form == null || form.TypeEx != formType)
                throw new InvalidOperationException("Menu " + menuID + " did not open a form of type " + formType);
            return form;
        }


        public bool DisableUIEvents
        {
            get { return !EnableEvents; }
            set { EnableEvents = !value; }
        }

        /// <summary>The file's bytes, or null when there is no such file.</summary>
        public static byte[] LoadBinaryFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return File.ReadAllBytes(path);
        }

        /// <summary>When the client last answered; long jobs refresh it so that a watchdog sees they are alive.</summary>
        public DateTime LastSBOLiveTime { get; private set; }

        public void RefreshLastSBOLiveTime()
        {
            LastSBOLiveTime = DateTime.Now;
        }

        public virtual DateTime GetDateTimeNow()
        {
            return DateTime.Now;
        }

        public void DebugWriteLine(string text)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + LogFilePrefix + ": " + text);
        }
    }
}
