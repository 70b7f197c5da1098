// Stand-in for the SAP Business One UI API (SAPbouiCOM): the caller's side. SboGuiApiClass finds
// the host stand-in over .NET Remoting (127.0.0.1 and port from SAPBusinessOne.settings.xml);
// the Application it returns forwards to the host's objects and receives the host's events
// through a sink object that lives in the caller's process.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using SAPbouiCOM.Host;

namespace SAPbouiCOM
{
    public class SboGuiApiClass : SboGuiApi
    {
        private ApplicationHost myHost;

        public void Connect(string ConnectionString)
        {
            StandInSettings settings = StandInSettings.Load();
            ApplicationHost host = RemotingSetup.GetHost(settings);
            try
            {
                host.CheckConnectionString(ConnectionString);
            }
            catch (Exception e) when (!(e is System.Runtime.InteropServices.COMException))
            {
                throw new System.Runtime.InteropServices.COMException("Connection - Could not find SBO that match the connection string [66000-85] (" + e.Message + ")", -7000);
            }
            myHost = host;
        }

        /// <summary>
        /// Index is ignored in this stub: each call builds a new session on the one host found by
        /// Connect, whereas the UI API uses Index to choose which running application to return.
        /// </summary>
        public Application GetApplication(int Index = -1)
        {
            if (myHost == null) throw new System.Runtime.InteropServices.COMException("Not connected to SBO", -7000);
            return new ApplicationSession(myHost);
        }
    }
}

namespace SAPbouiCOM.Host
{
    public static class RemotingSetup
    {
        public const string ObjectName = "SBO";
        private static bool theChannelRegistered;

        /// <summary>Registers this process's TCP channel (port 0 = any, for event callbacks).</summary>
        public static void EnsureChannel(string host, int port)
        {
            lock (typeof(RemotingSetup))
            {
                if (theChannelRegistered) return;
                IDictionary props = new Hashtable();
                props["port"] = port;
                props["name"] = "sbo-" + port;
                props["bindTo"] = host;
                props["machineName"] = host;
                var server = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
                var client = new BinaryClientFormatterSinkProvider();
                ChannelServices.RegisterChannel(new TcpChannel(props, client, server), false);
                theChannelRegistered = true;
            }
        }

        /// <summary>Publishes the host's application object (called by the host program).</summary>
        public static void Publish(ApplicationHost app)
        {
            EnsureChannel(app.Settings.Host, app.Settings.Port);
            RemotingServices.Marshal(app, ObjectName, typeof(ApplicationHost));
        }

        public static ApplicationHost GetHost(StandInSettings settings)
        {
            EnsureChannel(settings.Host, 0);
            string url = "tcp://" + settings.Host + ":" + settings.Port + "/" + ObjectName;
            return (ApplicationHost)Activator.GetObject(typeof(ApplicationHost), url);
        }
    }

    /// <summary>Receives the host's events in the subscriber's process.</summary>
    public class EventSink : HostObject, IEventSink
    {
        private readonly ApplicationSession mySession;
        public EventSink(ApplicationSession session) { mySession = session; }
        public bool OnItemEvent(string formUID, ItemEventData e) { return Guard(() => mySession.FireItemEvent(formUID, e)); }
        public bool OnMenuEvent(MenuEventData e) { return Guard(() => mySession.FireMenuEvent(e)); }
        public bool OnFormDataEvent(BusinessObjectInfoData e) { return Guard(() => mySession.FireFormDataEvent(e)); }
        public bool OnRightClickEvent(ContextMenuInfoData e) { return Guard(() => mySession.FireRightClickEvent(e)); }
        public bool OnProgressBarEvent(ProgressBarEventData e) { return Guard(() => mySession.FireProgressBarEvent(e)); }
        public void OnAppEvent(BoAppEventTypes e) { Guard(() => { mySession.FireAppEvent(e); return true; }); }
        public void OnStatusBarEvent(string text, BoStatusBarMessageType type) { Guard(() => { mySession.FireStatusBarEvent(text, type); return true; }); }

        /// <summary>A handler's exception stays in the subscriber's process, as with the client's COM events.</summary>
        private static bool Guard(Func<bool> call)
        {
            try { return call(); }
            catch (Exception ex)
            {
                Console.Error.WriteLine("UI API event handler failed: " + ex);
                return true;
            }
        }
    }

    /// <summary>The Application as seen by one UI API client.</summary>
    public class ApplicationSession : Application
    {
        private readonly ApplicationHost myHost;
        private readonly EventSink mySink;

        public ApplicationSession(ApplicationHost host)
        {
            myHost = host;
            mySink = new EventSink(this);
            myHost.AddSink(mySink);
        }

        public Forms Forms { get { return myHost.Forms; } }
        public Menus Menus { get { return myHost.Menus; } }
        public Company Company { get { return myHost.Company; } }
        public Desktop Desktop { get { return myHost.Desktop; } }
        public StatusBar StatusBar { get { return myHost.StatusBar; } }
        public BoLanguages Language { get { return myHost.Language; } }
        public bool MetadataAutoRefresh { get { return myHost.MetadataAutoRefresh; } set { myHost.MetadataAutoRefresh = value; } }
        public void SendKeys(string Keys) { myHost.SendKeys(Keys); }
        public void ActivateMenuItem(string MenuUID) { myHost.ActivateMenuItem(MenuUID); }
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            return myHost.MessageBox(Text, DefaultBtn, Btn1Caption, Btn2Caption, Btn3Caption);
        }
        public void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true)
        {
            myHost.StatusBar.SetText(Text, Seconds, IsError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Warning);
        }
        public object CreateObject(BoCreatableObjectType ObjectType) { return myHost.CreateObject(ObjectType); }
        public Form OpenForm(BoFormObjectEnum FormType, string ObjectType, string ObjectKey) { return myHost.OpenForm(FormType, ObjectType, ObjectKey); }

        /// <summary>Stops the events to this session (the host forgets the sink).</summary>
        public void Disconnect() { try { myHost.RemoveSink(mySink); } catch (Exception) { } }

        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        public event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;
        public event _IApplicationEvents_RightClickEventEventHandler RightClickEvent;
        public event _IApplicationEvents_ProgressBarEventEventHandler ProgressBarEvent;
        public event _IApplicationEvents_AppEventEventHandler AppEvent;
        public event _IApplicationEvents_StatusBarEventEventHandler StatusBarEvent;

        // Each handler answers for itself; one false answer clears BubbleEvent for the host.
        internal bool FireItemEvent(string formUID, ItemEventData e)
        {
            bool result = true;
            var h = ItemEvent;
            if (h == null) return true;
            foreach (_IApplicationEvents_ItemEventEventHandler d in h.GetInvocationList())
            {
                ItemEvent ev = e;
                bool bubble = true;
                d(formUID, ref ev, out bubble);
                if (!bubble) result = false;
            }
            return result;
        }
        internal bool FireMenuEvent(MenuEventData e)
        {
            bool result = true;
            var h = MenuEvent;
            if (h == null) return true;
            foreach (_IApplicationEvents_MenuEventEventHandler d in h.GetInvocationList())
            {
                MenuEvent ev = e;
                bool bubble = true;
                d(ref ev, out bubble);
                if (!bubble) result = false;
            }
            return result;
        }
        internal bool FireFormDataEvent(BusinessObjectInfoData e)
        {
            bool result = true;
            var h = FormDataEvent;
            if (h == null) return true;
            foreach (_IApplicationEvents_FormDataEventEventHandler d in h.GetInvocationList())
            {
                BusinessObjectInfo ev = e;
                bool bubble = true;
                d(ref ev, out bubble);
                if (!bubble) result = false;
            }
            return result;
        }
        internal bool FireRightClickEvent(ContextMenuInfoData e)
        {
            bool result = true;
            var h = RightClickEvent;
            if (h == null) return true;
            foreach (_IApplicationEvents_RightClickEventEventHandler d in h.GetInvocationList())
            {
                ContextMenuInfo ev = e;
                bool bubble = true;
                d(ref ev, out bubble);
                if (!bubble) result = false;
            }
            return result;
        }
        internal bool FireProgressBarEvent(ProgressBarEventData e)
        {
            bool result = true;
            var h = ProgressBarEvent;
            if (h == null) return true;
            foreach (_IApplicationEvents_ProgressBarEventEventHandler d in h.GetInvocationList())
            {
                ProgressBarEvent ev = e;
                bool bubble = true;
                d(ref ev, out bubble);
                if (!bubble) result = false;
            }
            return result;
        }
        internal void FireAppEvent(BoAppEventTypes e) { AppEvent?.Invoke(e); }
        internal void FireStatusBarEvent(string text, BoStatusBarMessageType type) { StatusBarEvent?.Invoke(text, type); }
    }
}
