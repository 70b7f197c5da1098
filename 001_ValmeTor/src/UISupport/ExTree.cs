using System;
using EXTREELib;
using BxLib;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Erweitere ActiveX-Klasse für das .NET-Control vom Typ "Exontrol.Tree".
	/// </summary>
	/// <remarks>
	/// <para>
	/// Zur Verwendung muss eine Registry-Entry auf dem Client-Rechner vorhanden sein, die aus der Datei
	/// </para>
	/// <para>EXTREE_SDK_ENTERPRISE_2010v53\Bin\NET3.5\Exontrol.Tree.reg</para>
	/// <para>
	/// generiert wurde.
	/// </para>
	/// <para>
	/// Ausserdem muss beim Deployment für Excel-Addins der Customization Tool von Exontrol verwendet werden, um
	/// die ActicX-Register-Entry in der Excel-Registry zu erstellen.
	/// </para>
	/// </remarks>
	public class ExTree : BxActiveX
	{
		#region Constructor

		/// <summary>
		/// The control is created through the "Exontrol.Tree" ProgID, so the registry entry above
		/// must exist on the client.
		/// </summary>
		public ExTree(
			BxApplication app,
			BxUIComponent parent,
			BxLayoutConditions layoutConditions,
			String uid, int height
		)
		:
			base(app, parent, layoutConditions, uid, height, "Exontrol.Tree", true)
		{
		}
		#endregion

		#region Public Interface

		public Tree Tree
		{
			get
			{
				// Casts the hosted ActiveX object, and throws if it is not a Tree.
				return (Tree) Object;
			}
		}		
		#endregion
	}
}
