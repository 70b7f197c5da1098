// Stand-in for the SAP Business One UI API (SAPbouiCOM): the application object as it lives in
// the host stand-in (stubs/SAPBusinessOne). It holds forms, menus and the company, raises the
// events to every connected subscriber and honours their BubbleEvent answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting;

namespace SAPbouiCOM.Host
{
    public class ApplicationHost : HostObject
    {
        public readonly StandInSettings Settings;
        public readonly FormsHost Forms;
        public readonly MenusHost Menus;
        public readonly CompanyHost Company;
        public readonly DesktopHost Desktop;
        public readonly StatusBarHost StatusBar;
        public BoLanguages Language = BoLanguages.ln_English;
        public bool MetadataAutoRefresh = true;

        // What the host program plugs in (all run in the host's process).
        /// <summary>Creates a connected DI API company for Company.GetDICompany.</summary>
        public Func<object> DICompanyFactory;
        /// <summary>Runs a query on the company database (SQL, named parameters) for data tables and DB data sources.</summary>
        public Func<string, IDictionary<string, object>, System.Data.DataTable> QueryRunner;
        /// <summary>The host's own action for a menu entry (opening a system form...); runs between the before and after MenuEvent.</summary>
        public Action<string> MenuAction;
        /// <summary>Opens a system form for Application.OpenForm (form type, object type, key).</summary>
        public Func<BoFormObjectEnum, string, string, Form> FormOpener;
        /// <summary>Stores a new document from a system form in add mode (button "1"); returns its key, throws when refused.</summary>
        public Func<FormHost, string> DataAdder;
        /// <summary>Empties a system form for the next record once an added one is stored and the add-ons heard of it.</summary>
        public Action<FormHost> NewRecord;
        /// <summary>Empties a system form (no add mode defaults) as it switches to find mode, by menu or by its Mode property.</summary>
        public Action<FormHost> FindModeEntered;
        /// <summary>Stores the changes of the record a system form shows (update mode, button "1"); returns its key, throws when refused.</summary>
        public Func<FormHost, string> DataUpdater;
        /// <summary>Loads the record matching the values typed into a system form in find mode (button "1").</summary>
        public Action<FormHost> DataFinder;
        /// <summary>A system form's own action for button "1" in OK mode (null: the form closes).</summary>
        public Func<FormHost, Action> OkButtonAction;
        /// <summary>Creates an ActiveX item's object from its ProgID.</summary>
        public Func<string, object> ActiveXFactory;
        /// <summary>When set, answers Application.MessageBox instead of the box form (1-based button), e.g. in a test without a host.</summary>
        public Func<string, int, string[], int> MessageBoxHandler;
        /// <summary>Host-side behaviour that follows an item event (after action), e.g. the main menu form.</summary>
        public event Action<FormHost, ItemEventData> AfterItemEvent;
        /// <summary>The client's own reaction to an item's change, before the after event reaches the add-ons (e.g. a typed product loads its BoM).</summary>
        public event Action<FormHost, ItemEventData> ClientItemAction;
        /// <summary>Host-side log of what happens (the console prints it).</summary>
        public event Action<string> Trace;

        private readonly List<IEventSink> mySinks = new List<IEventSink>();

        public ApplicationHost(StandInSettings settings)
        {
            Settings = settings;
            Forms = new FormsHost(this);
            Menus = new MenusHost(this, null);
            Company = new CompanyHost(this);
            Desktop = new DesktopHost();
            StatusBar = new StatusBarHost(this);
        }

        internal void Log(string text) { Trace?.Invoke(text); }

        // ---- connection ----
        public void CheckConnectionString(string connectionString)
        {
            // The connection string is compared as it is, never decoded.
            if (connectionString != Settings.ConnectionString)
                throw Err.Make("Connection - Could not find SBO that match the connection string [66000-85]");
        }

        public void AddSink(IEventSink sink) { lock (mySinks) mySinks.Add(sink); Log("UI API client connected"); }
        /// <summary>Sinks are proxies into other processes: compared by reference only (Equals would call a dead process).</summary>
        public void RemoveSink(IEventSink sink) { lock (mySinks) mySinks.RemoveAll(x => ReferenceEquals(x, sink)); }
        public int ConnectedClients { get { lock (mySinks) return mySinks.Count; } }

        /// <summary>Calls every subscriber; a subscriber that is gone is dropped.</summary>
        private bool Dispatch(Func<IEventSink, bool> call)
        {
            IEventSink[] sinks;
            lock (mySinks) sinks = mySinks.ToArray();
            bool bubble = true;
            foreach (IEventSink s in sinks)
            {
                try
                {
                    if (!call(s)) bubble = false;
                }
                catch (Exception e) when (e is RemotingException || e is SocketException || e is System.IO.IOException)
                {
                    RemoveSink(s);
                    Log("UI API client gone: " + e.Message);
                }
                catch (Exception e)
                {
                    Log("UI API event not delivered: " + e.Message);
                }
            }
            return bubble;
        }

        /// <summary>The client's own reaction to a change that raises no event (a value written by code).</summary>
        internal void ClientReact(FormHost form, ItemEventData e) { ClientItemAction?.Invoke(form, e); }

        public bool RaiseItemEvent(FormHost form, ItemEventData e)
        {
            if (!e.BeforeAction) ClientItemAction?.Invoke(form, e);
            bool bubble = Dispatch(s => s.OnItemEvent(e.FormUID, e));
            if (!e.BeforeAction) AfterItemEvent?.Invoke(form, e);
            return bubble;
        }
        public bool RaiseMenuEvent(MenuEventData e) { return Dispatch(s => s.OnMenuEvent(e)); }
        public bool RaiseFormDataEvent(BusinessObjectInfoData e) { return Dispatch(s => s.OnFormDataEvent(e)); }
        public bool RaiseRightClickEvent(ContextMenuInfoData e) { return Dispatch(s => s.OnRightClickEvent(e)); }
        public bool RaiseProgressBarEvent(ProgressBarEventData e) { return Dispatch(s => s.OnProgressBarEvent(e)); }
        public void RaiseAppEvent(BoAppEventTypes e) { Dispatch(s => { s.OnAppEvent(e); return true; }); }
        internal void RaiseStatusBarEvent(string text, BoStatusBarMessageType type) { Dispatch(s => { s.OnStatusBarEvent(text, type); return true; }); }

        // ---- application methods (Application forwards here) ----
        /// <summary>
        /// Activates a menu entry: MenuEvent before (a subscriber may stop it), the host's own action,
        /// MenuEvent after. Returns false when a subscriber cleared BubbleEvent.
        /// </summary>
        public bool ActivateMenuItem(string menuUID)
        {
            MenuItemHost item = Menus.Find(menuUID) ?? (Forms.ActiveFormHost?.Menu as MenusHost)?.Find(menuUID);
            if (item == null) throw Err.Make("Menu - Not found [" + menuUID + "]");
            bool formState;
            FormHost active = Forms.ActiveFormHost;
            if (!item.Enabled || (active != null && active.MenuStates.TryGetValue(menuUID, out formState) && !formState))
                throw Err.Make("Menu - Disabled [" + menuUID + "]");
            Log("menu " + menuUID + " (" + item.String + ")");
            if (!RaiseMenuEvent(new MenuEventData { MenuUID = menuUID, BeforeAction = true }))
            {
                Log("menu " + menuUID + " stopped by an add-on (BubbleEvent=false)");
                return false;
            }
            MenuAction?.Invoke(menuUID);
            RaiseMenuEvent(new MenuEventData { MenuUID = menuUID, BeforeAction = false });
            return true;
        }

        /// <summary>
        /// Typed keys go to the active edit field of the active form. A key in braces ({TAB},
        /// {ENTER}, {ESC}, {BACKSPACE}; {{} and {}} are the braces) is a key: et_KEY_DOWN before and
        /// after on the active item; Tab leaves the field (et_VALIDATE, et_LOST_FOCUS) for the next one.
        /// </summary>
        public void SendKeys(string keys)
        {
            Log("keys: " + keys);
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < keys.Length; i++)
            {
                int end = keys[i] == '{' ? keys.IndexOf('}', i + 2) : -1;
                if (end < 0) { text.Append(keys[i]); continue; }
                string key = keys.Substring(i + 1, end - i - 1).ToUpperInvariant();
                i = end;
                if (key == "{" || key == "}") { text.Append(key); continue; }
                TypeText(text);
                PressKey(key);
            }
            TypeText(text);
        }

        private void TypeText(System.Text.StringBuilder text)
        {
            if (text.Length == 0) return;
            ItemHost item = Forms.ActiveFormHost?.ActiveItemHost;
            if (item != null && item.Specific is SpecificBase sb && sb.AcceptsText)
                item.UserSetValue(sb.RawValue + text);
            text.Clear();
        }

        private void PressKey(string key)
        {
            FormHost form = Forms.ActiveFormHost;
            if (form == null) return;
            ItemHost item = form.ActiveItemHost;
            string uid = item?.UniqueID ?? "";
            int code = key == "TAB" ? 9 : key == "ENTER" || key == "~" ? 13 : key == "ESC" ? 27 : key == "BACKSPACE" || key == "BS" ? 8 : 0;
            if (!form.Raise(BoEventTypes.et_KEY_DOWN, true, uid, charPressed: code)) return;
            if (code == 8 && item?.Specific is SpecificBase del && del.AcceptsText && del.RawValue.Length > 0)
                item.UserSetValue(del.RawValue.Substring(0, del.RawValue.Length - 1));
            if (code == 9 && item != null)
            {
                if (!form.Raise(BoEventTypes.et_VALIDATE, true, uid)) return;
                form.Raise(BoEventTypes.et_VALIDATE, false, uid);
                form.Raise(BoEventTypes.et_LOST_FOCUS, false, uid);
                ItemHost[] items = form.ItemsHost.List.ToArray();
                ItemHost next = items.Skip(Array.IndexOf(items, item) + 1).Concat(items)
                    .FirstOrDefault(x => x.Visible && x.Enabled && x.Specific is SpecificBase n && n.AcceptsText);
                if (next != null) form.ActiveItem = next.UniqueID;
            }
            form.Raise(BoEventTypes.et_KEY_DOWN, false, uid, charPressed: code);
        }

        /// <summary>
        /// Shows a message box and waits for its answer: while it waits, the box is an open form of
        /// type "0" with the text (item "7") and a button item "1", "2", "3" per caption given;
        /// clicking one answers with its number. Closed without a button, it answers with its last one.
        /// The console is told of it once the add-ons have handled its load, so that an answer can't close it before.
        /// </summary>
        public int MessageBox(string text, int defaultBtn, string btn1, string btn2, string btn3)
        {
            if (MessageBoxHandler != null)
                return MessageBoxHandler(text, defaultBtn, new[] { btn1, btn2, btn3 });
            string[] captions = new[] { btn1, btn2, btn3 };
            FormHost box = Forms.Create(null, MessageBoxFormType);
            box.Title = "SAP Business One Message";
            ((StaticText)box.Items.Add("7", BoFormItemTypes.it_STATIC).Specific).Caption = text;
            int last = 1;
            for (int i = 0; i < 3; i++)
            {
                if (i > 0 && string.IsNullOrEmpty(captions[i])) continue;
                ((Button)box.Items.Add((i + 1).ToString(), BoFormItemTypes.it_BUTTON).Specific).Caption = captions[i] ?? "";
                last = i + 1;
            }
            box.DefButton = defaultBtn.ToString();
            box.Raise(BoEventTypes.et_FORM_LOAD, false);
            box.Raise(BoEventTypes.et_FORM_ACTIVATE, false);
            Log("message box " + box.UniqueID + ": " + text + "  (buttons: " + string.Join(", ", captions.Where(c => !string.IsNullOrEmpty(c))) + "; answer with: click " + box.UniqueID + " <1-" + last + ">)");
            while (box.IsOpen) System.Threading.Thread.Sleep(50);
            int answer = box.MessageBoxAnswer > 0 ? box.MessageBoxAnswer : last;
            Log("message box " + box.UniqueID + " answered: " + answer);
            return answer;
        }
        public const string MessageBoxFormType = "0";

        public object CreateObject(BoCreatableObjectType type)
        {
            switch (type)
            {
                case BoCreatableObjectType.cot_FormCreationParams: return new FormCreationParamsHost();
                case BoCreatableObjectType.cot_MenuCreationParams: return new MenuCreationParamsHost();
                case BoCreatableObjectType.cot_Conditions: return new ConditionsHost();
                case BoCreatableObjectType.cot_ChooseFromListCreationParams: return new ChooseFromListCreationParamsHost();
            }
            throw Err.Make("CreateObject - Not supported [" + type + "]");
        }

        public Form OpenForm(BoFormObjectEnum formType, string objectType, string objectKey)
        {
            if (FormOpener == null) throw Err.Make("OpenForm - Not supported");
            return FormOpener(formType, objectType, objectKey);
        }
    }

    public class CompanyHost : HostObject, Company
    {
        private readonly ApplicationHost myApp;
        public CompanyHost(ApplicationHost app) { myApp = app; }
        public string DatabaseName { get { return myApp.Settings.Database; } }
        public string ServerName { get { return myApp.Settings.DbServer; } }
        public string Name { get { return myApp.Settings.CompanyName; } }
        public string UserName { get { return myApp.Settings.UserName; } }
        public object GetDICompany()
        {
            if (myApp.DICompanyFactory == null) throw Err.Make("GetDICompany - DI API not available");
            return myApp.DICompanyFactory();
        }
    }

    public class DesktopHost : HostObject, Desktop
    {
        public string Title { get; set; } = "SAP Business One";
        public int Width { get { return 1280; } }
        public int Height { get { return 1024; } }
    }

    public class StatusBarHost : HostObject, StatusBar
    {
        private readonly ApplicationHost myApp;
        public StatusBarHost(ApplicationHost app) { myApp = app; }
        public string LastText { get; private set; } = "";
        public BoStatusBarMessageType LastType { get; private set; }
        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            LastText = Text;
            LastType = Type;
            myApp.Log("status bar [" + Type + "]: " + Text);
            myApp.RaiseStatusBarEvent(Text, Type);
        }
        public ProgressBar CreateProgressBar(string Text, int Maximum, bool Stopable)
        {
            var bar = new ProgressBarHost(myApp, Text, Maximum);
            myApp.RaiseProgressBarEvent(new ProgressBarEventData { EventType = BoProgressBarEventTypes.pbet_ProgressBarCreated, ActionSuccess = true });
            return bar;
        }
    }

    public class ProgressBarHost : HostObject, ProgressBar
    {
        private readonly ApplicationHost myApp;
        private bool myStopped;
        public ProgressBarHost(ApplicationHost app, string text, int max) { myApp = app; Text = text; Maximum = max; }
        public int Value { get; set; }
        public int Maximum { get; set; }
        public string Text { get; set; }
        public void Stop()
        {
            if (myStopped) return;
            myStopped = true;
            myApp.RaiseProgressBarEvent(new ProgressBarEventData { EventType = BoProgressBarEventTypes.pbet_ProgressBarReleased, ActionSuccess = true });
        }
    }
}
