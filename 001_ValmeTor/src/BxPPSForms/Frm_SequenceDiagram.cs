using System.Data;

using SAPbouiCOM;

using BxLib;
using BxLibCore;
using BxPPSLocalization;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms {
	/// <summary>
	/// Representa el diagrama de Gantt (máquina del tiempo) de las secuencias de una orden de producción.
	/// </summary>
	public class Frm_SequenceDiagram : BxPPSFormDA, IFrm_SequenceDiagram {
		/// <summary>
		/// Código de tipo de formulario para mostrar el diagrama de secuencias.
		/// </summary>
		public new const string FORM_TYPE_CODE = "BXPPSPSQDG";

		/// <summary>
		/// UID del botón Cerrar.
		/// </summary>
		public const string UID_BTCLOSE = "BXCLOSE";
		/// <summary>
		/// UID del botón Imprimir.
		/// </summary>
		public const string UID_BTPRINT = "BXPRINT";
		/// <summary>
		/// UID del botón Ampliar/Reducir todos.
		/// </summary>
		public const string UID_BTEXPANDALL = "BXEXPND";

		/// <summary>
		/// Componente ActiveX del diagrama de Gantt
		/// </summary>
		protected EXGANTTLib.Gantt myGantt;
		/// <summary>
		/// Componente ActiveX de impresión
		/// </summary>
		protected EXPRINTLib.Print myPrint;
		/// <summary>
		/// Item del formulario que aloja el diagrama de Gantt
		/// </summary>
		protected ExGantt myGanttActiveXItem;
		/// <summary>
		/// Item del formulario que aloja el componente de impresión
		/// </summary>
		protected ExPrint myPrintActiveXItem;
		/// <summary>
		/// DocEntry de la Orden de producción mostrada
		/// </summary>
		protected int myDocEntry;

		protected BxPPSProdOrderFKFieldSet myProdOrderDocNum;
		protected BxPPSItemFKFieldSet myMainProduct;
		protected BxPPSDateTimeFieldSet myBeginDateTime;
		protected BxPPSDateTimeFieldSet myDueDateTime;

		protected BxPPSMRPStatistics myMRPStats;

		public new ValmeTor App {
			get { return (ValmeTor)base.App; }
		}

		public int DocEntry {
			get { return myDocEntry; }
		}

		public BxPPSMRPStatistics MRPStats {
			get { return myMRPStats; }
		}

		public EXGANTTLib.Gantt Gantt {
			get { return myGantt; }
		}

		public EXPRINTLib.Print Print {
			get { return myPrint; }
		}

		public Gantt_OperationSequenceDiagram GanttEngine { get; private set; }

		/// <summary>
		/// Crea un nuevo diagrama de secuencias.
		/// </summary>
		/// <param name="docEntry">DocEntry de la Orden de Producción</param>
		public Frm_SequenceDiagram(BxApplication app, int docEntry)
			: this(app, docEntry, null) {
		}

		/// <summary>
		/// Crea un nuevo diagrama de secuencias.
		/// </summary>
		/// <param name="docEntry">DocEntry de la Orden de Producción</param>
		/// <param name="mrpStats">Referecia opcional a las estadísticas </param>
		public Frm_SequenceDiagram(BxApplication app, int docEntry, BxPPSMRPStatistics mrpStats)
			: base(app, BxFormBorderStyle.fbs_Sizeable, FORM_TYPE_CODE, L.OperationsSequenceDiagram, 1000, 800, OpenFormModeEnum.AlwaysNew, null, new object[] { docEntry, mrpStats }) {
		}

		/// <summary>
		/// Holds the series used to filter the order picker; it starts as BxCoreUtility.NULL_Int
		/// until an order is shown or picked.
		/// </summary>
		int myProductionOrderSeries = BxCoreUtility.NULL_Int;

		#region BxFormUImp members

		/// <summary>
		/// Inicializa los componentes visuales del formulario.
		/// </summary>
		public override void InitializeComponent() {
			SBOForm.AutoManaged = false;
			base.InitializeComponent();

			// Cabecera de la ventana con datos de Orden de producción:

			BxItemBox fieldsBox = new BxItemBox(App, this, new BxLayoutConditions(BxItemBoxOrientationEnum.Vertical, true, 5, false));

			(myProdOrderDocNum = AddProdOrderFKFieldSet(fieldsBox, 
				BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn),
				BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, false),
				true, false, false, true)).Enable = false;

			(myMainProduct = AddItemFKFieldSet(fieldsBox,
				BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn),
				BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn, false),
				true, false, false, false)).Enable = false;

			myBeginDateTime = AddDateTimeFieldSet(fieldsBox, 
				BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.BeginDateColumn),
				BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.BeginTimeColumn),
				BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.BeginDateColumn, false),
				true, false, false);
			myBeginDateTime.Enable = false;
			myBeginDateTime.RightDataEntryItem.Enabled = false;

			myDueDateTime = AddDateTimeFieldSet(fieldsBox,
				BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn),
				BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn),
				BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn, false),
				true, false, false);
			myDueDateTime.Enable = false;
			myDueDateTime.RightDataEntryItem.Enabled = false;

			// Diagrama:

			fieldsBox = new BxItemBox(App, this, new BxLayoutConditions(BxItemBoxOrientationEnum.Vertical, false, 5, true));

			myGanttActiveXItem = new ExGantt(App, this, new BxLayoutConditions(BxItemBoxOrientationEnum.Horizontal, true, 5, false), "TXGNTT", SBOForm.ClientHeight -100);
			myGantt = myGanttActiveXItem.Gantt;

			myPrintActiveXItem = new ExPrint(App, this, new BxLayoutConditions(BxItemBoxOrientationEnum.Horizontal, true, 5, false), "TXPRNT", 1);
			myPrint = myPrintActiveXItem.Print;
			myPrintActiveXItem.ActiveXItem.Visible = false;

			// Los campos de cabecera no afectan al modo del formulario:

			myProdOrderDocNum.DataEntryItem.AffectsFormMode = false;
			myProdOrderDocNum.RightDataEntryItem.AffectsFormMode = false;
			myMainProduct.DataEntryItem.AffectsFormMode = false;
			myMainProduct.RightDataEntryItem.AffectsFormMode = false;
			myBeginDateTime.DataEntryItem.AffectsFormMode = false;
			myBeginDateTime.RightDataEntryItem.AffectsFormMode = false;
			myDueDateTime.DataEntryItem.AffectsFormMode = false;
			myDueDateTime.RightDataEntryItem.AffectsFormMode = false;

			// Añadimos los botones
			AddButton(L.Close, UID_BTCLOSE);
			AddButton(L.Print, UID_BTPRINT);
			AddButton(L.ExpandCollapseAll, UID_BTEXPANDALL);
		}

		#endregion

		#region BxPPSFormDA members -----------------------------------------------------

		protected override void PreInitialize(object instanceParam) {
			object[] instanceParams = (object[])instanceParam;
			// The constructor packs the arguments as { docEntry, mrpStats }, so the indexes here
			// must match that order; "as" leaves the statistics null for any other type.
			myMRPStats = instanceParams[1] as BxPPSMRPStatistics; //puede ser nulo.
			// The DocEntry of the shown order is kept with or without MRP statistics.
			myDocEntry = (int)instanceParams[0];

			// Fields are set before the base call so that they are already available while the
			// base initialization runs.
			base.PreInitialize(instanceParam);
		}

		public void InitializeHeaders(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder) {
			myProdOrderDocNum.SetValuesForProdOrder(prodOrder);
			// The series of the shown order becomes the default filter for the order picker.
			myProductionOrderSeries = prodOrder.SeriesSBO;

			// Only the item code is stored on the order, so the item is loaded to fill the product
			// field.
			var item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, prodOrder.ItemNoSBO);
			myMainProduct.SetValuesForItem(item);

			myBeginDateTime.SetValuesForDateAndTime(prodOrder.BeginDate, prodOrder.BeginTime);
			myDueDateTime.SetValuesForDateAndTime(prodOrder.DueDateSBO, prodOrder.DueTime);
		}

		/// <summary>
		/// Procesando el evento de los CFLs.
		/// </summary>
		public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context) {

			base.OnCFLElementsPicked(result, context);

			if (context.ItemUID == myProdOrderDocNum.DataEntryItemUniqueID) {
				// After a pick, the series is read back from the series combo box so that later
				// list filters use it.
				myProductionOrderSeries = GetCurrentSeriesProductionOrder();
			}
		}

		private int GetCurrentSeriesProductionOrder() {
			return BxCoreUtility.ToInt(myProdOrderDocNum.SeriesComboBox.Selected.Value);
		}

		public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po) {
			base.OnProdOrderDocNumChanged(uid, po);
			if (uid == myProdOrderDocNum.DataEntryItemUniqueID) {
				// A typed document number also updates the series, so the next list stays filtered
				// to the order's series.
				myProductionOrderSeries = po.SeriesSBO;
			}
		}

		/// <summary>
		/// Obtener en solicitud de serie para los FC de Orden de producción.
		/// </summary>
		/// <param name="editTextUID"></param>
		public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID) {
			// Only the production order field of this form uses the current series; other fields
			// fall back to the base behaviour.
			if (myProdOrderDocNum.DataEntryItemUniqueID == editTextUID) {
				return GetCurrentSeriesProductionOrder();
			} else {
				return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
			}
		}

		#endregion

		#region Gestores de Eventos -----------------------------------------------------
		/// <summary>
		/// Botón de enlace a la orden de producción.
		/// </summary>
		public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			base.ItemEvent_Click(eventData, bubbleEvent);
			if (eventData.BeforeAction) {
				if (eventData.ItemUID == myProdOrderDocNum.LinkedButtonUniqueID) {
					// The default link action is cancelled and the standard production order form
					// is opened instead, using the absolute entry of the order held by the Gantt
					// engine.
					bubbleEvent.Value = false;
					App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, GanttEngine.ProductionOrder.AbsoluteEntrySBO.ToString());
				}
			}
		}

		/// <summary>
		/// Filtra el CFL de la orden de producción por serie y estado.
		/// </summary>
		public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {

			base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

			if (eventData.BeforeAction) {
				if (eventData.ItemUID == myProdOrderDocNum.DataEntryItemUniqueID) {
					ChooseFromList cfl = myProdOrderDocNum.SBOFormChooseFromLists.Item(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn));
					Conditions cons = cfl.GetConditions();
					// Existing conditions are replaced by an empty set on every request, so
					// filters from an earlier pick never pile up.
					cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");
					int series = GetCurrentSeriesProductionOrder();
					Condition cond;
					// A non-positive series adds no series filter, and the list then shows
					// released orders of every series.
					if (series > 0) {
						cond = cons.Add();
						cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
						cond.Operation = BoConditionOperation.co_EQUAL;
						cond.CondVal = series.ToString();
						// The AND relationship joins this condition to the status condition that
						// always follows it.
						cond.Relationship = BoConditionRelationship.cr_AND;
					}
					// The status condition is always added, so only released orders can ever be
					// picked.
					cond = cons.Add();
					cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn);
					cond.Operation = BoConditionOperation.co_EQUAL;
					cond.CondVal = BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released);
					cfl.SetConditions(cons);
				}
			}
		}

		/// <summary>
		/// Botones.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
			if (!eventData.BeforeAction) {
				if (eventData.ItemUID == UID_BTCLOSE) Close();
				else if (eventData.ItemUID == UID_BTPRINT) GanttEngine.Print();
				else if (eventData.ItemUID == UID_BTEXPANDALL) GanttEngine.ExpandOrCollapseAll();
			}
		}

		public override void FormEvent_FormResize(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			base.FormEvent_FormResize(eventData, bubbleEvent);
			// Resize events can report a zero client size, and such sizes are skipped so the chart
			// is not shrunk to nothing.
			if (SBOForm.ClientWidth != 0 && SBOForm.ClientHeight != 0) {
				myGanttActiveXItem.ActiveXItem.Width = SBOForm.ClientWidth;
				// The 100 pixels left for the header fields and buttons match the height given to
				// the chart in InitializeComponent.
				myGanttActiveXItem.ActiveXItem.Height = SBOForm.ClientHeight - 100;
			}
		}

		#endregion

		protected override void AfterLoadCompleted() {
			base.AfterLoadCompleted();

			// The engine is created only after loading has completed, so the print, expand and
			// link actions rely on it existing by then.
			GanttEngine = new Gantt_OperationSequenceDiagram(this);
			// The form opens in Ok mode because the header fields are read-only and do not change
			// the form mode.
			FormMode = BxFormMode.Ok;
		}
	}
}
