using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A row of folder tabs, each showing its own pane of components: the panes lie on top of
    /// each other below the tabs and the host shows the one whose pane level the form is at.
    /// </summary>
    public class BxTabStrip : BxUIComponent
    {
        public const int TabWidth = 80;
        public const int TabHeight = 19;

        private readonly List<BxFolderPane> myPanes = new List<BxFolderPane>();
        private readonly SAPbouiCOM.Item myLastItem;

        public BxTabStrip(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions)
            : this(app, parent, layoutConditions, null)
        {
        }

        /// <param name="lastItem">An item of a host form the tabs are placed below (a system form the add-on extends).</param>
        public BxTabStrip(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, SAPbouiCOM.Item lastItem)
            : base(app, parent, layoutConditions)
        {
            myLastItem = lastItem;
        }

        public IList<BxFolderPane> Panes { get { return myPanes; } }

        public BxFolderPane AddFolder(string caption, string uid, int boxStacks)
        {
            return new BxFolderPane(App, this, caption, uid, boxStacks);
        }

        internal void AddPane(BxFolderPane pane)
        {
            if (myPanes.Count > 0)
                ((Folder)pane.FolderItem.Specific).GroupWith(myPanes[0].UniqueID);
            myPanes.Add(pane);
        }

        internal SAPbouiCOM.Item NewItem(string uid, BoFormItemTypes type)
        {
            return AddSBOItem(uid, type);
        }

        public override int Layout(int left, int top, int width)
        {
            if (myLastItem != null)
            {
                left = myLastItem.Left;
                top = myLastItem.Top + myLastItem.Height + 5;
            }
            int x = left;
            foreach (BxFolderPane pane in myPanes)
            {
                pane.FolderItem.Left = x;
                pane.FolderItem.Top = top;
                pane.FolderItem.Width = TabWidth;
                pane.FolderItem.Height = TabHeight;
                x += TabWidth;
            }
            int height = 0;
            foreach (BxFolderPane pane in myPanes)
                height = Math.Max(height, pane.Layout(left, top + TabHeight + 5, width));
            return TabHeight + 5 + height;
        }
    }

    /// <summary>One tab of a tab strip and the components on its pane.</summary>
    public class BxFolderPane : BxUIComponent
    {
        private readonly SAPbouiCOM.Item myFolderItem;
        private readonly int myPaneLevel;
        private readonly int myBoxStacks;

        public BxFolderPane(BxApplication app, BxTabStrip parent, string caption, string uid, int boxStacks)
            : base(app, parent, new BxLayoutConditions(1, true, 5, true))
        {
            myBoxStacks = boxStacks;
            myPaneLevel = parent.ContainerForm.NextPaneLevel();
            myFolderItem = parent.NewItem(uid, BoFormItemTypes.it_FOLDER);
            ((Folder)myFolderItem.Specific).Caption = caption;
            parent.AddPane(this);
            InitializeComponent();
        }

        /// <summary>Adds the pane's components; derived panes add theirs.</summary>
        public virtual void InitializeComponent()
        {
        }

        public SAPbouiCOM.Item FolderItem { get { return myFolderItem; } }
        public SAPbouiCOM.Folder Folder { get { return (Folder)myFolderItem.Specific; } }
        public string UniqueID { get { return myFolderItem.UniqueID; } }
        public int BoxStacks { get { return myBoxStacks; } }
        public override int PaneLevel { get { return myPaneLevel; } }

        /// <summary>A tab strip inside this pane.</summary>
        public BxTabStrip AddTabStrip(BxLayoutConditions layoutConditions)
        {
            return new BxTabStrip(App, this, layoutConditions);
        }

        /// <summary>Shows this pane: the form goes to its pane level and its tab is selected.</summary>
        public void Select()
        {
            Folder.Select();
            ContainerForm.SBOForm.PaneLevel = myPaneLevel;
        }
    }
}
