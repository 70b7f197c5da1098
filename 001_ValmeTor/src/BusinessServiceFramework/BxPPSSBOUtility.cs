/*
 * Sets up custom field categories for a fixed set of forms. SetupUDFFormCategories first removes
 * earlier categories by name pattern. Then, for each form, it creates or updates a category and
 * assigns that form's dataset columns to it. The production order form instead gets five localized
 * categories, each with its own column list. Every create call returns a category ID that the
 * following assign call on the same form consumes, so each create/assign pair must stay together
 * and in that order. All of this work goes through the master-data BLL module with the
 * application's connection parameters. GetSBOFormsTypeIDs separately hands out a fixed list of
 * form type IDs.
 */
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using BxPPSDataSets.BxPPSDataSetTableAdapters;

namespace ValmeTor.BusinessServiceFramework
{
	/// <summary>
	/// Description of BxPPSSBOUtility.
	/// </summary>
	public class BxPPSSBOUtility : BxPPSService
	{
		/// <summary>
		/// Returned by the ServiceName override below.
		/// </summary>
		public const string SERVICE_NAME = "SBOUTIL";
		/// <summary>
		/// Upper bound for a production order category name, counted after the leading space is
		/// added; longer names are cut to exactly this many characters.
		/// </summary>
		public const int CATEGORY_NAME_MAX_WIDTH = 20;
		
		public BxPPSSBOUtility(BxPPSIDICore app) : base(app)
		{
		}
		
		public override string ServiceName
		{ get { return(SERVICE_NAME); } }

		/// <summary>
		/// Builds a new list on every call, so a caller may change the returned list without
		/// affecting later calls; the IDs are kept as strings in the order they are added.
		/// </summary>
		public List<string> GetSBOFormsTypeIDs()
		{
			List<string> formTypeIDList = new List<string>();
			
			formTypeIDList.Add("672");	// ProductTreeMaster
			formTypeIDList.Add("150");	// Items
			formTypeIDList.Add("65200");// BxPPSActivityDescription
			formTypeIDList.Add("65217");// BxPPSOrderRecommendation4CRHDS
			formTypeIDList.Add("65211");// BxPPSProductionOrder
			formTypeIDList.Add("142");	// POR
			formTypeIDList.Add("139");	// SO
			formTypeIDList.Add("149");	// OQUT
			
			return(formTypeIDList);
		}
		
		/// <summary>
		/// Deletion runs before any creation, so the pattern delete cannot remove categories that
		/// this same call creates afterwards.
		/// </summary>
		public virtual void SetupUDFFormCategories()
		{
			DeleteOldCategories();

			// Passed as the user identifier to every assign call in this method and to the create
			// calls that take the variable; it stays 1 throughout.
			int userSign = 1;
			
			// Products
			int CatID = App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryCreateOrUpdate(App.DBConnectionParams, "Manufacturing", "672".IntParse(), 1);
			// Assigns the columns of the passed dataset table to the category whose ID the create
			// call just above returned. CatID is reused for each form, so moving an assign away
			// from its create would bind it to another form's category.
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "672", BxPPSDataSet.Me.ProductTrees, CatID, userSign);
			
			//Items
			CatID = App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryCreateOrUpdate(App.DBConnectionParams, "Manufacturing", "150".IntParse(), 1);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "150", BxPPSDataSet.Me.Items, CatID, userSign);
			
			// Order Recommendation
			CatID = App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryCreateOrUpdate(App.DBConnectionParams, "Manufacturing", "65217".IntParse(), userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "65217", BxPPSDataSet.Me.OrderRecommendation, CatID, userSign);
			
			// Production Order
			SetupUDFFormCategoriesForProductionOrder(userSign);
			
			// PO 
			CatID = App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryCreateOrUpdate(App.DBConnectionParams, "Manufacturing", "142".IntParse(), userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "142", BxPPSDataSet.Me.PurchaseOrders, CatID, userSign);

			// SO
			CatID = App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryCreateOrUpdate(App.DBConnectionParams, "Manufacturing", "139".IntParse(), userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "139", BxPPSDataSet.Me.SalesOrders, CatID, userSign);
		}
		
		/// <summary>
		/// Removes categories by the two name patterns passed to UDFCategoryDeleteLike; what counts
		/// as a match is decided by that module, not here.
		/// </summary>
		private void DeleteOldCategories()
		{
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryDeleteLike(App.DBConnectionParams, "Aldero");
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryDeleteLike(App.DBConnectionParams, "BX");
		}
		
		/// <summary>
		/// Overridable, so a subclass can lay out production order categories differently. It
		/// creates all five categories first, then builds the column lists, and assigns each list
		/// to its category last.
		/// </summary>
		protected virtual void SetupUDFFormCategoriesForProductionOrder(int userSign)
		{
			// Each localized label gets a leading space before truncation. For example, a
			// 22-character label becomes 23 characters and is cut to its first 20: the space plus
			// 19 label characters. If a label is null, the concatenation yields a single space.
			string CategoryParameters = " " + L.Parameters;
			string CategoryAllocation = " " + L.Allocation;
			string CategoryPlanning = " " + L.Planning;
			string CategoryOutslourcing = " " + L.Outsourcing;
			string CategoryTechnical = " " + L.Technical;
			
			// Substring runs only when the name is over the limit, because Substring(0, 20) on a
			// shorter string would throw ArgumentOutOfRangeException.
			if(CategoryParameters.Length > CATEGORY_NAME_MAX_WIDTH)
				CategoryParameters = CategoryParameters.Substring(0, CATEGORY_NAME_MAX_WIDTH);
			if(CategoryAllocation.Length > CATEGORY_NAME_MAX_WIDTH)
				CategoryAllocation = CategoryAllocation.Substring(0, CATEGORY_NAME_MAX_WIDTH);
			if(CategoryPlanning.Length > CATEGORY_NAME_MAX_WIDTH)
				CategoryPlanning = CategoryPlanning.Substring(0, CATEGORY_NAME_MAX_WIDTH);
			if(CategoryOutslourcing.Length > CATEGORY_NAME_MAX_WIDTH)
				CategoryOutslourcing = CategoryOutslourcing.Substring(0, CATEGORY_NAME_MAX_WIDTH);
			if(CategoryTechnical.Length > CATEGORY_NAME_MAX_WIDTH)
				CategoryTechnical = CategoryTechnical.Substring(0, CATEGORY_NAME_MAX_WIDTH);
				
			// All five categories target form 65211. Each returned ID is kept in its own variable
			// so the assignments at the end can pair it with the matching column list.
			int CatIDParam = App.BLLModulesManager.GetMasterDataBLLModule().
					UDFCategoryCreateOrUpdate(App.DBConnectionParams, CategoryParameters, "65211".IntParse(), userSign);
			int CatIDAlloc = App.BLLModulesManager.GetMasterDataBLLModule().
					UDFCategoryCreateOrUpdate(App.DBConnectionParams, CategoryAllocation, "65211".IntParse(), userSign);
			int CatIDPlann = App.BLLModulesManager.GetMasterDataBLLModule().
					UDFCategoryCreateOrUpdate(App.DBConnectionParams, CategoryPlanning, "65211".IntParse(), userSign);
			int CatIDOutSrc = App.BLLModulesManager.GetMasterDataBLLModule().
					UDFCategoryCreateOrUpdate(App.DBConnectionParams, CategoryOutslourcing, "65211".IntParse(), userSign);
			int CatIDTech = App.BLLModulesManager.GetMasterDataBLLModule().
					UDFCategoryCreateOrUpdate(App.DBConnectionParams, CategoryTechnical, "65211".IntParse(), userSign);
			
			// Each list is filled from the ProductionOrders table's columns through
			// DBColumnName(); a column added to a list here appears under that list's category on
			// the form.
			List<string> categoryParams = new List<string>();
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.AllocationStrategyColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.MilestoneTypeColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.OperationGranularityColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.RejectedWarehouseColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.IsAutoRollColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.JobTicketPrintMultipleColumn.DBColumnName());
			categoryParams.Add(BxPPSDataSet.Me.ProductionOrders.ForceReallocationColumn.DBColumnName());
			
			List<string> categoryAlloc = new List<string>();
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.BeginDateColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.BeginTimeColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.EndDateColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.EndTimeColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.PlannedDueDateColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.PlannedDueTimeColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.ReleaseDueDateColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.ReleaseDueTimeColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.AllocationMessageColumn.DBColumnName());
			categoryAlloc.Add(BxPPSDataSet.Me.ProductionOrders.AllocationStateColumn.DBColumnName());
			
			List<string> categoryPlann = new List<string>();
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.EarliestBeginDateColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.EarliestBeginTimeColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.EarliestEndDateColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.EarliestEndTimeColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.LatestBeginDateColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.LatestBeginTimeColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.PreferredBeginDateColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.PreferredBeginTimeColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.PreferredEndDateColumn.DBColumnName());
			categoryPlann.Add(BxPPSDataSet.Me.ProductionOrders.PreferredEndTimeColumn.DBColumnName());
			
			List<string> categoryOutSrc = new List<string>();
			categoryOutSrc.Add(BxPPSDataSet.Me.ProductionOrders.OutsourcedQuantityOnOrderColumn.DBColumnName());
			categoryOutSrc.Add(BxPPSDataSet.Me.ProductionOrders.PlannedOutsourcedQuantityColumn.DBColumnName());
			categoryOutSrc.Add(BxPPSDataSet.Me.ProductionOrders.CompletedOutsourcedQuantityColumn.DBColumnName());
			categoryOutSrc.Add(BxPPSDataSet.Me.ProductionOrders.RejectedOutsourcedQuantityColumn.DBColumnName());
			
			List<string> categoryTech = new List<string>();
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.BxIDColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.BaseQuantityColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.IsDueAndBeginDatesInvalidatedColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.MilestoneGroupColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.ParentDueDateColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.ParentDueTimeColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.ParentProductionOrderColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.ParentSalesOrderColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.StateColumn.DBColumnName());
			categoryTech.Add(BxPPSDataSet.Me.ProductionOrders.AllocationChecksumColumn.DBColumnName());
			
			// Each assign pairs a column list with the ID of the category created for it above;
			// swapping two IDs would place those columns under the wrong category.
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "65211", categoryParams, CatIDParam, userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "65211", categoryAlloc, CatIDAlloc, userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "65211", categoryPlann, CatIDPlann, userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "65211", categoryOutSrc, CatIDOutSrc, userSign);
			App.BLLModulesManager.GetMasterDataBLLModule().UDFCategoryAssignToForm(App.DBConnectionParams, "65211", categoryTech, CatIDTech, userSign);
		}
	}
}
