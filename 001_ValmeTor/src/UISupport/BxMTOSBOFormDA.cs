#region Using directives

using System;
using System.Windows.Forms;
using System.Data;

using BxLib;
using SAPbouiCOM;
using BxDALInterfaces;
using BxPPSBOImplementations;
using BxLibCore;
using BxPPSLocalization;
using DataColumn = System.Data.DataColumn;

#endregion

namespace ValmeTor.UISupport
{
	/// <summary>
	/// Spezieller Klient von <c> BxMTOFormGenerator.BxMTOFormGenerator</c>, der die Funktionalität zum
	/// Füllen eines Eingabeformulars zur Verfügung stellt.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Diese Unterklasse übernimmt im MVC-Paradigma die Rolle des Controllers. Welches Model gefüllt
	/// wird, ergibt sich aus der Fall, wird also
	/// der Klasse zur Laufzeit bekannt gemacht. Das View wird durch das SBO-Formular reprädentiert.
	/// </para>
	/// <para>
	/// Dieser Formulargeneratorklässe adaptiert den Formulargenerator für die Verwendung im SAP-BO (Open-UI)-Kontext.
	/// </para>
	/// </remarks>
	public class BxMTOSBOFormDA : BxMTOFormDA
	{
		#region Private data
		
		/// <summary>
		/// The form title as it was before the extension note was added; FormCaption is built from
		/// it.
		/// </summary>
		protected string myInitialSBOFormTitle;
		
		#endregion

		#region Properties

		/// <summary>
		/// Anwendungsklasse
		/// </summary>
		public new ValmeTor App
		{
			get
			{
				return (ValmeTor)base.App;
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Konstruktor, falls der Formulargenerator im Kontext benutzt werden soll.
		/// </summary>
		/// <param name="app">Die Anwendungsklasse.</param>
		public BxMTOSBOFormDA(
			BxApplication app,
			SAPbouiCOM.Form frm
			)
			:
			this(app, frm, null)
		{ }

		/// <summary>
		/// Konstruktor, falls der Formulargenerator im Kontext benutzt werden soll.
		/// </summary>
		/// <param name="app">Die Anwendungsklasse.</param>
		/// <param name="instanceParam">Ein Parameter, der an die Basisklasse weitergereicht wird.</param>
		public BxMTOSBOFormDA(
			BxApplication app,
			SAPbouiCOM.Form frm,
			Object instanceParam
			)
			:
			base(app, frm, instanceParam)
		{ }
		#endregion
		
		/// <summary>
		/// Liefert die Formulartitel für das Formular. Der Erweiterungshinweis wird angehängt.
		/// </summary>
		public virtual String FormCaption { 
			get { 
				// Until InitializeComponent runs, the base title is null, so the caption holds
				// only the extension note.
				return myInitialSBOFormTitle + BxPPSLocalization.L.ExtendedByMelnomexBXMTO;
			}
		}
		
		#region Internal (Architectural) functions
		
		/// <summary>
		/// The title must be read before FormCaption is used, because FormCaption is derived from
		/// it. If the form already carries the extended title, the note is removed from the base
		/// first, so that it appears only once.
		/// </summary>
		public override void InitializeComponent()
		{
			// SAP-Formulartitel um den Erweiterungshinweis ergaenzen
			myInitialSBOFormTitle = SBOForm.Title;
			String note = BxPPSLocalization.L.ExtendedByMelnomexBXMTO;
			if (myInitialSBOFormTitle != null && !String.IsNullOrEmpty(note) && myInitialSBOFormTitle.EndsWith(note, StringComparison.Ordinal))
				myInitialSBOFormTitle = myInitialSBOFormTitle.Substring(0, myInitialSBOFormTitle.Length - note.Length);
			if (SBOForm.Title != FormCaption)
				SBOForm.Title = FormCaption;
			
			base.InitializeComponent();
		}

	   
		#endregion
		
		#region Accessing Database Data in SAPbouiCOM.Form object model
		
		/// <summary>
		/// Lese Wert einer Datenspalten im Kontext des aktuellen Formulars.
		/// </summary>
		/// <remarks>
		/// Diese Methode sollte immer verwendet werden, um den Nachrichten,
		/// die aus einem SBO_EVENT_VALIDATE_BEFORE_ACTION Ereignis abgeleitet sind, den Wert
		/// einer Datenspalte zu entnehmen.
		/// Die Methode liefert den Wert des ersten Datenrecords der Datenquelle zurueck. Das Trimming ist zulaessig, da
		/// eine Eigenschaft von Datenspalten alphanumerischen Types in SAP Backones
		/// ueberhaupt darin besteht, keine White-Spaces zu enthalten.
		/// </remarks>
		/// <param name="col">Datenspalte im Datenschema vom BxPPSDataSet</param>
		/// <returns>Der Wert der Datenspalte</returns>
		public String GetDBDataColumnValueAsString(DataColumn col)
		{
			// Always reads row 0 of the database data source that matches the table of the column.
			// The table and column names come from the dataset schema.
			String val = SBOFormDBDataSources.Item(BxCoreUtility.DBTableName(col.Table)).GetValue(BxCoreUtility.DBColumnName(col), 0);
			// Only trailing whitespace is trimmed; leading blanks stay.
			return val.TrimEnd(null);
		}
		 
		#endregion
		
	}
}
