// Stand-in for the SAP Business One UI API (SAPbouiCOM): shared plumbing of the host-side objects
// (base class, errors, settings, event data that travels to the add-on's process).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM.Host
{
    /// <summary>Every UI object lives in the host's process and is reached by reference.</summary>
    public abstract class HostObject : MarshalByRefObject
    {
        /// <summary>Lives as long as the host, unless Transient.</summary>
        public override object InitializeLifetimeService()
        {
            if (!Transient) return null;
            // Objects made per call (cells, enumerators...) are dropped after ten idle minutes.
            var lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromMinutes(10);
                lease.RenewOnCallTime = TimeSpan.FromMinutes(10);
            }
            return lease;
        }
        protected virtual bool Transient { get { return false; } }
    }

    /// <summary>Enumerates a snapshot in the host, handed to the caller by reference.</summary>
    public class SnapshotEnumerator : HostObject, IEnumerator
    {
        private readonly object[] myItems;
        private int myPos = -1;
        public SnapshotEnumerator(IEnumerable items) { myItems = new List<object>(CastAll(items)).ToArray(); }
        protected override bool Transient { get { return true; } }
        private static IEnumerable<object> CastAll(IEnumerable e) { foreach (object o in e) yield return o; }
        public object Current { get { return myItems[myPos]; } }
        public bool MoveNext() { return ++myPos < myItems.Length; }
        public void Reset() { myPos = -1; }
    }

    /// <summary>
    /// In this stub every failure carries the same code, -7000, and only the message tells failures
    /// apart; the UI API's own errors come with differing codes.
    /// </summary>
    internal static class Err
    {
        // The UI API reports failures as COM errors with a message and a code.
        public static COMException Make(string message) { return new COMException(message, -7000); }
    }

    /// <summary>
    /// Resolves a key given as UID (string) or 0-based index (int) in an ordered list.
    /// </summary>
    internal static class Lookup
    {
        public static T Find<T>(IList<T> list, object index, Func<T, string> uid, string what) where T : class
        {
            lock (list)
            {
                if (index is int || index is short || index is long)
                {
                    int i = Convert.ToInt32(index);
                    if (i >= 0 && i < list.Count) return list[i];
                }
                else
                {
                    string key = Convert.ToString(index);
                    foreach (T t in list) if (uid(t) == key) return t;
                }
            }
            throw Err.Make(what + " - Invalid index or key [" + index + "]");
        }
    }

    /// <summary>
    /// The stand-in's one settings file (SAPBusinessOne.settings.xml): UI API channel, company
    /// database, add-on to start. Looked up at SBO_SETTINGS, else next to this assembly, else in
    /// the application's base directory.
    /// </summary>
    public class StandInSettings
    {
        public string Host = "127.0.0.1";
        public int Port = 30300;
        public string ConnectionString = "";
        public string CompanyName = "Demo Company";
        public string DbServer = "127.0.0.1";
        public int DbPort = 3306;
        public string Database = "SBODEMO";
        public string DbUser = "sbo";
        public string DbPassword = "";
        public string UserName = "manager";
        public string AddOnPath = "";
        public string FilePath;

        public static StandInSettings Load()
        {
            var s = new StandInSettings();
            string file = FindFile();
            if (file == null) return s;
            s.FilePath = file;
            var doc = new XmlDocument();
            doc.Load(file);
            XmlElement ui = (XmlElement)doc.SelectSingleNode("/settings/uiApi");
            if (ui != null)
            {
                s.Host = Attr(ui, "host", s.Host);
                s.Port = int.Parse(Attr(ui, "port", s.Port.ToString()));
                s.ConnectionString = Attr(ui, "connectionString", s.ConnectionString);
            }
            XmlElement db = (XmlElement)doc.SelectSingleNode("/settings/company");
            if (db != null)
            {
                s.CompanyName = Attr(db, "name", s.CompanyName);
                s.DbServer = Attr(db, "server", s.DbServer);
                s.DbPort = int.Parse(Attr(db, "port", s.DbPort.ToString()));
                s.Database = Attr(db, "database", s.Database);
                s.DbUser = Attr(db, "user", s.DbUser);
                s.DbPassword = Attr(db, "password", s.DbPassword);
                s.UserName = Attr(db, "sboUser", s.UserName);
            }
            XmlElement addOn = (XmlElement)doc.SelectSingleNode("/settings/addOn");
            if (addOn != null)
            {
                s.AddOnPath = Attr(addOn, "path", "");
                if (s.AddOnPath != "" && !Path.IsPathRooted(s.AddOnPath))
                    s.AddOnPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), s.AddOnPath));
            }
            return s;
        }

        private static string Attr(XmlElement e, string name, string def)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : def;
        }

        public const string FileName = "SAPBusinessOne.settings.xml";

        private static string FindFile()
        {
            string env = Environment.GetEnvironmentVariable("SBO_SETTINGS");
            if (!string.IsNullOrEmpty(env) && File.Exists(env)) return env;
            foreach (string dir in new[] { Path.GetDirectoryName(typeof(StandInSettings).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory })
            {
                if (string.IsNullOrEmpty(dir)) continue;
                string f = Path.Combine(dir, FileName);
                if (File.Exists(f)) return f;
            }
            return null;
        }
    }

    // ---- event data: copied to the subscriber's process ----
    [Serializable]
    public class ItemEventData : ItemEvent
    {
        public bool ActionSuccess { get; set; }
        public bool BeforeAction { get; set; }
        public int CharPressed { get; set; }
        public string ColUID { get; set; } = "";
        public BoEventTypes EventType { get; set; }
        public int FormMode { get; set; }
        public int FormType { get; set; }
        public int FormTypeCount { get; set; }
        public string FormTypeEx { get; set; } = "";
        public string FormUID { get; set; } = "";
        public bool InnerEvent { get; set; }
        public bool ItemChanged { get; set; }
        public string ItemUID { get; set; } = "";
        public BoModifiersEnum Modifiers { get; set; }
        public int PopUpIndicator { get; set; }
        public int Row { get; set; } = -1;
        public override string ToString() { return FormUID + "/" + ItemUID + " " + EventType + (BeforeAction ? " before" : " after"); }
    }

    [Serializable]
    public class ChooseFromListEventData : ItemEventData, IChooseFromListEvent
    {
        public string ChooseFromListUID { get; set; } = "";
        /// <summary>Lives in the host; the subscriber reaches it by reference.</summary>
        public DataTable SelectedObjects { get; set; }
    }

    [Serializable]
    public class MenuEventData : MenuEvent
    {
        public string MenuUID { get; set; }
        public bool BeforeAction { get; set; }
        public bool InnerEvent { get; set; }
    }

    [Serializable]
    public class BusinessObjectInfoData : BusinessObjectInfo
    {
        public string FormUID { get; set; }
        public string FormTypeEx { get; set; }
        public BoEventTypes EventType { get; set; }
        public bool BeforeAction { get; set; }
        public bool ActionSuccess { get; set; }
        public string ObjectKey { get; set; }
        public string Type { get; set; }
    }

    [Serializable]
    public class ContextMenuInfoData : ContextMenuInfo
    {
        public string FormUID { get; set; }
        public string ItemUID { get; set; }
        public string ColUID { get; set; }
        public int Row { get; set; }
        public BoEventTypes EventType { get; set; }
        public bool BeforeAction { get; set; }
        public bool ActionSuccess { get; set; }
    }

    [Serializable]
    public class ProgressBarEventData : ProgressBarEvent
    {
        public bool ActionSuccess { get; set; }
        public bool BeforeAction { get; set; }
        public BoProgressBarEventTypes EventType { get; set; }
    }

    /// <summary>What the host calls in a subscriber's process; false = BubbleEvent cleared.</summary>
    public interface IEventSink
    {
        bool OnItemEvent(string formUID, ItemEventData e);
        bool OnMenuEvent(MenuEventData e);
        bool OnFormDataEvent(BusinessObjectInfoData e);
        bool OnRightClickEvent(ContextMenuInfoData e);
        bool OnProgressBarEvent(ProgressBarEventData e);
        void OnAppEvent(BoAppEventTypes e);
        void OnStatusBarEvent(string text, BoStatusBarMessageType type);
    }
}
