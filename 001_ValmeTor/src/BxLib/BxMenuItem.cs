using System;

namespace BxLib
{
    public enum BxMenuType
    {
        String = 1,
        PopUp = 2,
        Separator = 3,
    }

    /// <summary>A menu entry of the host's menu bar.</summary>
    public class BxMenuItem
    {
        private readonly SAPbouiCOM.MenuItem mySBOMenuItem;

        public BxMenuItem(SAPbouiCOM.MenuItem sboMenuItem)
        {
            mySBOMenuItem = sboMenuItem;
        }

        public SAPbouiCOM.MenuItem SBOMenuItem { get { return mySBOMenuItem; } }

        public string UID { get { return mySBOMenuItem.UID; } }

        /// <summary>Activates the entry as if the user chose it.</summary>
        public void Activate()
        {
            mySBOMenuItem.Activate();
        }

        /// <summary>The entry with the given ID directly under this popup, or null.</summary>
        public BxMenuItem SubMenuItem(string uid)
        {
            SAPbouiCOM.Menus subMenus = mySBOMenuItem.SubMenus;
            if (subMenus == null || !subMenus.Exists(uid))
                return null;
            return new BxMenuItem(subMenus.Item(uid));
        }
    }
}
