/*
 * Shows, for one top order and line, the tree of procurement recommendations and orders behind it
 * as a Gantt chart with a hierarchical item list. The constructor packs the top-order arguments,
 * PreInitialize unpacks them, and InitializeComponent builds the header fields and the Gantt
 * control. AfterLoadCompleted first resolves the real top order through LoadProcurementOrders,
 * then fills the header and calls InitializeGantt. InitializeGantt queries the reference rows,
 * builds an ORTreeNode tree from parent links, and draws it recursively. Each drawn bar key is
 * stored in myItemPartToRecommendation so that clicks on the chart can open the matching document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLibCore;
using BxLib;
using BxLib.Windows;
using BxLib.Data.Providers;
using BxLib.Data;
using SAP_UI = SAPbouiCOM;
using SAP_BO = SAPbobsCOM;

using BxPPSBOImplementations;
using BxPPSDALModules;
using BxPPSBLLModules;
using BxPPSDataSets;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class Frm_ProcurementGraph : global::ValmeTor.UISupport.BxMTOFormDA
	{
		/// <summary>
		/// The six arguments travel as one object array in this exact order, and PreInitialize
		/// reads them back by index 0 to 5, so both places must change together.
		/// </summary>
		public Frm_ProcurementGraph(BxApplication app, BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, int topOrderLineVisual, string mtoScenario)
			: base(app, BxFormBorderStyle.FixedSingle, "BXMTOPGR", L.MTOProcurementGraph, 900, 650, 3, null, new object[] { topOrderType, topOrderDocEntry, topOrderDocNumber, topOrderLineNumber, topOrderLineVisual, mtoScenario })
		{ }

		protected override void PreInitialize (object instanceParam)
		{
			base.PreInitialize (instanceParam);

			object[] @params = (object[]) instanceParam;

			// InitializeComponent reads myTopOrderType to choose the header field, so these fields
			// have to be set before the components are built.
			myTopOrderType = (BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum) @params [0];
			myTopOrderDocEntry = (int) @params [1];
			myTopOrderDocNumber = (int) @params [2];
			myTopOrderLineNumber = (int) @params [3];
			myTopOrderLineVisual = (int) @params [4];
			myMTOScenario = (string) @params [5];
			// The map starts empty for each form. DrawRefTree fills it with bar key to node, and
			// OnDiagramMouseDown reads it.
			myItemPartToRecommendation = new BxDictionary<int, ORTreeNode> ();
		}

		#region DataItems

		protected BxLabeledItem myTopOrderDocNumItem;
		protected BxLabeledItem myTopOrderLineItem;
		protected BxLabeledItem myMTOScenarioItem;
		protected EXGANTTLib.Gantt myGantt;
		protected ExGantt myGanttActiveXItem;

		public const string UID_TopOrderDocNumber = "SODcNm";
		public const string UID_TopOrderLine = "SOLine";
		public const string UID_Gantt = "GrphGntt";
		public const string UID_MTOScenario = "MTOScn";

		#endregion

		#region Constants

		/// <summary>
		/// Zero-based index of the production order column, which is the seventh column added in
		/// InitializeGantt; DrawRefTree and the hyperlink handler both depend on it.
		/// </summary>
		public const int myProductionOrderDocNumColIdx = 6;

		/// <summary>
		/// Zero-based index of the purchase order column, the eighth column added in
		/// InitializeGantt.
		/// </summary>
		public const int myPurchaseOrderDocNumColIdx = 7;

		#endregion

		#region State

		protected BxPPSDataSet.VVOrderTypeEnum myTopOrderType;

		protected int myTopOrderDocEntry;

		protected int myTopOrderDocNumber;

		protected int myTopOrderLineNumber;

		protected int myTopOrderLineVisual;

		protected string myMTOScenario;

		protected BxDictionary<int, ORTreeNode> myItemPartToRecommendation;

		#endregion

		protected void MyGantt_HyperLinkClick (int Item, int ColIndex)
		{
			int ItemType = myGantt.Items.get_ItemByIndex (ColIndex);

			object objaux = myGantt.Items.get_CellCaption (Item, ColIndex);

			// A cell with no caption has no document number, so the click does nothing.
			if (objaux != null)
			{
				try
				{
					// A caption that is not an integer makes Parse throw, and the catch below
					// rethrows it wrapped.
					int docnum = int.Parse (objaux.ToString ());

					// Only the two document-number columns react. The number is posted to the post
					// office first and the menu item is activated after it.
					switch (ColIndex)
					{
						case myProductionOrderDocNumColIdx:
							App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = docnum;
							App.ActivateMenuItem ("4369");
							break;
						case myPurchaseOrderDocNumColIdx:
							App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = docnum;
							App.ActivateMenuItem ("2305");
							break;
					}
				}
				catch (Exception ex)
				{
					throw new Exception (ex.Message, ex);
				}
			}
		}

		public override void FormEvent_FormResize (BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.FormEvent_FormResize (eventData, bubbleEvent);

			// A zero client size is skipped so the Gantt is never given negative dimensions.
			if (SBOForm.ClientWidth != 0 && SBOForm.ClientHeight != 0)
			{
				// The Gantt keeps fixed margins of 8 pixels in width and 54 in height inside the
				// client area.
				myGanttActiveXItem.ActiveXItem.Width = SBOForm.ClientWidth - 8;
				myGanttActiveXItem.ActiveXItem.Height = SBOForm.ClientHeight - 54;
			}
		}

		public override void InitializeComponent ()
		{
			// the top order and its line (as the procurement orders form shows them), the scenario and the graph
			BxItemBox itembox = new BxItemBox (App, this, new BxLayoutConditions (1, true, 5, false));
			// A Production top order gets a production order number field; every other top order
			// type gets a sales order number field.
			myTopOrderDocNumItem = myTopOrderType == BxPPSDataSet.VVOrderTypeEnum.Production ? AddProdOrderDocNumLabeledItem (itembox, L.TopOrder, UID_TopOrderDocNumber, false)
				: AddSalesOrderDocNumLabeledItem (itembox, L.TopOrder, UID_TopOrderDocNumber, false);
			myTopOrderDocNumItem.Enable = false;
			myMTOScenarioItem = itembox.AddLabeledEditText (L.MTOScenario, UID_MTOScenario, 0, 0, UID_MTOScenario, null, BxLib.BxDataType.dt_SHORT_TEXT, 50);
			myMTOScenarioItem.Enable = false;
			itembox = new BxItemBox (App, this, new BxLayoutConditions (1, false, 5, true));
			myTopOrderLineItem = itembox.AddLabeledEditText (L.TopOrderLine, UID_TopOrderLine, 0, 0, UID_TopOrderLine, null, BxLib.BxDataType.dt_SHORT_TEXT, 11);
			myTopOrderLineItem.Enable = false;
			// The starting height is only provisional; FormEvent_FormResize later sets the final
			// size from the client area.
			myGanttActiveXItem = new ExGantt (App, this, new BxLayoutConditions (BxItemBoxOrientationEnum.Horizontal, true, 5, false), UID_Gantt, SBOForm.ClientHeight - 100);
			myGantt = myGanttActiveXItem.Gantt;
			AddOKButton ();
			base.InitializeComponent ();
		}

		protected override void AfterLoadCompleted ()
		{
			base.AfterLoadCompleted ();

			// Runs before the header values are assigned, so the fields show the top order as
			// resolved from the reference rows rather than as passed in.
			LoadProcurementOrders ();

			myTopOrderDocNumItem.ValueAsInt = myTopOrderDocNumber;
			myTopOrderLineItem.ValueAsInt = myTopOrderLineVisual;
			myMTOScenarioItem.ValueAsString = myMTOScenario;

			// A visual line number of zero or less hides the line field entirely.
			if (myTopOrderLineVisual <= 0)
				myTopOrderLineItem.Visible = false;

			// Depends on LoadProcurementOrders having already run, because its queries use the
			// possibly updated top-order fields.
			InitializeGantt ();

			FormMode = BxFormMode.Find;
		}

		protected virtual void LoadProcurementOrders ()
		{
			BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable recommRefTopOrders = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder (App.DBConnectionParams,
					myTopOrderType, true, false,
					myTopOrderDocEntry, myTopOrderLineNumber);

			// When the first query returns no rows, it is repeated with the third argument set to
			// false.
			if (recommRefTopOrders.Rows.Count == 0)
				recommRefTopOrders = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder (App.DBConnectionParams,
					myTopOrderType, false, false,
					myTopOrderDocEntry, myTopOrderLineNumber);

			// If no rows are found by either query, the values from the constructor stay as they
			// are.
			if (recommRefTopOrders.Rows.Count > 0)
			{
				BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row = recommRefTopOrders.Rows [0] as BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow;

				// Only the first row is used. It overrides the entry, number, line, type and
				// scenario of the top order, but not myTopOrderLineVisual.
				myTopOrderDocEntry = BoSOLReferencesImpl.GetTopOrderDocEntry (row.TopOrderType, row.TopSalesOrderDocEntry, row.TopSalesQuotationDocEntry, row.TopProductionOrderDocEntry);
				myTopOrderDocNumber = row.TopOrderDocNumber;
				myTopOrderLineNumber = row.TopOrderDocLine;
				myTopOrderType = row.TopOrderType;
				myMTOScenario = row.MTOScenario;
			}
		}

		protected virtual void InitializeGantt ()
		{
			EXGANTTLib.Column col;

			// The order in which columns are added fixes their indexes (ItemCode 0 through
			// PurchaseOrder 7). DrawRefTree writes cells by these numbers, and the two column
			// constants depend on them.
			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.ItemCode);
			col.WidthAutoResize = true;

			myGantt.TreeColumnIndex = 0;		// ItemCode

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.Quantity);
			col.WidthAutoResize = true;

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.Type);
			col.WidthAutoResize = true;

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.Due);
			col.WidthAutoResize = true;

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.MTOScenario);
			col.WidthAutoResize = true;

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.CustomCode);
			col.WidthAutoResize = true;

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.ProductionOrder);
			col.WidthAutoResize = true;

			col = (EXGANTTLib.Column) myGantt.Columns.Add (L.PurchaseOrder);
			col.WidthAutoResize = true;

			// The bar styles must exist before DrawRefTree adds bars by name.
			SetupBars ();

			// Keys start at 1 because 0 means "no bar": OnDiagramMouseDown ignores 0, and
			// DrawRefTree uses the root's BarKey of 0 to skip linking top-level nodes.
			int barKeyId = 1;

			myGantt.Chart.set_PaneWidth (false, 260);

			BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable recommRefs = App.BusinessTransactions.SOLReferences_QueryBySalesOrProductionOrderAndLine (App.DBConnectionParams,
					myTopOrderType,
					myTopOrderDocEntry, myTopOrderLineNumber,
					true);

			BxPPSDataSet.OrderRecommendationDataTable orderRecomms = App.BusinessTransactions.OrderRecommendations_QueryForTopOrderReferences (App.DBConnectionParams,
			                                                                                                                                  recommRefs);
	
			foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow lineRef in recommRefs)
			{
				// For a grouped reference whose recommendation quantity equals the reference
				// quantity, the quantities of the other references on the same recommendation are
				// subtracted. For example, with a recommendation of 10, reference A for 10 and
				// reference B for 4, A becomes 6.
				if (lineRef.IsGrouped)
				{
					BxPPSDataSet.OrderRecommendationRow orderRecom = orderRecomms.FindByDocEntrySBO (lineRef.RecommendationDocEntry);

					if (orderRecom != null
						&& orderRecom.QuantitySBO == lineRef.Quantity)
					{
						// The inner loop also meets lineRef itself, but the Code comparison keeps
						// it from subtracting its own quantity. Quantities change in place, so
						// later rows see the values already reduced.
						foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow otherLineRef in recommRefs)
						{
							if (otherLineRef.RecommendationDocEntry == lineRef.RecommendationDocEntry
								&& lineRef.Code != otherLineRef.Code)
								lineRef.Quantity -= otherLineRef.Quantity;
						}
					}
				}
			}

			// The root has no RecommRef; DrawRefTree uses that to add its children as top-level
			// items.
			ORTreeNode tree = new ORTreeNode ();
			DateTime minDate = BxCoreUtility.NULL_Date;
			DateTime maxDate = BxCoreUtility.NULL_Date;

			BuildRefTree (tree, recommRefs, 0, ref minDate, ref maxDate, myTopOrderType, myTopOrderDocEntry);

			// A TreeItem of 0 on the root stops DrawRefTree from trying to expand a nonexistent
			// item.
			tree.TreeItem = 0;

			DrawRefTree (tree, ref barKeyId);

			myGantt.AutoSearch = true;

			// Opens the chart two days before the earliest begin date found while the tree was
			// built.
			myGantt.Chart.ScrollTo(minDate.AddDays(-2), EXGANTTLib.AlignmentEnum.LeftAlignment);
			
			myGantt.Chart.UnitScale = EXGANTTLib.UnitEnum.exDay;

			// Blank labels for the units that are not used leave only months and days in the
			// header.
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exYear, "");
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exHalfYear, "");
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exQuarterYear, "");
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exThirdMonth, "");
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exHour, "");
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exMinute, "");
			myGantt.Chart.set_Label (EXGANTTLib.UnitEnum.exSecond, "");

			string monthNames = "";

			// The chart takes month names as one space-separated string, for example "January
			// February ... December". TrimEnd drops the final space added by the loop.
			for (int cnt = 1; cnt <= 12; cnt++)
				monthNames += BxCoreUtility.MonthNameLocalized(cnt) + " ";

			myGantt.Chart.MonthNames = monthNames.TrimEnd(' '); 

			myGantt.Chart.AllowOverviewZoom = EXGANTTLib.OverviewZoomEnum.exDisableOverviewZoom;
			myGantt.Chart.OverviewVisible = EXGANTTLib.OverviewVisibleEnum.exOverviewShown;

			myGantt.Chart.LevelCount = 2;

			// The upper level shows month names and the lower level shows day numbers.
			myGantt.Chart.get_Level(0).Unit = EXGANTTLib.UnitEnum.exMonth;
			myGantt.Chart.get_Level(0).Label = "<%mmmm%>";	
			
			myGantt.Chart.get_Level(1).Unit = EXGANTTLib.UnitEnum.exDay;
			myGantt.Chart.get_Level(1).Label = "<%dd%>"; 

			AddNonWorkingDates();
		}

		protected virtual void AddNonWorkingDates()
		{
			string holidayCode = App.BLLModulesManager.GetMasterDataBLLModule ().CompanyGetHolidayCode (App.DBConnectionParams);
			BxPPSHolidays holidays = null;

			// Without a company holiday code, no holidays object is built and the method returns,
			// so the chart keeps its default working days.
			if (!BxUIComponentBase.IsEmpty(holidayCode))
				holidays = new BxPPSHolidays (App.BLLModulesManager, App.DBConnectionParams, holidayCode);

			if (holidays == null)
				return;

			// Each non-working weekday sets one bit, Sunday 0x01 through Saturday 0x40. For
			// example, free Saturdays and Sundays give 0x40 + 0x01 = 65.
			int resnonworking = 0;

			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Sunday) ? 1 : 0) * 0x0001;
			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Monday) ? 1 : 0) * 0x0002;
			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Tuesday) ? 1 : 0) * 0x0004;
			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Wednesday) ? 1 : 0) * 0x0008;
			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Thursday) ? 1 : 0) * 0x0010;
			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Friday) ? 1 : 0) * 0x0020;
			resnonworking += (holidays.IsWeekNonWorkingDay (DayOfWeek.Saturday) ? 1 : 0) * 0x0040;

			myGantt.Chart.NonworkingDays = resnonworking;

			foreach (DateTime holidayDate in holidays.HolidayDateList)
			{
				// A holiday that already falls on a non-working date, such as a holiday on a
				// flagged Sunday, is not added a second time.
				if (!myGantt.Chart.get_IsNonworkingDate (holidayDate))
				{
					myGantt.Chart.AddNonworkingDate (holidayDate);
				}
			}
		}

		protected void SetupBars ()
		{
			EXGANTTLib.Bar bar;

			// Every other style copies this base bar and then changes only its color and pattern.
			// Recommendations use a back-diagonal pattern, actual orders a shadow pattern, and
			// outsourced purchases a forward-diagonal pattern. Production is blue and purchase is
			// green.
			bar = myGantt.Chart.Bars.Add (BAR_TASKPROGRESS);

			bar = myGantt.Chart.Bars.Copy (BAR_TASKPROGRESS, BAR_PRODUCTIONREC);

			bar.Color = RGB (System.Drawing.Color.Blue);
			bar.Pattern = EXGANTTLib.PatternEnum.exPatternBDiagonal;

			bar = myGantt.Chart.Bars.Copy (BAR_TASKPROGRESS, BAR_PURCHASEREC);

			bar.Color = RGB (System.Drawing.Color.Green);
			bar.Pattern = EXGANTTLib.PatternEnum.exPatternBDiagonal;

			bar = myGantt.Chart.Bars.Copy (BAR_TASKPROGRESS, BAR_PRODUCTION);

			bar.Color = RGB (System.Drawing.Color.Blue);
			bar.Pattern = EXGANTTLib.PatternEnum.exPatternShadow;

			bar = myGantt.Chart.Bars.Copy (BAR_TASKPROGRESS, BAR_PURCHASE);

			bar.Color = RGB (System.Drawing.Color.Green);
			bar.Pattern = EXGANTTLib.PatternEnum.exPatternShadow;

			bar = myGantt.Chart.Bars.Copy (BAR_TASKPROGRESS, BAR_PURCHASEOUTSOURCED);

			bar.Color = RGB (System.Drawing.Color.Green);
			bar.Pattern = EXGANTTLib.PatternEnum.exPatternFDiagonal;
		}

		protected virtual UInt32 RGB (byte r, byte g, byte b)
		{
			// Packs the color as red in the low byte, then green, then blue. For example,
			// Color.Blue (0,0,255) gives 255 × 65536 = 16711680, and Color.Red (255,0,0) gives
			// 255.
			return (UInt32) (r + g * 256 + b * 256 * 256);
		}

		protected virtual UInt32 RGB (System.Drawing.Color c)
		{
			return RGB (c.R, c.G, c.B);
		}

		/// <summary>
		/// One node of the reference tree. TreeItem is the Gantt item handle, BarKey is the key of
		/// its bar, and LinkToParent is the key of the link to the parent's bar, which stays 0 for
		/// top-level nodes.
		/// </summary>
		protected class ORTreeNode
		{
			public ORTreeNode ()
			{
			}

			public ORTreeNode (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row)
			{
				RecommRef = row;
			}

			public BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow RecommRef;
			public int TreeItem;
			public int BarKey;
			public int LinkToParent;

			public List<ORTreeNode> Children = new List<ORTreeNode> ();
		}

		public const string BAR_PRODUCTIONREC = "ProductionRec";
		public const string BAR_PURCHASEREC = "PurchaseRec";
		public const string BAR_PRODUCTION = "Production";
		public const string BAR_PURCHASE = "Purchase";
		public const string BAR_PURCHASEOUTSOURCED = "Outsourced";
		public const string BAR_TASK = "Task";
		public const string BAR_TASKPROGRESS = "Task%Progress";

		/// <summary>
		/// Draws the tree depth first. Bars and links draw their keys from the same counter.
		/// Tracing a root with child A and grandchild B: A gets bar 1, B gets bar 2, then B's link
		/// to A gets 3. A gets no link because the root's BarKey is 0.
		/// </summary>
		protected virtual void DrawRefTree (ORTreeNode tnode, ref int barKeyID)
		{
			foreach (ORTreeNode np in tnode.Children)
			{
				BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow itemPart = np.RecommRef;

				// Children of the root become top-level items; deeper nodes are inserted under
				// their parent's item.
				if (tnode.RecommRef == null)
					np.TreeItem = myGantt.Items.AddItem (itemPart.ItemCode);
				else
					np.TreeItem = myGantt.Items.InsertItem (tnode.TreeItem, null, itemPart.ItemCode);

				myGantt.Items.set_CellCaption (np.TreeItem, 1, itemPart.Quantity);
				myGantt.Items.set_CellCaption (np.TreeItem, 2, BxPPSDataSets.BxPPSDataSet.VVMTOOrderType.Me.DescriptionOf (BxPPSDataSets.BxPPSDataSet.VVMTOOrderType.ToString (itemPart.MTOOrderTypeTrans)));
				myGantt.Items.set_CellCaption (np.TreeItem, 3, App.ServiceManager.OpenBxSBOValueFormater ().DateToString (itemPart.ScheduledDate));
				myGantt.Items.set_CellCaption (np.TreeItem, 4, itemPart.MTOScenario);
				myGantt.Items.set_CellCaption (np.TreeItem, 5, itemPart.CustomCodeTrans);

				// A document number is shown, as a clickable hyperlink, only when it is positive.
				if (itemPart.ProductionOrderDocNumber > 0)
				{
					myGantt.Items.set_CellCaption (np.TreeItem, myProductionOrderDocNumColIdx, itemPart.ProductionOrderDocNumber);
					myGantt.Items.set_CellHyperLink (np.TreeItem, myProductionOrderDocNumColIdx, true);
				}

				if (itemPart.PurchaseOrderDocNumber > 0)
				{
					myGantt.Items.set_CellCaption (np.TreeItem, myPurchaseOrderDocNumColIdx, itemPart.PurchaseOrderDocNumber);
					myGantt.Items.set_CellHyperLink (np.TreeItem, myPurchaseOrderDocNumColIdx, true);
				}

				np.BarKey = barKeyID++;

				DateTime begindate = itemPart.BeginDate;
				DateTime enddate = itemPart.ScheduledDate;

				// Purchase-type bars end at 23:59 on the scheduled day and start at the begin time
				// of day. For example, a begin of 08:30 moves the start 510 minutes into the begin
				// date.
				if (itemPart.OrderType == BxPPSDataSet.VVOrderTypeEnum.Purchase || itemPart.OrderType == BxPPSDataSet.VVOrderTypeEnum.PurchaseQuotation || itemPart.OrderType == BxPPSDataSet.VVOrderTypeEnum.PurchaseRequest)
				{
					enddate = enddate.Date.AddDays (1).AddMinutes (-1);
					begindate = begindate.AddMinutes (itemPart.BeginTime.Hour * 60 + itemPart.BeginTime.Minute);
				}

				// When the begin and scheduled dates fall on the same day, the start moves back
				// 0.2 day (4.8 hours) so the bar has a visible length.
				if (itemPart.BeginDate.Date == itemPart.ScheduledDate.Date)
					begindate = begindate.AddDays (-0.2);

				string barid = BAR_TASKPROGRESS;

				// Not calculated or unavailable rows draw as actual orders: production, plain
				// purchase when there is no production order entry, and outsourced purchase
				// otherwise. Recommended rows draw as recommendations. Any other status keeps the
				// base style.
				switch (itemPart.Status)
				{
					case BxPPSDataSet.VVOrderRecomSOLRefStatusEnum.NotCalculated:
					case BxPPSDataSet.VVOrderRecomSOLRefStatusEnum.Unavailable:
						barid = itemPart.OrderType == BxPPSDataSet.VVOrderTypeEnum.Production ? BAR_PRODUCTION : BxCoreUtility.IsEmpty (itemPart.ProductionOrderDocEntry) ? BAR_PURCHASE : BAR_PURCHASEOUTSOURCED;
						break;
					case BxPPSDataSet.VVOrderRecomSOLRefStatusEnum.Recommended:
						barid = itemPart.OrderType == BxPPSDataSet.VVOrderTypeEnum.Production ? BAR_PRODUCTIONREC : BAR_PURCHASEREC;
						break;
				}
												
				myGantt.Items.AddBar (np.TreeItem, barid, begindate, enddate, np.BarKey);

				// Maps the bar key back to the node so a click on the chart can find the document.
				myItemPartToRecommendation.Add (np.BarKey, np);

				string barText = L.ProcurementGraphBarToolTipFormat (BxPPSDataSets.BxPPSDataSet.VVOrderType.Me.DescriptionOf (BxPPSDataSets.BxPPSDataSet.VVOrderType.ToString (itemPart.OrderType)), 
				                                                     itemPart.ItemCode, itemPart.Quantity, 
				                                                     App.ServiceManager.OpenBxSBOValueFormater ().DateToString (itemPart.BeginDate), 
				                                                     App.ServiceManager.OpenBxSBOValueFormater ().DateToString (itemPart.ScheduledDate));
															
				// Stays 0 unless a linked production order or purchase order line is found below.
				decimal completion = 0.0m;

				if (np.RecommRef.OrderType == BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.Production
				    && ! BxCoreUtility.IsEmpty(np.RecommRef.ProductionOrderDocEntry))
				{
					BxPPSDataSet.ProductionOrdersRow pr = App.BusinessTransactions.ProductionOrder_GetByDocEntry (App.DBConnectionParams, np.RecommRef.ProductionOrderDocEntry);

					// Capped at 100 percent. For example, 5 completed of 10 planned gives 0.5, and
					// 12 of 10 gives 1.0.
					completion = Math.Min (pr.CompletedQuantitySBO, pr.PlannedQuantitySBO) / pr.PlannedQuantitySBO;

					barText += L.CompletedQuantityOfPlannedQuantityFormat(App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(pr.CompletedQuantitySBO, BxNumberType.ItemQty), App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(pr.PlannedQuantitySBO, BxNumberType.ItemQty)) + "\r\n";
				}

				if (np.RecommRef.OrderType == BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.Purchase
				    && ! BxCoreUtility.IsEmpty(np.RecommRef.PurchaseOrderDocEntry)
					&& ! (np.RecommRef.PurchaseOrderDocLine < 0))
				{
					BxPPSDataSet.PurchaseOrders_LinesRow pr = App.BusinessTransactions.PurchaseOrderLines_GetByDocEntryAndLineNumber (App.DBConnectionParams, np.RecommRef.PurchaseOrderDocEntry, np.RecommRef.PurchaseOrderDocLine);

					// The received share of the line. For example, a quantity of 8 with 2 still
					// open gives 0.75.
					completion = (pr.QuantitySBO - pr.OpenQuantitySBO) / pr.QuantitySBO;

					barText += L.ReceivedQuantityOfPlannedQuantityFormat(App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(pr.QuantitySBO - pr.OpenQuantitySBO,BxNumberType.ItemQty), App.ServiceManager.OpenBxSBOValueFormater().DecimalToString(pr.QuantitySBO, BxNumberType.ItemQty)) + "\r\n";
				}

				if(itemPart.MTOOrderTypeTrans == BxPPSDataSet.VVMTOOrderTypeEnum.Outsourced)
					barText += "\r\n" + BxPPSLocalization.L.Outsourced;

				myGantt.Items.set_ItemBar (np.TreeItem, np.BarKey, EXGANTTLib.ItemBarPropertyEnum.exBarPercent, completion);
				myGantt.Items.set_ItemBar (np.TreeItem, np.BarKey, EXGANTTLib.ItemBarPropertyEnum.exBarShowPercentCaption, true);
				myGantt.Items.set_ItemBar (np.TreeItem, np.BarKey, EXGANTTLib.ItemBarPropertyEnum.exBarAlignPercentCaption, EXGANTTLib.AlignmentEnum.RightAlignment);
				myGantt.Items.set_ItemBar (np.TreeItem, np.BarKey, EXGANTTLib.ItemBarPropertyEnum.exBarToolTip, barText);

				// The children are drawn before this node's link is created, so the link key is
				// taken only after the whole subtree has used its keys.
				DrawRefTree (np, ref barKeyID);

				// Only nodes whose parent has a bar, which excludes top-level nodes, get a red
				// link to the parent's bar.
				if (tnode.BarKey != 0)
				{
					np.LinkToParent = barKeyID++;

					myGantt.Items.AddLink (np.LinkToParent, np.TreeItem, np.BarKey, tnode.TreeItem, tnode.BarKey);
					myGantt.Items.set_Link (np.LinkToParent, EXGANTTLib.LinkPropertyEnum.exLinkColor, RGB (System.Drawing.Color.Red));

					// The link end moves only when the child finishes after the parent begins.
					// Example: a parent from Jan 1 to Jan 11 has its midpoint at Jan 6, so a child
					// due Jan 8 links to the right end and a child due Jan 4 links to the center.
					if (itemPart.ScheduledDate > tnode.RecommRef.BeginDate)
					{
						DateTime datemid = tnode.RecommRef.BeginDate.AddDays ((tnode.RecommRef.ScheduledDate - tnode.RecommRef.BeginDate).TotalDays / 2);

						if(itemPart.ScheduledDate > datemid)
							myGantt.Items.set_Link (np.LinkToParent, EXGANTTLib.LinkPropertyEnum.exLinkEndPos, EXGANTTLib.AlignmentEnum.RightAlignment);
						else
							myGantt.Items.set_Link (np.LinkToParent, EXGANTTLib.LinkPropertyEnum.exLinkEndPos, EXGANTTLib.AlignmentEnum.CenterAlignment);
					}
				}
			}

			// Expands every drawn parent item so the whole tree is open.
			if (tnode.TreeItem != 0)
				myGantt.Items.set_ExpandItem (tnode.TreeItem, true);

			return;
		}

		/// <summary>
		/// Builds the tree recursively from one flat table. Each call scans every row and widens
		/// minDate and maxDate across all of them.
		/// </summary>
		protected virtual void BuildRefTree (ORTreeNode rtree, BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable recommRefs, int lineRefDocEntry,
		                                     ref DateTime minDate, ref DateTime maxDate,
		                                     BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry)
		{
			foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow nCandRow in recommRefs)
			{
				if (BxCoreUtility.IsNullDate (minDate)
				    || nCandRow.BeginDate < minDate)
					minDate = nCandRow.BeginDate;

				if (BxCoreUtility.IsNullDate (maxDate)
				    || nCandRow.ScheduledDate > maxDate)
					maxDate = nCandRow.ScheduledDate;

				// At the root (lineRefDocEntry 0), a row is taken when it has no parent
				// recommendation and belongs to the requested top order. Below the root, a row is
				// taken when its parent recommendation is the current row's
				// RecommendationDocEntry.
				if ((lineRefDocEntry == 0 && (BxCoreUtility.IsNullInt (nCandRow.ParentProdOrderRecom) || nCandRow.ParentProdOrderRecom == 0) &&
				     ((nCandRow.TopOrderType == BxPPSDataSet.VVOrderTypeEnum.SalesOrder && nCandRow.TopSalesOrderDocEntry == topOrderDocEntry) ||
				      (nCandRow.TopOrderType == BxPPSDataSet.VVOrderTypeEnum.Production && nCandRow.TopProductionOrderDocEntry == topOrderDocEntry) ||
				      (nCandRow.TopOrderType == topOrderType && BoSOLReferencesImpl.GetTopOrderDocEntry (nCandRow.TopOrderType, nCandRow.TopSalesOrderDocEntry, nCandRow.TopSalesQuotationDocEntry, nCandRow.TopProductionOrderDocEntry) == topOrderDocEntry)))

					|| (!BxCoreUtility.IsEmpty(lineRefDocEntry) && nCandRow.ParentProdOrderRecom == lineRefDocEntry))
				{
					ORTreeNode np = new ORTreeNode (nCandRow);

					rtree.Children.Add (np);

					// Recursion passes this row's recommendation entry as the parent key for the
					// next level.
					BuildRefTree (np, recommRefs, nCandRow.RecommendationDocEntry, ref minDate, ref maxDate, topOrderType, topOrderDocEntry);
				}
			}
		}

		private void OnDiagramMouseDown (short button, short shift, int x, int y)
		{
			int barid = 0;

			object bb = myGantt.Chart.get_BarFromPoint (x, y);

			// The chart returns the bar key as an object. Anything that is not an int counts as no
			// bar.
			if (bb is int)
				barid = (int) bb;

			if (barid != 0)
			{
				// Link keys and the 0 key are not in the map, so clicks on links or on empty space
				// do nothing.
				if (myItemPartToRecommendation != null
					&& myItemPartToRecommendation.ContainsKey (barid))
				{
					ORTreeNode candMarker = myItemPartToRecommendation [barid];

					// Opens the matching SBO document form by its DocEntry, and only when that
					// entry is present. Order types not listed here are ignored.
					switch (candMarker.RecommRef.OrderType)
					{
						case BxPPSDataSet.VVOrderTypeEnum.Production:
							if (! BxCoreUtility.IsEmpty (candMarker.RecommRef.ProductionOrderDocEntry))
							{
								App.SBOApplication.OpenForm (SAP_UI.BoFormObjectEnum.fo_ProductionOrder, null, candMarker.RecommRef.ProductionOrderDocEntry.ToString ());
							}
							break;
						case BxPPSDataSet.VVOrderTypeEnum.Purchase:
							if (! BxCoreUtility.IsEmpty (candMarker.RecommRef.PurchaseOrderDocEntry))
							{
								App.SBOApplication.OpenForm (SAP_UI.BoFormObjectEnum.fo_PurchaseOrder, null, candMarker.RecommRef.PurchaseOrderDocEntry.ToString ());
							}
							break;
						case BxPPSDataSet.VVOrderTypeEnum.PurchaseQuotation:
							if (! BxCoreUtility.IsEmpty (candMarker.RecommRef.PurchaseQuotationDocEntry))
							{
								App.SBOApplication.OpenForm (SAP_UI.BoFormObjectEnum.fo_PurchaseQuotation, null, candMarker.RecommRef.PurchaseQuotationDocEntry.ToString ());
							}
							break;
						case BxPPSDataSet.VVOrderTypeEnum.PurchaseRequest:
							if (! BxCoreUtility.IsEmpty (candMarker.RecommRef.PurchaseRequestDocEntry))
							{
								App.SBOApplication.OpenForm (SAP_UI.BoFormObjectEnum.fo_PurchaseRequest, null, candMarker.RecommRef.PurchaseRequestDocEntry.ToString ());
							}
							break;
					}
				}
			}
		}
	}
}
