/*
 * Wraps an existing system form with type code 65213 to add an undo menu action. Matrix and column
 * handles are looked up once and cached in fields. PreInitialize marks the U_BXPUndon field for
 * disabling in the UDF form before the base initialisation runs. MenuEventHandler calls the
 * virtual OnUndoButtonPressed for the BXPUNDOI menu, and GetDocEntry reads the document key from
 * the OIGE data source.
 */
using BxLib;
using BxPPSBLLModules;
using BxPPSBLLModules.Manufacturing;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSFlexProdMonitor;
using BxPPSLocalization;
using SAPbouiCOM;


namespace ValmeTor.BxPPSForms
{
	public class SBOFrm_IssueForProduction : BxPPSSBOForm
	{
		public const string FORM_TYPE_CODE = "65213";
		public const string UID_Matrix = "13";
		public const string COLID_DocumentNumber = "61";
		public const string COLID_DocumentLine = "60";
		public const string COLID_Quantity = "9";

		protected Matrix myMatrixCached = null;
		protected Column myDocumentNumberColumnCached = null;
		protected Column myDocumentLineCached = null;
		protected Column myQuantityColumnCached = null;

		#region Initialisation du Form

		protected override void PreInitialize( object instanceParam )
		{
			myUIDsToDisableInUDFForm.Add( "U_BXPUndon" );
			base.PreInitialize( instanceParam );
		}
		#endregion

		#region Properties

		#region SBO

		/// <summary>
		/// Each accessor fetches its item or column on first use and returns the cached object
		/// after that. Columns are reached through Matrix, so the matrix is resolved first.
		/// </summary>
		protected Matrix Matrix
		{
			get
			{
				if( myMatrixCached == null ) myMatrixCached = ( Matrix )FindItem( UID_Matrix ).Specific;
				return myMatrixCached;
			}
		}

		protected Column DocumentNumberColumn
		{
			get
			{
				if( myDocumentNumberColumnCached == null ) myDocumentNumberColumnCached = Matrix.Columns.Item( COLID_DocumentNumber );
				return myDocumentNumberColumnCached;
			}
		}

		protected Column DocumentLineColumn
		{
			get
			{
				if( myDocumentLineCached == null ) myDocumentLineCached = Matrix.Columns.Item( COLID_DocumentLine );
				return myDocumentLineCached;
			}
		}

		protected Column QuantityColumn
		{
			get
			{
				if( myQuantityColumnCached == null ) myQuantityColumnCached = Matrix.Columns.Item( COLID_Quantity );
				return myQuantityColumnCached;
			}
		}

		#endregion

		#endregion

		#region Constructeur

		public SBOFrm_IssueForProduction( BxApplication app, Form form )
			: base( app, form ) { }

		#endregion

		#region Gestion des évènements

		public override void MenuEventHandler( BxMenuEvent eventData, BxBubbleEvent bubbleEvent )
		{
			base.MenuEventHandler( eventData, bubbleEvent );

			// Skipped once bubbleEvent has been set false; undo runs only after the menu action,
			// not before it.
			if( bubbleEvent.Value )
			{
				if( !eventData.BeforeAction )
				{
					if( eventData.MenuUID == "BXPUNDOI" ) OnUndoButtonPressed();
				}
			}
		}

		#endregion

		protected int GetDocEntry()
		{
			// int.Parse throws if the DocEntry value is empty or not numeric.
			return int.Parse( GetDBDSValue( "OIGE", "DocEntry" ) );
		}

		#region Undo

		/// <summary>
		/// Empty here; because it is virtual, a derived form can supply the undo behaviour.
		/// </summary>
		protected virtual void OnUndoButtonPressed()
		{
		}

		#endregion
	}
}
