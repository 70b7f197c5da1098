/*
 * Runs end-to-end checks of the add-on framework against a client program that HostFixture starts
 * in its own mono process, on a free loopback port named in a temporary copy of the settings file.
 * Each test connects through the UI API and connects a TestAddOn to the returned application. It
 * then opens framework forms, activates menus or clicks items, and asserts on what the add-on's
 * and form's overrides recorded in their lists. TestAddOn gates its one Tools menu behind a
 * licence check. TestForm records item and menu events in order and can veto add mode through the
 * bubble event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using BxExtensionModules.TxLicensingModule;
using BxLib;
using Xunit;

// Every host fixture points the UI API at its client through the process-wide SBO_SETTINGS: one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AddOnFramework.Tests
{
    /// <summary>Starts the client program stand-in in its own process on a port of its own.</summary>
    public sealed class HostFixture : IDisposable
    {
        /// <summary>
        /// Connect passes this same string on every call, so every test connects with identical
        /// parameters; its contents are not interpreted here.
        /// </summary>
        public const string ConnectionString = "0030002C0030002C00530041005000420044005F00440061007400650076002C0050004C006F006D0056004900490056";
        private readonly Process myHost;
        /// <summary>
        /// Path of this fixture's own copy of the settings file; Dispose deletes it.
        /// </summary>
        private readonly string mySettings;

        public HostFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Binding to port 0 lets the operating system choose a free loopback port; the
            // listener is stopped at once so the client program can bind that port itself.
            var free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The GUID in the file name keeps the copies of several fixtures, or files left from
            // earlier runs, from colliding.
            mySettings = Path.Combine(Path.GetTempPath(), "sbo-addon-test-" + Guid.NewGuid().ToString("N") + ".xml");
            // Copies the settings file with its port attribute rewritten; Replace only matches the
            // exact text port="30300", so a template with any other value keeps its own port.
            File.WriteAllText(mySettings, File.ReadAllText(Path.Combine(dir, "SAPBusinessOne.settings.xml")).Replace("port=\"30300\"", "port=\"" + port + "\""));
            // Set in this process as well, so the UI API code running in the tests reads the same
            // file as the client program.
            Environment.SetEnvironmentVariable("SBO_SETTINGS", mySettings);
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "SAPBusinessOne.exe") + "\" --serve --no-addon")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir
            };
            // The child gets the variable explicitly in its own environment block.
            psi.EnvironmentVariables["SBO_SETTINGS"] = mySettings;
            myHost = Process.Start(psi);
            // Output is read asynchronously so the child never blocks on a full stdout pipe; no
            // handler is attached, so the lines are dropped.
            myHost.BeginOutputReadLine();
            // Polls up to 100 times with 200 ms pauses, about 20 seconds, until a TCP connect to
            // the port succeeds; the using block closes each probe connection at once.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
            // Reached only when every connect attempt failed.
            throw new Exception("client stand-in did not start");
        }

        /// <summary>
        /// Each call makes a new API object and a new connection, so a test that calls it twice
        /// gets two separate application objects, as the message board test needs for sender and
        /// receiver.
        /// </summary>
        public SAPbouiCOM.Application Connect()
        {
            SAPbouiCOM.SboGuiApi api = new SAPbouiCOM.SboGuiApiClass();
            api.Connect(ConnectionString);
            return api.GetApplication(-1);
        }

        public void Dispose()
        {
            // Asks the client to end by writing quit to its stdin and kills it after 5 seconds;
            // any failure is swallowed so the settings file is still deleted.
            try { myHost.StandardInput.WriteLine("quit"); if (!myHost.WaitForExit(5000)) myHost.Kill(); } catch (Exception) { }
            File.Delete(mySettings);
        }
    }

    /// <summary>An add-on on the framework: a menu under Tools, open only to the licensed, as the add-on gates its menus.</summary>
    public class TestAddOn : BxApplication
    {
        /// <summary>
        /// Filled by the overrides below so tests can assert which events reached the add-on and in
        /// what order.
        /// </summary>
        public readonly List<string> MenusRun = new List<string>();
        public readonly List<string> SystemFormsLoaded = new List<string>();
        public readonly List<string> MessagesRead = new List<string>();
        public readonly List<string> Related = new List<string>();

        public override void OnDragAndRelateEvent(string darID, BxEventData droppedElement)
        {
            // Recorded as id=value, e.g. PPSMaW=BIKE in the drag-and-relate test.
            Related.Add(darID + "=" + droppedElement.Value);
        }

        public override void MessageBoardEventHandler()
        {
            // Records destination, code and only the first data pair, e.g.
            // BXPPS:RunMRP:MRPScenario=S1.
            BXSRFTools.BXBoardMessage message = MessageBoard.GetMessage();
            MessagesRead.Add(message.Destination + ":" + message.Code + ":" + message.Data[0].Key + "=" + message.Data[0].Value);
        }
        /// <summary>
        /// Created on the first event of this add-on's own menu and reused after that.
        /// </summary>
        public TxILicensingModule Licensing;

        public override void ConstructMenus(SBODIVVLanguageEnum language)
        {
            // The only menu this add-on adds; the licensing test activates it by this UID.
            AppendMenu(ToolsMenu, "TSTLICMN", "Licensed job", BxMenuType.String);
        }

        protected override void OnFormLoadEvent(SAPbouiCOM.Form form, ref BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            SystemFormsLoaded.Add(eventData.FormTypeEx + " " + form.UniqueID);
        }

        protected override void MenuEventHandler(BxMenuEvent pVal, BxBubbleEvent bubbleEvent)
        {
            // Acts only in the after phase and only on menus this add-on added; every other event
            // goes straight to the base handler.
            if (!pVal.BeforeAction && IsThisApplicationsMenu(pVal.MenuUID))
            {
                if (Licensing == null)
                {
                    Licensing = new TxLicensingModule(null);
                    Licensing.Initialize(this);
                }
                // The licence is checked only from the global licensing start date on. When the
                // licence is refused, the error goes to the status bar, and the menu is neither
                // recorded nor passed to the base handler.
                if (GetDateTimeNow() >= TxLicensingModule.GlobalLicensingStartDate && !Licensing.CheckLicenseForCurrentUser(this, "BXPPSBASIC"))
                {
                    ShowErrorText(BxPPSLocalization.L.ThisBXFunctionIsNotLicensedNoLicenseIsAs);
                    return;
                }
                MenusRun.Add(pVal.MenuUID);
            }
            base.MenuEventHandler(pVal, bubbleEvent);
        }
    }

    public class TestForm : BxFormUI
    {
        /// <summary>
        /// Entries are appended in event order, tagged before or after, so tests can check the
        /// two-phase sequence.
        /// </summary>
        public readonly List<string> Handled = new List<string>();
        public bool RefuseAddMode;

        public TestForm(BxApplication app)
            : base(app, BxFormBorderStyle.fbs_Fixed, "TSTFRM", "Test form", 300, 200, 1, null, null)
        {
        }

        /// <summary>
        /// One button with UID btn, which the first test clicks.
        /// </summary>
        public override void InitializeComponent()
        {
            AddButton("Press", "btn");
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            Handled.Add("pressed " + eventData.ItemUID + (eventData.BeforeAction ? " before" : " after"));
        }

        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            Handled.Add("add mode " + (eventData.BeforeAction ? "before" : "after"));
            // Setting the bubble value to false in the before phase keeps the client from
            // switching the form to add mode, and no after event follows.
            if (RefuseAddMode)
                bubbleEvent.Value = false;
        }
    }

    public class AddOnFrameworkTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture myHost;
        public AddOnFrameworkTests(HostFixture host) { myHost = host; }

        /// <summary>
        /// The button click and menu 1282 must each reach the form twice, first before and then
        /// after, and the form must end in add mode.
        /// </summary>
        [Fact]
        public void FormOpenedThroughTheFrameworkGetsItsItemAndMenuEvents()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var addOn = new TestAddOn();
            addOn.Connect(sbo);
            var form = new TestForm(addOn);

            sbo.Forms.Item(form.UniqueID).Items.Item("btn").Click();
            sbo.ActivateMenuItem("1282");

            Assert.Equal(new[] { "pressed btn before", "pressed btn after", "add mode before", "add mode after" }, form.Handled);
            Assert.Equal(SAPbouiCOM.BoFormMode.fm_ADD_MODE, sbo.Forms.Item(form.UniqueID).Mode);
        }

        /// <summary>
        /// Menu 4369 opens a form of type 65211, and OnFormLoadEvent must report it once; the list
        /// holds no entry for the framework form opened first.
        /// </summary>
        [Fact]
        public void SystemFormOpenedOnTheClientReachesOnFormLoadEventOnce()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var addOn = new TestAddOn();
            addOn.Connect(sbo);
            var ours = new TestForm(addOn);

            sbo.ActivateMenuItem("4369");

            Assert.Equal(new[] { "65211 " + sbo.Forms.ActiveForm.UniqueID }, addOn.SystemFormsLoaded);
        }

        /// <summary>
        /// Two add-ons on two connections: a message sent by one must reach the other's handler
        /// with its first data pair.
        /// </summary>
        [Fact]
        public void MessageOnTheBoardReachesTheOtherAddOnWithItsData()
        {
            var sender = new TestAddOn();
            sender.Connect(myHost.Connect());
            var receiver = new TestAddOn();
            receiver.Connect(myHost.Connect());

            sender.MessageBoard.SendMessage(new BXSRFTools.BXBoardMessage("RunMRP", "Run MRP", "BXPPS", "BXMTO", "MRPScenario", "S1"));

            Assert.Equal(new[] { "BXPPS:RunMRP:MRPScenario=S1" }, receiver.MessagesRead);
        }

        /// <summary>
        /// Registers two entries, opens the app menu form's drag-and-relate page, types BIKE into
        /// the value field and clicks the entry whose item UID is the ID given to
        /// AppendDragAndRelateMenu.
        /// </summary>
        [Fact]
        public void DragAndRelateEntryOfTheAppMenuFormRelatesTheGivenValue()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var addOn = new TestAddOn();
            addOn.Connect(sbo);
            addOn.AppendDragAndRelateMenu("PPSBoMTree", "BoM tree");
            addOn.AppendDragAndRelateMenu("PPSMaW", "Material requirements");

            addOn.AppMenuForm.ActivateDragAndRelateMenu();
            SAPbouiCOM.Form form = sbo.Forms.ActiveForm;
            ((SAPbouiCOM.EditText)form.Items.Item(BxAppMenuForm.VALUE_UID).Specific).Value = "BIKE";
            form.Items.Item("PPSMaW").Click();

            Assert.Equal(new[] { "PPSMaW=BIKE" }, addOn.Related);
        }

        /// <summary>
        /// With the veto set, only the before event arrives and the form stays out of add mode.
        /// </summary>
        [Fact]
        public void FormHandlerThatStopsAMenuKeepsTheHostFromActing()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var addOn = new TestAddOn();
            addOn.Connect(sbo);
            var form = new TestForm(addOn) { RefuseAddMode = true };

            sbo.ActivateMenuItem("1282");

            Assert.Equal(new[] { "add mode before" }, form.Handled);
            Assert.NotEqual(SAPbouiCOM.BoFormMode.fm_ADD_MODE, sbo.Forms.Item(form.UniqueID).Mode);
        }

        /// <summary>
        /// Errors shown in the status bar are collected through its event; the refused menu must
        /// leave MenusRun empty and show the localized refusal text.
        /// </summary>
        [Fact]
        public void LicensedMenuIsRefusedWithTheLicenceMessage()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var texts = new List<string>();
            sbo.StatusBarEvent += (text, type) => { if (type == SAPbouiCOM.BoStatusBarMessageType.smt_Error) texts.Add(text); };
            var addOn = new TestAddOn();
            addOn.Connect(sbo);

            sbo.ActivateMenuItem("TSTLICMN");

            Assert.Empty(addOn.MenusRun);
            Assert.Contains(BxPPSLocalization.L.ThisBXFunctionIsNotLicensedNoLicenseIsAs, texts);
        }

        /// <summary>
        /// Confirms first that the check refuses BXPPSBASIC. It then presses assign on the
        /// administration form and expects the matrix's first row to show that code as Not
        /// licensed, with the message line giving the refusal.
        /// </summary>
        [Fact]
        public void LicenceAdministrationShowsTheRefusalOfTheStore()
        {
            SAPbouiCOM.Application sbo = myHost.Connect();
            var addOn = new TestAddOn();
            addOn.Connect(sbo);
            var licensing = new TxLicensingModule(null);
            licensing.Initialize(addOn);
            Assert.False(licensing.CheckLicenseForCurrentUser(addOn, "BXPPSBASIC"));

            licensing.OpenAdministrationForm(addOn);
            SAPbouiCOM.Form form = sbo.Forms.Item("TxLicAdm1");
            form.Items.Item("assign").Click();

            var matrix = (SAPbouiCOM.Matrix)form.Items.Item("lic").Specific;
            Assert.Equal("BXPPSBASIC", ((SAPbouiCOM.EditText)matrix.GetCellSpecific("code", 1)).Value);
            Assert.Equal("Not licensed", ((SAPbouiCOM.EditText)matrix.GetCellSpecific("state", 1)).Value);
            Assert.StartsWith("No license 'BXPPSBASIC'", ((SAPbouiCOM.StaticText)form.Items.Item("msg").Specific).Caption);
        }
    }
}
