// Stand-in for the SAP Business One client program (the host of the add-on). It holds menus,
// forms, items and data sources (SAPbouiCOM.Host), publishes them to the add-ons over .NET
// Remoting on 127.0.0.1, hands out DI API companies on the MariaDB company database, starts the
// add-on exe with the connection string, and lets a person act through a plain console.
// Settings: SAPBusinessOne.settings.xml (see there).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using MySqlConnector;
using SAPbouiCOM;
using SAPbouiCOM.Host;

namespace SAPBusinessOne
{
    public static class Program
    {
        private static ApplicationHost theApp;
        private static StandardForms theForms;
        private static Process theAddOn;

        /// <summary>
        /// Unlike the real client, which is a Windows program with its own windows and log-in
        /// screen, this one takes its company and add-on from switches and settings. After that it
        /// is driven by commands typed at the console until quit, exit or the end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            StandInSettings settings = StandInSettings.Load();
            string addOn = settings.AddOnPath;
            int i = Array.IndexOf(args, "--addon");
            if (i >= 0 && i + 1 < args.Length) addOn = Path.GetFullPath(args[i + 1]);
            if (args.Contains("--no-addon")) addOn = "";
            if (!LogIn(settings, args)) return 2;

            theApp = new ApplicationHost(settings);
            theForms = new StandardForms(theApp);
            theForms.BuildMenus();
            theApp.Trace += t => Console.WriteLine("  [client] " + t);
            theApp.MenuAction = theForms.OnMenu;
            theApp.AfterItemEvent += theForms.OnAfterItemEvent;
            theApp.ClientItemAction += theForms.OnClientItemAction;
            theApp.ClientItemAction += theForms.OnMoreClientItemAction;
            theApp.DICompanyFactory = NewDICompany;
            theApp.QueryRunner = RunQuery;
            theApp.ActiveXFactory = CreateActiveX;
            theApp.FormOpener = (formType, objectType, key) => theForms.OpenRecord(formType, key);
            theApp.DataAdder = theForms.AddData;
            theApp.NewRecord = theForms.NewRecord;
            theApp.FindModeEntered = StandardForms.EmptyRecord;
            theApp.DataUpdater = theForms.UpdateData;
            theApp.DataFinder = theForms.FindRecord;
            theApp.OkButtonAction = theForms.OkButtonAction;

            // Add-ons reach the real client's UI API over COM, using the connection string. Here
            // the host object is published over .NET Remoting on a TCP port instead. A second
            // client on the same port therefore fails with a SocketException, and this one ends
            // with exit code 1.
            try { RemotingSetup.Publish(theApp); }
            catch (System.Net.Sockets.SocketException e)
            {
                Console.Error.WriteLine("cannot listen on " + settings.Host + ":" + settings.Port + " (" + e.Message + "); is another client running? (uiApi port in " + StandInSettings.FileName + ")");
                return 1;
            }
            Console.WriteLine("SAP Business One stand-in: company '" + settings.CompanyName + "' (" + settings.Database + " on " + settings.DbServer + ":" + settings.DbPort + ")");
            Console.WriteLine("UI API on tcp://" + settings.Host + ":" + settings.Port + "/" + RemotingSetup.ObjectName);
            theForms.Open("169");
            if (!string.IsNullOrEmpty(addOn)) StartAddOn(addOn, settings.ConnectionString);
            Console.WriteLine("Type 'help' for the commands.");

            string line;
            while ((line = Prompt()) != null)
            {
                if (line.Trim() == "quit" || line.Trim() == "exit") break;
                RunAnswering(line);
            }
            // Without a console (stdin ended or closed) the client keeps serving the UI API until killed.
            if (line == null)
            {
                Console.WriteLine("(no more console input; serving until stopped)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            theApp.RaiseAppEvent(BoAppEventTypes.aet_ShutDown);
            if (theAddOn != null && !theAddOn.HasExited && !theAddOn.WaitForExit(5000)) theAddOn.Kill();
            return 0;
        }

        /// <summary>
        /// Runs a command; while it waits for a message box (opened by an add-on's handler or a
        /// menu), the console goes on reading, so the person can click the box's buttons. A box open
        /// before the command (the one it answers) is not waited on again.
        /// </summary>
        private static void RunAnswering(string line)
        {
            var before = new HashSet<string>(theApp.Forms.List.ToArray().Where(f => f.TypeEx == ApplicationHost.MessageBoxFormType).Select(f => f.UniqueID));
            var done = new System.Threading.ManualResetEvent(false);
            new System.Threading.Thread(() =>
            {
                try { Run(line); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                finally { done.Set(); }
            }) { IsBackground = true }.Start();
            while (!done.WaitOne(100))
            {
                if (!theApp.Forms.List.ToArray().Any(f => f.TypeEx == ApplicationHost.MessageBoxFormType && !before.Contains(f.UniqueID))) continue;
                string next = Prompt();
                if (next == null) { done.WaitOne(); return; }
                RunAnswering(next);
            }
        }

        /// <summary>
        /// The log-in switches (/company:&lt;database&gt; /user:&lt;user&gt; /password:&lt;password&gt;) as the
        /// client takes them: the company database and user must exist, else the client ends.
        /// </summary>
        private static bool LogIn(StandInSettings settings, string[] args)
        {
            string company = Switch(args, "company"), user = Switch(args, "user"), password = Switch(args, "password");
            if (company == null && user == null) return true;
            var di = new SAPbobsCOM.Company();
            if (company != null) di.CompanyDB = company;
            if (user != null) di.UserName = user;
            if (password != null) di.Password = password;
            if (di.Connect() != 0)
            {
                Console.Error.WriteLine("log-in to company " + di.CompanyDB + " as " + di.UserName + " failed: " + di.GetLastErrorDescription());
                return false;
            }
            settings.Database = di.CompanyDB;
            settings.UserName = di.UserName;
            settings.CompanyName = di.CompanyName;
            di.Disconnect();
            return true;
        }

        private static string Switch(string[] args, string name)
        {
            string prefix = "/" + name + ":";
            string arg = args.LastOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return arg?.Substring(prefix.Length);
        }

        private static string Prompt()
        {
            Console.Write("sbo> ");
            string l = Console.ReadLine();
            if (l != null && Console.IsInputRedirected) Console.WriteLine(l);
            return l;
        }

        /// <summary>Starts the add-on exe as the client does: the connection string is its argument, passed on as it is.</summary>
        private static void StartAddOn(string exe, string connectionString)
        {
            if (!File.Exists(exe)) { Console.WriteLine("add-on not found: " + exe); return; }
            // The real client on Windows starts each add-on exe itself. Here a single exe, from
            // --addon or the settings, is started, and under Mono it is run through the mono
            // program, with the quoted exe path placed ahead of the quoted connection string.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo
            {
                FileName = mono ? "mono" : exe,
                Arguments = (mono ? "\"" + exe + "\" " : "") + "\"" + connectionString + "\"",
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false
            };
            theAddOn = Process.Start(psi);
            Console.WriteLine("add-on started: " + Path.GetFileName(exe) + " (pid " + theAddOn.Id + ")");
        }

        private static object NewDICompany()
        {
            var company = new SAPbobsCOM.Company { CompanyDB = theApp.Settings.Database, UserName = theApp.Settings.UserName };
            if (company.Connect() != 0)
                throw new COMException("DI API: " + company.GetLastErrorDescription(), company.GetLastErrorCode());
            return company;
        }

        private static System.Data.DataTable RunQuery(string sql, IDictionary<string, object> parameters)
        {
            // Unlike the real client, whose queries run on the company's own database server,
            // queries here go to MariaDB through MySqlConnector. Each call opens a new connection
            // and sets the session's sql_mode to MSSQL before running the statement.
            SAPbobsCOM.StandIn.DbSettings s = SAPbobsCOM.StandIn.DbSettings.Load();
            var b = new MySqlConnectionStringBuilder
            {
                Server = s.Server, Port = (uint)s.Port, Database = s.Database, UserID = s.User, Password = s.Password,
                AllowUserVariables = true, SslMode = MySqlSslMode.None
            };
            using (var conn = new MySqlConnection(b.ConnectionString))
            {
                conn.Open();
                using (var mode = new MySqlCommand("SET sql_mode='MSSQL'", conn)) mode.ExecuteNonQuery();
                using (var cmd = new MySqlCommand(sql, conn))
                {
                    if (parameters != null) foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                    var t = new System.Data.DataTable();
                    using (var adapter = new MySqlDataAdapter(cmd)) adapter.Fill(t);   // every row (Load merges rows of a partial key column)
                    return t;
                }
            }
        }

        /// <summary>An ActiveX item's object by ProgID: a registered COM class, else a .NET class with that ProgId (or full name) in the host's folder, the launched add-on's or the settings' add-on's.</summary>
        private static object CreateActiveX(string progId)
        {
            // The real client creates an ActiveX item only from a registered COM class. This one
            // falls back to a .NET type matched by its ProgId attribute or full name, and the
            // first match wins. It searches the loaded assemblies and every DLL in the host's
            // folder, the started add-on's folder and the configured add-on's folder.
            Type t = null;
            try { t = Type.GetTypeFromProgID(progId); } catch (Exception) { }
            if (t == null)
            {
                var dirs = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
                if (theAddOn != null) dirs.Add(theAddOn.StartInfo.WorkingDirectory);
                // an add-on that connected by itself: the folder of the add-on named in the settings
                if (theApp.Settings.AddOnPath != "") dirs.Add(Path.GetDirectoryName(theApp.Settings.AddOnPath));
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
                foreach (string dir in dirs.Distinct().Where(Directory.Exists))
                    foreach (string dll in Directory.GetFiles(dir, "*.dll"))
                        try { assemblies.Add(Assembly.LoadFrom(dll)); } catch (Exception) { }
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => x.FullName == progId || x.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == progId));
                    if (t != null) break;
                }
            }
            if (t == null) throw new COMException("Class not registered: " + progId, unchecked((int)0x80040154));
            return Activator.CreateInstance(t);
        }

        // ---- console ----
        private static FormHost Form(string uid) { return (FormHost)theApp.Forms.Item(uid); }
        private static ItemHost Item(string form, string item) { return (ItemHost)Form(form).Items.Item(item); }

        private static void Run(string line)
        {
            string[] a = Split(line);
            if (a.Length == 0) return;
            switch (a[0])
            {
                case "help":
                    Console.WriteLine(string.Join(Environment.NewLine, new[]
                    {
                        "menus                              list the menu tree",
                        "menu <uid>                         activate a menu entry",
                        "forms                              list the open forms",
                        "open <formType>                    open a system form (" + string.Join(", ", StandardForms.Types) + ")",
                        "items <form>                       list a form's items and values",
                        "set <form> <item> <value>          type a value into an item (or choose a combo value)",
                        "click <form> <item> [col]          click an item (buttons, check boxes, folders...; grid: the column's header)",
                        "rows <form> <matrix|grid>          list a matrix's rows (from 1) or a grid's rows (from 0)",
                        "setcell <form> <matrix|grid> <col> <row> <value>   type a value into a cell (check box: Y/N; grid: value{TAB} leaves it by Tab)",
                        "select <form> <matrix|grid> <row> [col]   click a row (grid: the row header, or the cell)",
                        "link <form> <matrix|grid> <col> <row>   press the link arrow of a cell (et_MATRIX_LINK_PRESSED)",
                        "rclick <form> <item> [row] [col]   right-click an item",
                        "cfl <form> <item> [key...]         choose objects from the item's choose-from-list (no key: cancel)",
                        "cfl <form> <matrix> <col> <row> [key...]   the same for a matrix cell (the first key goes into the cell)",
                        "record <formType> <key>            open a system form showing a record (e.g. record 65211 1)",
                        "close <form>                       close a form (the form below becomes active: et_FORM_ACTIVATE)",
                        "activate <form>                    make a form the active one (et_FORM_DEACTIVATE, et_FORM_ACTIVATE)",
                        "status                             show the status bar",
                        "quit                               end the client"
                    }));
                    break;
                case "menus": PrintMenus(theApp.Menus, 0); break;
                case "menu": theApp.ActivateMenuItem(a[1]); break;
                case "forms":
                    foreach (FormHost f in theApp.Forms.List.ToArray())
                        Console.WriteLine(f.UniqueID + "  type " + f.TypeEx + "  '" + f.Title + "'  mode " + f.Mode + (f.Selected ? "  (active)" : ""));
                    break;
                case "open":
                    FormHost opened = theForms.Open(a[1]);
                    Console.WriteLine(opened == null ? "opening stopped by an add-on" : "opened " + opened.UniqueID);
                    break;
                case "items":
                    foreach (ItemHost it in Form(a[1]).ItemsHost.List.ToArray()) Console.WriteLine(it.UniqueID + "  " + it.Type + Value(it.Specific));
                    break;
                case "set": Console.WriteLine(Item(a[1], a[2]).UserSetValue(a[3]) ? "ok" : "value refused by an add-on"); break;
                case "click":
                    if (a.Length > 3) ((GridHost)Item(a[1], a[2]).Specific).Columns.Item(a[3]).Click(-1);
                    else Item(a[1], a[2]).Click();
                    break;
                case "rows":
                    if (Item(a[1], a[2]).Specific is GridHost g)
                    {
                        var gcols = g.Columns.Cast<GridColumn>().Where(c => c.UniqueID != GridColumnsHost.RowsHeader).ToList();
                        var selected = g.Rows.SelectedRows.Cast<int>().ToList();
                        Console.WriteLine("row | " + string.Join(" | ", gcols.Select(c => c.UniqueID + (c.Type == BoGridColumnType.gct_EditText ? "" : " (" + c.Type.ToString().Substring(4) + ")"))));
                        for (int r = 0; r < g.Rows.Count; r++)
                            Console.WriteLine(r + (selected.Contains(r) ? "*" : "") + " | " + string.Join(" | ", gcols.Select(c => GridText(g.DataTable.GetValue(c.UniqueID, r)))));
                        break;
                    }
                    var m = (MatrixHost)Item(a[1], a[2]).Specific;
                    var cols = m.ColumnList.ToList();
                    Console.WriteLine("row | " + string.Join(" | ", cols.Select(c => c.UniqueID)));
                    for (int r = 1; r <= m.RowCount; r++)
                        Console.WriteLine(r + (m.IsRowSelected(r) ? "*" : "") + " | " + string.Join(" | ", cols.Select(c => Value(c.Cells.Item(r).Specific).Trim(' ', '=', '\''))));
                    break;
                case "setcell":
                    if (Item(a[1], a[2]).Specific is GridHost sg)
                    {
                        Console.WriteLine(((GridColumnHost)sg.Columns.Item(a[3])).UserSetValue(int.Parse(a[4]), a[5]) ? "ok" : "value refused by an add-on");
                        break;
                    }
                    var cell = (CellHost)((MatrixHost)Item(a[1], a[2]).Specific).Columns.Item(a[3]).Cells.Item(int.Parse(a[4]));
                    Console.WriteLine(cell.UserSetValue(a[5]) ? "ok" : "value refused by an add-on");
                    break;
                case "select":
                    if (Item(a[1], a[2]).Specific is GridHost cg)
                    {
                        cg.Columns.Item(a.Length > 4 ? a[4] : GridColumnsHost.RowsHeader).Click(int.Parse(a[3]));
                        break;
                    }
                    var mx = (MatrixHost)Item(a[1], a[2]).Specific;
                    string col = a.Length > 4 ? a[4] : ((ColumnHost)mx.Columns.Item(0)).UniqueID;
                    mx.Columns.Item(col).Cells.Item(int.Parse(a[3])).Click();
                    break;
                case "close": Form(a[1]).Close(); break;
                case "activate": Form(a[1]).Select(); break;
                case "cfl":
                    bool listed = Item(a[1], a[2]).Specific is MatrixHost lm
                        ? ((CellHost)lm.Columns.Item(a[3]).Cells.Item(int.Parse(a[4]))).ChooseFromList(a.Skip(5).ToArray())
                        : Item(a[1], a[2]).ChooseFromList(a.Skip(3).ToArray());
                    Console.WriteLine(listed ? "ok" : "list stopped by an add-on");
                    break;
                case "link":
                    if (Item(a[1], a[2]).Specific is GridHost lg) ((GridColumnHost)lg.Columns.Item(a[3])).PressLink(int.Parse(a[4]));
                    else ((MatrixHost)Item(a[1], a[2]).Specific).Columns.Item(a[3]).Cells.Item(int.Parse(a[4])).Click(BoCellClickType.ct_Linked);
                    break;
                case "rclick": Form(a[1]).RightClick(a[2], a.Length > 4 ? a[4] : "", a.Length > 3 ? int.Parse(a[3]) : -1); break;
                case "record":
                    var byType = StandardForms.ObjectForms.FirstOrDefault(x => x.Value == a[1]);
                    Form shown = theForms.OpenRecord(byType.Value == null ? (BoFormObjectEnum)int.Parse(a[1]) : byType.Key, a[2]);
                    Console.WriteLine(shown == null ? "opening stopped by an add-on" : "opened " + shown.UniqueID);
                    break;
                case "status": Console.WriteLine("status bar [" + theApp.StatusBar.LastType + "]: " + theApp.StatusBar.LastText); break;
                default: Console.WriteLine("unknown command; type 'help'"); break;
            }
        }

        private static string Value(object specific)
        {
            switch (specific)
            {
                case EditText e: return " = '" + e.Value + "'";
                case ComboBox c: return " = '" + c.Value + "'";
                case CheckBox c: return " = " + (c.Checked ? "checked" : "unchecked");
                case StaticText s: return " '" + s.Caption + "'";
                case PictureBox p: return " '" + p.Picture + "'";
                case SAPbouiCOM.Button b: return " '" + b.Caption + "'";
                case Folder f: return " '" + f.Caption + "'" + (f.Selected ? " (selected)" : "");
                case MatrixHost m: return " (" + m.RowCount + " rows)";
                case GridHost g: return " (" + g.Rows.Count + " rows)";
                default: return "";
            }
        }

        private static string GridText(object v)
        {
            return v is DateTime d ? d.ToString("yyyyMMdd") : System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void PrintMenus(MenusHost menus, int depth)
        {
            foreach (MenuItemHost m in menus.List.ToArray())
            {
                Console.WriteLine(new string(' ', depth * 2) + m.UID + "  " + m.String + (m.SubMenusHost != null ? "  >" : "") + (m.Enabled ? "" : "  (disabled)"));
                if (m.SubMenusHost != null) PrintMenus(m.SubMenusHost, depth + 1);
            }
        }

        /// <summary>Splits at blanks; "double quotes" keep blanks in a value.</summary>
        private static string[] Split(string line)
        {
            var parts = new List<string>();
            var cur = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (any) parts.Add(cur.ToString()); cur.Clear(); any = false; }
                else { cur.Append(ch); any = true; }
            }
            if (any) parts.Add(cur.ToString());
            return parts.ToArray();
        }
    }
}
