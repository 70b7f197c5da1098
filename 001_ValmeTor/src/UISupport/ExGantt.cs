using System;
using EXGANTTLib;
using BxLib;

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Erweitere ActiveX-Klasse für das .NET-Control vom Typ "Exontrol.Gantt".
	/// </summary>
	/// <remarks>
	/// <para>
	/// Zur Verwendung muss eine Registry-Entry auf dem Client-Rechner vorhanden sein, die aus der Datei
	/// </para>
	/// <para>EXGANTT_SDK_ENTERPRISE_2010v1.35\Bin\NET3.5\Exontrol.Gantt.reg</para>
	/// <para>
	/// generiert wurde.
	/// </para>
	/// <para>
	/// Ausserdem muss beim Deployment für Excel-Addins der Customization Tool von Exontrol verwendet werden, um
	/// die ActicX-Register-Entry in der Excel-Registry zu erstellen.
	/// </para>
	/// </remarks>
	public class ExGantt : BxActiveX
	{
		#region Constructor

		/// <summary>
		/// The last two base arguments are the control's ProgID and a flag, passed the same way in
		/// all three control wrappers.
		/// </summary>
		public ExGantt(
			BxApplication app,
			BxUIComponent parent,
			BxLayoutConditions layoutConditions,
			String uid, int height
		)
		:
			base(app, parent, layoutConditions, uid, height, "Exontrol.Gantt", true)
		{
		}
		#endregion

		#region Public Interface

		public Gantt Gantt
		{
			get
			{
				// Casts the hosted ActiveX object, and throws if it is not a Gantt.
				return (Gantt) Object;
			}
		}		
		#endregion
	}
}
