// Stand-in for the Items collection of the Exontrol Gantt ActiveX control (interop EXGANTTLib.Items):
// the rows of the list, as a tree of item handles (ints from 1; 0 is "no item"), each with its cell
// captions and properties, its bars (by key) and the links between bars.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EXGANTTLib
{
    public class Items : GanttObject, IEnumerable
    {
        internal class Item
        {
            public int Handle, Parent;
            public object UserData;
            public bool Expanded, Selectable = true, Selected;
            public readonly Dictionary<int, object> Captions = new Dictionary<int, object>();
            public readonly Dictionary<string, object> CellProperties = new Dictionary<string, object>();
            public readonly List<BarOfItem> Bars = new List<BarOfItem>();
            public object Caption(int column) { object v; return Captions.TryGetValue(column, out v) ? v : null; }
        }

        internal class BarOfItem
        {
            public string Name;
            public object Key;
            public DateTime Start, End;
            public object Text;
            public readonly Dictionary<ItemBarPropertyEnum, object> Properties = new Dictionary<ItemBarPropertyEnum, object>();
        }

        internal class Link
        {
            public int StartItem, EndItem;
            public object StartBarKey, EndBarKey;
            public readonly Dictionary<LinkPropertyEnum, object> Properties = new Dictionary<LinkPropertyEnum, object>();
        }

        private readonly Gantt myGantt;
        private readonly List<Item> myItems = new List<Item>();
        private readonly Dictionary<string, Link> myLinks = new Dictionary<string, Link>();
        private int myNextHandle = 1;

        internal Items(Gantt gantt) { myGantt = gantt; }

        public int ItemCount { get { return myItems.Count; } }

        private Item Get(object item)
        {
            int handle = Convert.ToInt32(item);
            Item found = myItems.FirstOrDefault(i => i.Handle == handle);
            if (found == null) throw new ArgumentException("No item " + handle + ".");
            return found;
        }

        /// <summary>The column position for a column given by position or caption (a new column for an unknown caption).</summary>
        private int Column(object colIndex)
        {
            if (colIndex is int || colIndex is short || colIndex is long) return Convert.ToInt32(colIndex);
            int i = myGantt.Columns.IndexOf(colIndex);
            if (i < 0)
            {
                myGantt.Columns.Add(KeyOf(colIndex));
                i = myGantt.Columns.Count - 1;
            }
            return i;
        }

        /// <summary>Adds a top-level item; its caption goes into the first column.</summary>
        public int AddItem(object Caption = null)
        {
            return InsertItem(0, null, Caption);
        }

        /// <summary>Adds an item under Parent (0: at the top level), keeping the user data.</summary>
        public int InsertItem(int Parent, object UserData = null, object Caption = null)
        {
            if (Parent != 0) Get(Parent);
            var item = new Item { Handle = myNextHandle++, Parent = Parent, UserData = UserData };
            if (Caption != null && Caption != Type.Missing) item.Captions[0] = Caption;
            myItems.Add(item);
            return item.Handle;
        }

        public void RemoveAllItems()
        {
            myItems.Clear();
            myLinks.Clear();
        }

        public object get_CellCaption(object Item, object ColIndex) { return Get(Item).Caption(Column(ColIndex)); }
        public void set_CellCaption(object Item, object ColIndex, object pVal) { Get(Item).Captions[Column(ColIndex)] = pVal; }
        public void set_CellSingleLine(object Item, object ColIndex, bool pVal) { Get(Item).CellProperties["SingleLine" + Column(ColIndex)] = pVal; }
        public void set_CellHyperLink(object Item, object ColIndex, bool pVal) { Get(Item).CellProperties["HyperLink" + Column(ColIndex)] = pVal; }
        public void set_CellBackColor(object Item, object ColIndex, uint pVal) { Get(Item).CellProperties["BackColor" + Column(ColIndex)] = pVal; }
        public object get_CellData(object Item, object ColIndex) { object v; return Get(Item).CellProperties.TryGetValue("Data" + Column(ColIndex), out v) ? v : null; }
        public void set_CellData(object Item, object ColIndex, object pVal) { Get(Item).CellProperties["Data" + Column(ColIndex)] = pVal; }
        public void set_SelectableItem(int Item, bool pVal) { Get(Item).Selectable = pVal; }
        public bool get_ExpandItem(int Item) { return Get(Item).Expanded; }
        public void set_ExpandItem(int Item, bool pVal) { Get(Item).Expanded = pVal; }
        public int get_ItemParent(int Item) { return Get(Item).Parent; }
        public void set_SelectItem(int Item, bool pVal) { Get(Item).Selected = pVal; }
        public int SelectCount { get { return myItems.Count(i => i.Selected); } }

        /// <summary>The Index-th selected item (in tree order), 0 past the last.</summary>
        public int get_SelectedItem(int Index)
        {
            List<Item> selected = InOrder().Where(i => i.Selected).ToList();
            return Index >= 0 && Index < selected.Count ? selected[Index].Handle : 0;
        }

        /// <summary>The widest text in a column, in pixels (about 7 a character, plus a margin).</summary>
        internal int TextWidth(int column)
        {
            int chars = myItems.Select(i => Convert.ToString(i.Caption(column)) ?? "").Select(s => s.Split('\n').Max(l => l.Length)).DefaultIfEmpty(0).Max();
            return chars * 7 + 8;
        }

        /// <summary>The first child of the item, 0 when it has none.</summary>
        public int get_ItemChild(int Item)
        {
            Item child = myItems.FirstOrDefault(i => i.Parent == Item);
            return child == null ? 0 : child.Handle;
        }

        /// <summary>The item at a position of the list (in tree order), 0 past the end.</summary>
        public int get_ItemByIndex(int Index)
        {
            List<Item> all = InOrder();
            return Index >= 0 && Index < all.Count ? all[Index].Handle : 0;
        }

        /// <summary>Adds a bar of a bar kind to an item, from DateStart to DateEnd, under a key (default "").</summary>
        public void AddBar(object Item, object BarName, object DateStart, object DateEnd, object Key = null, object Text = null)
        {
            Item item = Get(Item);
            string key = KeyOf(Key);
            item.Bars.RemoveAll(b => KeyOf(b.Key) == key);
            item.Bars.Add(new BarOfItem { Name = KeyOf(BarName), Key = Key == Type.Missing ? null : Key, Start = Convert.ToDateTime(DateStart), End = Convert.ToDateTime(DateEnd), Text = Text });
        }

        public object get_ItemBar(object Item, object Key, ItemBarPropertyEnum Property)
        {
            object v;
            return FindBar(Item, Key).Properties.TryGetValue(Property, out v) ? v : null;
        }

        public void set_ItemBar(object Item, object Key, ItemBarPropertyEnum Property, object pVal) { FindBar(Item, Key).Properties[Property] = pVal; }

        private BarOfItem FindBar(object item, object key)
        {
            string k = KeyOf(key);
            BarOfItem bar = Get(item).Bars.FirstOrDefault(b => KeyOf(b.Key) == k);
            if (bar == null) throw new ArgumentException("Item " + item + " has no bar '" + k + "'.");
            return bar;
        }

        /// <summary>Links the bar StartBarKey of StartItem to the bar EndBarKey of EndItem.</summary>
        public void AddLink(object LinkKey, int StartItem, object StartBarKey, int EndItem, object EndBarKey)
        {
            Get(StartItem);
            Get(EndItem);
            myLinks[KeyOf(LinkKey)] = new Link { StartItem = StartItem, StartBarKey = StartBarKey, EndItem = EndItem, EndBarKey = EndBarKey };
        }

        public void set_Link(object LinkKey, LinkPropertyEnum Property, object pVal)
        {
            Link link;
            if (!myLinks.TryGetValue(KeyOf(LinkKey), out link)) throw new ArgumentException("No link '" + KeyOf(LinkKey) + "'.");
            link.Properties[Property] = pVal;
        }

        public int LinkCount { get { return myLinks.Count; } }

        /// <summary>All item handles, in tree order.</summary>
        public IEnumerator GetEnumerator() { return new ArrayList(InOrder().Select(i => i.Handle).ToList()).GetEnumerator(); }

        internal List<Item> InOrder()
        {
            var result = new List<Item>();
            AddChildren(0, result);
            return result;
        }

        private void AddChildren(int parent, List<Item> result)
        {
            foreach (Item item in myItems.Where(i => i.Parent == parent).ToList())
            {
                result.Add(item);
                AddChildren(item.Handle, result);
            }
        }

        /// <summary>An item shows when every item above it is expanded.</summary>
        internal bool IsShown(Item item)
        {
            for (int p = item.Parent; p != 0; p = Get(p).Parent)
                if (!Get(p).Expanded) return false;
            return true;
        }

        internal int Depth(Item item)
        {
            int depth = 0;
            for (int p = item.Parent; p != 0; p = Get(p).Parent) depth++;
            return depth;
        }
    }
}
