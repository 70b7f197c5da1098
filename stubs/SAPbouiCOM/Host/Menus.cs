// Stand-in for the SAP Business One UI API (SAPbouiCOM): menus held by the host.
using System.Collections;
using System.Collections.Generic;

namespace SAPbouiCOM.Host
{
    /// <summary>
    /// A menu list: the application's (Owner null) resolves any UID in the whole tree, as the UI
    /// API's Application.Menus.Item does; a SubMenus list holds the children of one entry.
    /// </summary>
    public class MenusHost : HostObject, Menus
    {
        private readonly ApplicationHost myApp;
        public readonly MenuItemHost Owner;
        public readonly List<MenuItemHost> List = new List<MenuItemHost>();

        public MenusHost(ApplicationHost app, MenuItemHost owner) { myApp = app; Owner = owner; }

        public int Count { get { lock (List) return List.Count; } }

        public MenuItem Item(object Index)
        {
            if (Owner == null && Index is string uid)
            {
                MenuItemHost found = Find(uid);
                if (found == null) throw Err.Make("Menu - Not found [" + uid + "]");
                return found;
            }
            return Lookup.Find(List, Index, m => m.UID, "Menu");
        }

        /// <summary>Finds a UID anywhere below this list; null if absent.</summary>
        public MenuItemHost Find(string uid)
        {
            MenuItemHost[] items;
            lock (List) items = List.ToArray();
            foreach (MenuItemHost m in items)
            {
                if (m.UID == uid) return m;
                MenuItemHost sub = m.SubMenusHost?.Find(uid);
                if (sub != null) return sub;
            }
            return null;
        }

        public MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position)
        {
            if (myApp.Menus.Find(UniqueID) != null) throw Err.Make("Menu - Already exists [" + UniqueID + "]");
            var item = new MenuItemHost(myApp, UniqueID, String, Type);
            lock (List)
            {
                if (Position < 0 || Position > List.Count) List.Add(item);
                else List.Insert(Position, item);
            }
            return item;
        }

        public MenuItem AddEx(MenuCreationParams CreationParams)
        {
            var p = CreationParams;
            var item = (MenuItemHost)Add(p.UniqueID, p.String, p.Type, p.Position);
            item.Enabled = p.Enabled;
            item.Checked = p.Checked;
            item.Image = p.Image;
            return item;
        }

        public bool Exists(string UniqueID) { return myApp.Menus.Find(UniqueID) != null; }

        public void RemoveEx(string UniqueID)
        {
            if (!RemoveBelow(UniqueID)) throw Err.Make("Menu - Not found [" + UniqueID + "]");
        }

        private bool RemoveBelow(string uid)
        {
            lock (List)
            {
                int i = List.FindIndex(m => m.UID == uid);
                if (i >= 0) { List.RemoveAt(i); return true; }
            }
            foreach (MenuItemHost m in List.ToArray())
                if (m.SubMenusHost != null && m.SubMenusHost.RemoveBelow(uid)) return true;
            return false;
        }

        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class MenuItemHost : HostObject, MenuItem
    {
        private readonly ApplicationHost myApp;
        public MenuItemHost(ApplicationHost app, string uid, string text, BoMenuType type)
        {
            myApp = app;
            UID = uid;
            String = text;
            Type = type;
            if (type == BoMenuType.mt_POPUP) SubMenusHost = new MenusHost(app, this);
        }
        public string UID { get; private set; }
        public string String { get; set; }
        public BoMenuType Type { get; private set; }
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public string Image { get; set; } = "";
        public readonly MenusHost SubMenusHost;
        /// <summary>Null for an entry that cannot hold children (a string entry).</summary>
        public Menus SubMenus { get { return SubMenusHost; } }
        public void Activate() { myApp.ActivateMenuItem(UID); }
    }

    public class MenuCreationParamsHost : HostObject, MenuCreationParams
    {
        public string UniqueID { get; set; } = "";
        public string String { get; set; } = "";
        public BoMenuType Type { get; set; } = BoMenuType.mt_STRING;
        public int Position { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public string Image { get; set; } = "";
    }
}
