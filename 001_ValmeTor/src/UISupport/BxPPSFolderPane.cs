/*
 * Folder pane that passes its constructor arguments unchanged to BxFolderPane and exposes the
 * application's service manager under its BxPPSServiceManager type.
 */
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using BxExtensionModulesInterfaces;

namespace ValmeTor.UISupport
{
	public class BxPPSFolderPane: BxFolderPane
	{
		public BxPPSFolderPane(
			BxApplication app, BxTabStrip parent, string caption, string uid, int boxStacks
			):
			base(app, parent, caption, uid, boxStacks) 
		{
		}

		public new global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager ServiceManager
		{
			get
			{
				// The cast throws InvalidCastException if App.ServiceManager holds a different
				// type.
				return (BxPPSServiceManager)base.App.ServiceManager;
			}
		}
	}
}
