/*
 * Lets the user pick three calculation options for one sales document and then hands off to the
 * results form. Subclasses supply the document's lines and its type. The base reads each checkbox
 * through a property that looks the item up once and caches it. After loading, the checkboxes are
 * filled from the configuration service. Pressing OK passes the lines, the type, the document key
 * and the current checkbox states to the UI factory, then closes this form and stops the event.
 */
using BxLib;
using BxLibCore;
using BxPPSLocalization;

using BxPPSDataSets;

using BxPPSBLLModules.MaCC;

using ValmeTor.UISupport;

using SAPbouiCOM;



namespace ValmeTor.BxPPSForms
{
	[BxWinFormsDesignerControl]
	public abstract class Frm_CalculateSalesBase : BxPPSFormDA
	{
		/// <summary>
		/// Das aktuelle Verkaufsdokument.
		/// </summary>
		protected int												myDocEntry;
		/// <summary>
		/// Each UID constant is used both as the checkbox item's UID and as its bound field in
		/// InitializeComponent; the matching field caches the item once it has been looked up.
		/// </summary>
		public const string UID_UseSchemasInRecursiveBoMs = "BXPUSRB";
		protected CheckBox											myUseSchemasInRecursiveBoMs;
		public const string UID_TraceCalculatedValues = "BXPTCV";
		protected CheckBox											myTraceCalculatedValues;
		public const string UID_OverwriteCalculationBaseQuantityInSubBoMs = "BXPOCQSB";
		protected CheckBox											myOverwriteCalculationBaseQuantityInSubBoMs;
		public const string UID_ButtonOK = "BXPOK";
		
		
		
		public abstract BxPPSDataSet.ISales_LinesDataTable Sales_LinesDataTable { get; }
		public abstract int DocType { get; }
		
		
		
		/// <summary>
		/// The first read looks the item up by UID and caches it, so the form's items must already
		/// exist; the other two properties work the same way.
		/// </summary>
		public bool UseSchemasInRecursiveBoMs
		{
			get
			{
				if ( myUseSchemasInRecursiveBoMs == null ) myUseSchemasInRecursiveBoMs = (CheckBox) FindItem( UID_UseSchemasInRecursiveBoMs ).Specific;
				return myUseSchemasInRecursiveBoMs.Checked;
			}
		}
		
		public bool TraceCalculatedValues
		{
			get
			{
				if ( myTraceCalculatedValues == null ) myTraceCalculatedValues = (CheckBox) FindItem( UID_TraceCalculatedValues ).Specific;
				return myTraceCalculatedValues.Checked;
			}
		}
		
		public bool OverwriteCalculationBaseQuantityInSubBoMs
		{
			get
			{
				if ( myOverwriteCalculationBaseQuantityInSubBoMs == null ) myOverwriteCalculationBaseQuantityInSubBoMs = (CheckBox) FindItem( UID_OverwriteCalculationBaseQuantityInSubBoMs ).Specific;
				return myOverwriteCalculationBaseQuantityInSubBoMs.Checked;
			}
		}
		
		
		
		public Frm_CalculateSalesBase( BxApplication app,
												string title,
												string FORM_TYPE_CODE,
												int docEntry ) :
			base( app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, title, 300, 100, 1, null, docEntry )
		{
			// Marking these items as not affecting form mode keeps a checkbox toggle or an OK
			// press from switching the form's mode.
			FindItem( UID_UseSchemasInRecursiveBoMs ).AffectsFormMode = false;
			FindItem( UID_TraceCalculatedValues ).AffectsFormMode = false;
			FindItem( UID_OverwriteCalculationBaseQuantityInSubBoMs ).AffectsFormMode = false;
			FindItem( OKButtonID ).AffectsFormMode = false;
		}
		
		
		
		#region BxForm Stuff
		protected override void PreInitialize( object instanceParam )
		{
			base.PreInitialize( instanceParam );
			
			// The instance parameter must be a boxed int, or the cast throws.
			myDocEntry = (int) instanceParam;
		}
		
		
		public override void InitializeComponent()
		{
			BxItemBox			iBox = new BxItemBox( App, this, false, false, 0.1, new BxLayoutConditions( 1, true, 5, false ) );
			iBox.AddLabeledCheckbox( L.MaCCRecurseSameSchema, UID_UseSchemasInRecursiveBoMs, UID_UseSchemasInRecursiveBoMs );
			iBox.AddLabeledCheckbox( L.MaCCTraceCalculations, UID_TraceCalculatedValues, UID_TraceCalculatedValues );
			iBox.AddLabeledCheckbox( L.OverrideChildBoMBaseQuantities, UID_OverwriteCalculationBaseQuantityInSubBoMs, UID_OverwriteCalculationBaseQuantityInSubBoMs );
			
			AddOKButton();
			AddCancelButton();
			
			base.InitializeComponent();
		}
		

		protected override void AfterLoadCompleted()
		{
			// Fetches the checkboxes
			object		placeHolder = UseSchemasInRecursiveBoMs;
			placeHolder = TraceCalculatedValues;
			placeHolder = OverwriteCalculationBaseQuantityInSubBoMs;
			
			// These assignments depend on the three property reads above having filled the cached
			// fields, which are null until then.
			myUseSchemasInRecursiveBoMs.Checked = App.ServiceManager.ConfigService.SalesCalcUseSchemasInRecursiveBoMs;
			myTraceCalculatedValues.Checked = App.ServiceManager.ConfigService.SalesCalcTraceCalculatedValues;
			myOverwriteCalculationBaseQuantityInSubBoMs.Checked = App.ServiceManager.ConfigService.SalesCalcOverwriteCalculationBaseQuantityInSubBoMs;
			
			base.AfterLoadCompleted();
		}
		#endregion
		
		
		
		#region BxItemListener Stuff
		public override void ItemEvent_ItemPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			if ( eventData.BeforeAction )
			{
				if ( eventData.ItemUID == OKButtonID )
				{
					// The subclass queries Sales_LinesDataTable afresh here, and the checkbox
					// states are read at this moment. Setting the bubble to false stops the
					// default OK handling after the form has closed.
					App.ServiceManager.UIFactory.NewFrm_CalculateSalesResults( Sales_LinesDataTable, DocType, myDocEntry, UseSchemasInRecursiveBoMs, TraceCalculatedValues, OverwriteCalculationBaseQuantityInSubBoMs );
					Close();
					bubbleEvent.Value = false;
					return;
				}
			}
			
			base.ItemEvent_ItemPressed( eventData, bubbleEvent );
		}
		#endregion
	}
}
