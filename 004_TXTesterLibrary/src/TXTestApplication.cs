/*
 * Drives a running SBO client for automated tests. It attaches to a UI API Application object,
 * either one that is passed in or one it opens itself, and gets the DI company from it on first
 * use. Dispose releases both COM objects. Private handlers record item and progress bar events
 * into lists while their collect flags are set, and callers drain those lists by swapping in fresh
 * ones. Menus are opened either directly by ID or by clicking rows of the main menu matrix, using
 * a tree of the Modules menu that is built once and searched for the index path to a menu ID. The
 * form, item and column lookups return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

using SAPbouiCOM;
using BxLibCore;

namespace TXTesterLibrary
{
    public partial class TXTestApplication : IDisposable 
    {
        /// <summary>
        /// ModulesMenu builds its tree from the menu item with this ID.
        /// </summary>
        public const string MENUID_MODULES = "43520";
        /// <summary>
        /// FindUDOMenuByName starts probing menu IDs here and counts up to 49999.
        /// </summary>
        private const int myFirstUDONumber = 47618;

        private SAPbouiCOM.Application mySboApplication = null;
        /// <summary>
        /// Cached Forms collection. Assigning SboApplication resets it to null so that it is read
        /// again from the new application.
        /// </summary>
        private SAPbouiCOM.Forms myForms = null;

        /// <summary>
        /// Set by the constructor or cached by GetSBOBSCompany on first use. Dispose disconnects
        /// and releases it.
        /// </summary>
        private SAPbobsCOM.Company mySBODICompany = null;

        /// <summary>
        /// Built on the first access of ModulesMenu. Later menu changes are not seen unless this is
        /// set back to null.
        /// </summary>
        protected BxMenu myModulesMenu = null;

        /// <summary>
        /// Filled by InternalItemEventHandler while CollectItemEvents is true. GetCollectedEvents
        /// hands this list out and puts a new one in its place.
        /// </summary>
        private IList<BxItemEvent> myCollectedItemEvents = new List<BxItemEvent>();
        public bool CollectItemEvents = false;

        /// <summary>
        /// Filled by InternalProgressBarEventHandler while CollectProgressBarEvents is true, and
        /// drained by GetCollectedProgressBarEvents.
        /// </summary>
        private IList<BxProgressBarEvent> myCollectedProgressBarEvents = new List<BxProgressBarEvent>();
        public bool CollectProgressBarEvents = false;

        protected Thread myAutoClickThread;

        public bool TraceEvents = false;

        public delegate void AutoScreenshotCallback();

        public TXTestApplication()
        {
        }
        public TXTestApplication(SAPbouiCOM.Application app, SAPbobsCOM.Company company)
        {
            // A null app leaves the object unconnected and also drops company, because the company
            // is stored only when an app is given.
            if (app != null)
            {
                SboApplication = app;
                if (company != null)
                    mySBODICompany = company;
            }
        }
        #region Properties
        public SAPbouiCOM.Application SboApplication
        {
            get { return mySboApplication; }
            // Clearing myForms stops the Forms property from returning a collection that belongs
            // to an earlier application.
            set { myForms = null; mySboApplication = value; }
        }

        public SAPbouiCOM.Forms Forms
        {
            get
            {
                if (myForms == null)
                    myForms = SboApplication.Forms;
                return myForms;
            }
        }

        public String DatabaseName
        {
            get { return SboApplication.Company.DatabaseName; }
        }

        public String ServerName
        {
            get { return SboApplication.Company.ServerName; }
        }

        public SAPbouiCOM.Menus Menus
        {
            get { return SboApplication.Menus; }
        }

        public String CompanyName
        {
            get { return SboApplication.Company.Name; }
        }

        public SAPbouiCOM.Desktop Desktop
        {
            get { return SboApplication.Desktop; }
        }

        /** Auto-handled accessor to hold DICompany */
        public SAPbobsCOM.Company GetSBOBSCompany()
        {
            // Returns the cached company if there is one. Otherwise it opens a UI API connection
            // when needed, asks the UI company for its DI company, and caches that company.
            if (mySBODICompany != null)
                return mySBODICompany;
            else
            {
                // SetupNewConnectionToSBO only opens the UI connection. Unlike Connect, it does
                // not set up event handlers.
                if (SboApplication == null)
                    SetupNewConnectionToSBO();

                SAPbobsCOM.Company diCompany = (SAPbobsCOM.Company)SboApplication.Company.GetDICompany();
                if (!diCompany.Connected)
                {
                    if (diCompany.Connected == false)
                    {
                        int errCode;
                        string errMsg;
                        // When the DI company reports that it is not connected, the last error
                        // decides the outcome. A nonzero code throws with the code and message,
                        // while code 0 lets the unconnected company be cached and returned.
                        diCompany.GetLastError(out errCode, out errMsg);

                        if (errCode != 0)
                            throw new Exception("DI Company connection error:\n" + errCode + " " + errMsg);
                    }
                }

                mySBODICompany = diCompany;
                return diCompany;
            }
        }

        #endregion Properties
        public void Run()
        {
        }

        public string Language
        {
            get {
                if (SboApplication == null)
                {
                    // Reading Language on an unconnected object opens a new UI API connection and
                    // also sets up the event handlers, through Connect.
                    Connect(null);
                }
                return SboApplication.Language.ToString();
            }
        }

        /**
         * Connects this application to SBO. You can specify the 'Application' object.
         * If the application object is not passed, a new connection will be made to the current SBO instance.
         */
        public virtual void Connect(SAPbouiCOM.Application sboApplication)
        {
            // Assigning through the property also clears the cached Forms collection.
            SboApplication = sboApplication;
            if (SboApplication == null)
                SetupNewConnectionToSBO();

            // Runs once SboApplication is set, for a passed-in application and for a newly opened
            // one alike.
            SetupEventHandlers();

            //Disable the metadata autorefresh, to ensure we can handle .Export and other .Refresh methods that might happen in this application
            SboApplication.MetadataAutoRefresh = false;           
        }
        
        protected virtual void SetupNewConnectionToSBO()
        {
            SAPbouiCOM.SboGuiApi uiApi = new SAPbouiCOM.SboGuiApiClass();
            string strConn = "0030002C0030002C00530041005000420044005F00440061007400650076002C0050004C006F006D0056004900490056";
            // Connects with a fixed connection string, then takes the application at index 0 from
            // the GUI API.
            uiApi.Connect(strConn);
            SboApplication = uiApi.GetApplication(0);
            
        }

        public virtual void Dispose()
        {
            // The handlers are stopped first, while SboApplication is still set.
            StopEventHandlers();

            if (SboApplication != null)
            {
                // FinalReleaseComObject throws for objects that are not COM wrappers, hence the
                // IsComObject checks, and it drops all references the wrapper holds at once.
                if (Marshal.IsComObject(SboApplication))
                    Marshal.FinalReleaseComObject(SboApplication);
                SboApplication = null;
            }
            if (mySBODICompany != null)
            {
                if (mySBODICompany.Connected)
                    mySBODICompany.Disconnect();
                if (Marshal.IsComObject(mySBODICompany))
                    Marshal.FinalReleaseComObject(mySBODICompany);
                mySBODICompany = null;
            }
            // Collecting, waiting for finalizers and collecting again lets objects that are freed
            // only by finalizers be reclaimed before Dispose returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        #region ProgressBar Event Handling
        /// <summary>
        /// SBO Application Level Progres Bar Event Handler
        /// </summary>
        /// <param name="pVal">Sbo Event Object</param>
        /// <param name="BubbleEvent">Allows Bubble Event to occur</param>
        private void InternalProgressBarEventHandler(ref ProgressBarEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // The event is allowed to bubble unless recording it throws. In that case bubbling
                // is cancelled and the exception text is shown in a message box.
                BubbleEvent = true;
                if (CollectProgressBarEvents)
                {
                    // A BxProgressBarEvent copy of the values is stored, not pVal itself.
                    myCollectedProgressBarEvents.Add(new BxProgressBarEvent(pVal));
                }
            }
            catch (Exception e)
            {
                BubbleEvent = false;
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
        }
        #endregion

        #region Simple Access Methods


        public void SendText(string text)
        {
            SboApplication.SendKeys(text);
        }

        public Form GetForm(string type, int instance)
        {
            // Any exception from the lookup, such as when no form has that type and instance,
            // gives null.
            try
            {
                Form form = Forms.GetForm(type, instance);
                return form;
            }
            catch
            {
                return null;
            }
        }

        public Form GetLastForm(string type, ref int instance)
        {
            try
            {
                // Walks all open forms and, for each form type in upper case, keeps the last form
                // seen with a count of the earlier ones. For open types A, B, A, the entry for A
                // holds the second A form with count 1.
                Dictionary<string, KeyValuePair<Form,int>> forms = new Dictionary<string, KeyValuePair<Form, int>>();
                foreach (Form f in Forms)
                {
                    string tp = f.TypeEx.ToUpper();
                    KeyValuePair<Form, int> kvp;
                    if (forms.TryGetValue(tp, out kvp))
                        forms[tp] = new KeyValuePair<Form, int>(f, kvp.Value+1);
                    else
                        forms.Add(tp, new KeyValuePair<Form, int>(f, 0));
                }
                string txt = type.ToUpper();
                KeyValuePair<Form, int> item;
                // The match ignores case because both sides are upper-cased. instance gets the
                // zero-based count, and it is left unchanged when no form matches or the walk
                // throws.
                if (forms.TryGetValue(txt, out item))
                {
                    instance = item.Value;
                    return item.Key;
                }
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an BxMenu object. If set as true this method iterates recursively over all child menus.
        /// </summary>
        public BxMenu ModulesMenu
        {
            get
            {
                if (myModulesMenu == null)
                {
                    // Because the constructor is asked to explore children, the whole Modules
                    // subtree is read from the UI API here, with each node holding its index path.
                    MenuItem item = SboApplication.Menus.Item(MENUID_MODULES);
                    myModulesMenu = new BxMenu(this, item.UID, item.String, true);
                }
                return myModulesMenu;
            }
        }

        /// <summary>
        /// Scans the main menu matrix row by row. It counts module rows and notes the module index
        /// of each row whose value starts with MODULE_ON or MODULE_HIGHLIGHT, then clicks those
        /// modules.
        /// </summary>
        protected virtual void CloseAllMenus()
        {
            Form menuForm;
            Matrix matrix;
            GetMainMenuMatrix(out menuForm, out matrix);
            int moduleCounter = 0;
            List<int> moduleOnLocations = new List<int>();
            for (int row = 1; row <= matrix.RowCount; row++)
            {
                try
                {
                    // GetLineData loads this row's values into the form's data sources. If it
                    // fails, the scan ends early.
                    matrix.GetLineData(row);
                }
                catch
                {
                    break;
                }

                Column column = matrix.Columns.Item("1");
                // Column 1's value is read from the user data source it is bound to, which
                // GetLineData has just filled with this row.
                UserDataSource ds = menuForm.DataSources.UserDataSources.Item(column.DataBind.Alias);
                if (ds.ValueEx.StartsWith("MODULE_ON") || ds.ValueEx.StartsWith("MODULE_HIGHLIGHT"))
                {
                    // Stores the position among module rows, not the matrix row. Rows that do not
                    // start with MODULE are neither counted nor clicked.
                    moduleOnLocations.Add(moduleCounter);
                    moduleCounter++;
                }
                else if (ds.ValueEx.StartsWith("MODULE"))
                {
                    moduleCounter++;
                }
                else
                {
                    //do not touch other menus!
                }
            }
            foreach (int i in moduleOnLocations)
            {
                Column column = matrix.Columns.Item("1");
                // Turns the zero-based module index into a one-based cell row.
                column.Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);
            }

        }

        private void GetMainMenuMatrix(out Form menuForm, out Matrix matrix)
        {
            int instance = 0;//it's possible remainings of menu form from earlier, there can never be more than max 2
            // Takes the most recent form of type 169 and uses its item 6 as the menu matrix.
            menuForm = GetLastForm("169", ref instance);
            SAPbouiCOM.Items items = menuForm.Items;
            SAPbouiCOM.Item mx = items.Item("6");
            matrix = (Matrix)items.Item("6").Specific;
        }

        /// <summary>
        /// Opens a menu as a user would and calls screenshotCallback, if one is given, after each
        /// visible step. A menu ID that is not in the Modules tree, or that is the root itself,
        /// falls back to ActivateMenuItem with a single callback.
        /// </summary>
        public void ActivateMenuItemInteractive(string menuId, AutoScreenshotCallback screenshotCallback)
        {
            List<int> path = ModulesMenu.FindPathToUID(menuId);
            if (path == null || path.Count == 0)
            {
                //add a failsafe so things do not crash if we do not find the required menu in the menu tree
                ActivateMenuItem(menuId);
                if (screenshotCallback != null)
                    screenshotCallback();
            }
            else
            {
                // Collapsing every module first lets the row arithmetic below start from a known
                // menu layout.
                CloseAllMenus();
                if (screenshotCallback != null)
                    screenshotCallback();
                int rowlocation = 0;
                Form menuForm;
                Matrix matrix; 
                GetMainMenuMatrix(out menuForm, out matrix);
                // Clicks go to column 7, whereas CloseAllMenus reads and clicks column 1.
                Column column = matrix.Columns.Item("7");
                foreach (int i in path)
                {
                    // Each path entry is a child index under the row clicked before, so the row
                    // moves down by index + 1. For example, path [2, 0] clicks row 3 and then row
                    // 4. This relies on the expanded children appearing right below their parent.
                    rowlocation += i + 1;
                    column.Cells.Item(rowlocation).Click(BoCellClickType.ct_Regular, 0);
                    if (screenshotCallback != null)
                        screenshotCallback();
                }
            }
        }

        public void ActivateMenuItem(string menuId)
        {
            SboApplication.ActivateMenuItem(menuId);
        }

        public void ActivateMenuItemByName(string menuName)
        {
            //FIND the UID with this displayname, only UDO:s are activateable in this way
            string UID = FindUDOMenuByName(menuName);
            // If no UDO menu has that caption, the string NOT_FOUND is passed on as the menu ID.
            SboApplication.ActivateMenuItem(UID);
        }

        private string FindUDOMenuByName(string menuName)
        {
            // Probes each numeric menu ID from 47618 to 49999. IDs that do not exist throw a
            // COMException and are skipped, and the first menu whose caption equals menuName
            // exactly, case included, is returned.
            int start = myFirstUDONumber;
            while (start < 50000)
            {
                try
                {
                    MenuItem it = SboApplication.Menus.Item(start.ToString());
                    if (it.String == menuName)
                        return it.UID;
                }
                catch (COMException)
                {
                    //not found
                }
                start++;
            }
            return "NOT_FOUND";
        }

        /// <summary>
        /// All Progress Bar events are collected inside our sbo application and via
        /// this method, can be returned to the caller. Then the internal collection
        /// of BxProgressBarEvent objects are emptied and a new collecting process is wanted.
        /// </summary>
        /// <returns>Collected progress bar events</returns>
        public IList<BxProgressBarEvent> GetCollectedProgressBarEvents()
        {
            IList<BxProgressBarEvent> returnable = myCollectedProgressBarEvents;
            // A new list is swapped in instead of clearing the old one, so the returned list keeps
            // its events and later events go only to the new list.
            myCollectedProgressBarEvents = new List<BxProgressBarEvent>();

            return returnable;
        }
        
        /// <summary>
        /// All events are collected inside our sbo application and via
        /// this method, can be returned to the caller. Then the internal collection
        /// of ItemEvent objects are emptied and a new collecting process is wanted.
        /// </summary>
        /// <returns>Collected events</returns>
        public IList<BxItemEvent> GetCollectedEvents()
        {
            IList<BxItemEvent> returnable = myCollectedItemEvents;
            // Same swap as GetCollectedProgressBarEvents.
            myCollectedItemEvents = new List<BxItemEvent>();

            return returnable;
        }

        /// <summary>
        /// During an execution just collect all events. When done, return by GetCollectedEvents()
        /// </summary>
        public IList<BxItemEvent> CollectedItemEvents
        {
            get
            {
                // Returns the live list. After GetCollectedEvents this list no longer receives
                // events, so callers should read the property again rather than hold on to it.
                return myCollectedItemEvents;
            }
        }

        /// <summary>
        /// SBO Application & Form Level Item Event Handler
        /// </summary>
        /// <param name="formUID">UID of the event's form</param>
        /// <param name="eventData">SBO Item Event Object</param>
        /// <param name="bubbleEvent">Allows Bubble Event to occur</param>
        private void InternalItemEventHandler(string formUID, ref SAPbouiCOM.ItemEvent eventData, out bool bubbleEvent)
        {
            try
            {
                // With TraceEvents on, every item event writes its form type and event type to
                // debug output, whether or not events are being collected.
                if (TraceEvents)
                    System.Diagnostics.Debug.WriteLine("Form=" + eventData.FormTypeEx + ", Event=" + eventData.EventType, "InternalItemEventHandler");
                // Bubbling stays allowed unless storing the event throws. In that case it is
                // cancelled and the exception is shown in a message box.
                bubbleEvent = true;
                if (CollectItemEvents)
                {
                    myCollectedItemEvents.Add(new BxItemEvent(eventData));
                }
            }
            catch (Exception e)
            {
                bubbleEvent = false;
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Auto-handled property to hold AutoClickThread. 
        /// </summary>
        public Thread AutoClickThread
        {
            get { return myAutoClickThread; }
            set { myAutoClickThread = value; }
        }

        #endregion

        #region Test access
        public static SAPbouiCOM.Item FindFormItem(Form form, string uid)
        {
            // Any exception from the lookup gives null. FindGridColumn and FindMatrixColumn below
            // follow the same pattern.
            try
            {
                SAPbouiCOM.Item item = form.Items.Item(uid);
                return item;
            }
            catch
            {
                return null;
            }
        }

        public static GridColumn FindGridColumn(Grid grid, string uid)
        {
            try
            {
                GridColumn column = grid.Columns.Item(uid);
                return column;
            }
            catch
            {
                return null;
            }
        }
        public static Column FindMatrixColumn(Matrix matrix, string uid)
        {
            try
            {
                Column column = matrix.Columns.Item(uid);
                return column;
            }
            catch
            {
                return null;
            }
        }
        #endregion Test access

        public void StopRun()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #region BxMenu
        /// <summary>
        /// A node of a menu tree read from the UI API. It holds the menu UID, its caption, its
        /// children, and Path, the zero-based sub-menu indexes leading from the tree's root to this
        /// node.
        /// </summary>
        public class BxMenu
        {
            public string UID;
            public string Text;
            public List<int> Path;
            public List<BxMenu> Children;


            protected TXTestApplication myApp = null;

            /// <summary>
            /// Makes an empty node with a null UID and text, without reading any menus.
            /// </summary>
            public BxMenu(TXTestApplication app)
                : this(app, null, null, false)
            {
            }
            public BxMenu(TXTestApplication app, string uid, string text, bool exploreChildren)
            {
                myApp = app;

                UID = uid;
                Text = text;

                Children = new List<BxMenu>();
                Path = new List<int>();

                // A root built this way explores with an empty Path, so its children get
                // single-index paths.
                if (exploreChildren)
                    ExploreChildren();
            }

            public virtual void ExploreChildren()
            {
                // Reads this menu's sub-menus by UID. A menu without a sub-menu collection counts
                // as having zero children.
                MenuItem item = myApp.SboApplication.Menus.Item(UID);
                int count = 0;
                if (item.SubMenus == null) count = 0; else count = item.SubMenus.Count;
                for (int i = 0; i < count; i++)
                {
                    MenuItem child = item.SubMenus.Item(i);
                    // Children are built without exploring so that their Path can be filled in
                    // first. Otherwise their descendants would copy an empty path.
                    BxMenu childMenu = new BxMenu(myApp, child.UID, child.String, false);
                    for (int j = 0; j < Path.Count; j++)
                        childMenu.Path.Add(Path[j]);
                    childMenu.Path.Add(i);
                    // Each child explores its own subtree before it is added, so the whole tree is
                    // read depth first.
                    childMenu.ExploreChildren();
                    Children.Add(childMenu);
                }
            }

            public virtual void PrintTree()
            {
                PrintTree(0);
            }
            /// <summary>
            /// Prints the UID and caption, then the path as dash-terminated indexes, both indented
            /// by tabs. For example, path [2, 0] at depth 2 prints two tabs then 2-0-. Children
            /// follow one tab deeper.
            /// </summary>
            public virtual void PrintTree(int tabs)
            {
                for (int t = 0; t < tabs; t++)
                    Debug.Write("\t");
                Debug.WriteLine(UID + "\t" + Text);
                for (int t = 0; t < tabs; t++)
                    Debug.Write("\t");
                foreach (int path in Path)
                    Debug.Write(path + "-");
                Debug.Write("\n");
                foreach (BxMenu child in Children)
                    child.PrintTree(tabs + 1);
            }

            public virtual List<int> FindPathToUID(string uid)
            {
                // Returns the node's own Path list rather than a copy, so callers that change it
                // change the tree. The root matches with its empty Path, which
                // ActivateMenuItemInteractive treats as not found.
                if (UID == uid)
                    return Path;
                List<int> path = null;
                foreach (BxMenu child in Children)
                {
                    List<int> subpath = child.FindPathToUID(uid);
                    if (subpath != null)
                    {
                        // The first child subtree that contains the UID wins, and later siblings
                        // are not searched. When no node matches, null is returned.
                        path = subpath;
                        break;
                    }
                }
                return path;
            }

        }
        #endregion BxMenu
    }
}
