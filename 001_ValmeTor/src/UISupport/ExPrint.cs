using System;
using EXPRINTLib;
using BxLib;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Erweitere ActiveX-Klasse für das .NET-Control vom Typ "Exontrol.Print".
	/// </summary>
	/// <remarks>
	/// <para>
	/// Zur Verwendung muss eine Registry-Entry auf dem Client-Rechner vorhanden sein, die aus der Datei
	/// </para>
	/// <para>EXPRINT_SDK_ENTERPRISE_2010v91\Bin\NET3.5\Exontrol.Print.reg</para>
	/// <para>
	/// generiert wurde.
	/// </para>
	/// <para>
	/// Ausserdem muss beim Deployment für Excel-Addins der Customization Tool von Exontrol verwendet werden, um
	/// die ActicX-Register-Entry in der Excel-Registry zu erstellen.
	/// </para>
	/// </remarks>
	public class ExPrint : BxActiveX
	{
		#region Constructor

		/// <summary>
		/// The control is created through the "Exontrol.Print" ProgID, so the registry entry above
		/// must exist on the client.
		/// </summary>
		public ExPrint(
			BxApplication app,
			BxUIComponent parent,
			BxLayoutConditions layoutConditions,
			String uid, int height
		)
		:
			base(app, parent, layoutConditions, uid, height, "Exontrol.Print", true)
		{
		}
		#endregion

		#region Public Interface

		public Print Print
		{
			get
			{
				// Casts the hosted ActiveX object, and throws if it is not a Print.
				return (Print) Object;
			}
		}		
		#endregion
	}
}
