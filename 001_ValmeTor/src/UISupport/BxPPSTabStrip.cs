/*
 * Tab strip that passes both constructors' arguments to BxTabStrip and adds folders as
 * BxPPSFolderPane, whose ServiceManager is typed as BxPPSServiceManager.
 */
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using BxExtensionModulesInterfaces;

namespace ValmeTor.UISupport
{
	public class BxPPSTabStrip: BxTabStrip
	{
		public BxPPSTabStrip(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions
			) 
			: base(app, parent, layoutConditions)
		{
		}

		public BxPPSTabStrip(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions,
			SAPbouiCOM.Item lastItem
			) 
			: base(app, parent, layoutConditions, lastItem)
		{
		}

		public BxPPSFolderPane AddFolder(
			string caption, string uid, int boxStacks
			)
		{
			// The strip is given only as the parent argument, and AddFolder keeps no reference to
			// the new pane.
			BxPPSFolderPane aFolder = new BxPPSFolderPane(App, this, caption, uid, boxStacks);
			return aFolder;
		}
	}
}
