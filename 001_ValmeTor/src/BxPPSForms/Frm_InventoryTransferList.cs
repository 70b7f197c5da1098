/*
 * Shows Grd_InventoryTransferList for one item and a pair of warehouses, with only an OK button.
 * The constructor packs booking codes, item and warehouses into an object array, PreInitialize
 * copies them into fields, and AfterLoadCompleted fills the grid from those fields.
 */
using System;
using System.Collections.Generic;
using BxDALInterfaces;
using BxPPSDataSets;
using SAPbobsCOM;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using Grd = SAPbouiCOM.Grid;
using Mtx = SAPbouiCOM.Matrix;
using ValmeTor.DataSourceForms;
using BxPPSLocalization;
using Label = System.Windows.Forms.Label;
using BxPPSBOImplementations;
using BxPPSDALModules.TransactionExceptionProcessing;
using BxPPSBLLModules;
using BxPPSBLLModules.ModulesDinParameters;
using ValmeTor.BusinessServiceFramework;
using BxPPSDALModules;
using Bx5ReportsTools;
using ValmeTor.UISupport;
using Bx5ModulesUtility.DataElements.Authorizations;
using ValmeTor.ReportsRepositoryService;
using CrystalDecisions.Shared;
using BxPPSDALModules._SBODIAPI;
using BxPPSLogisticsModules.DataCache;
using ValmeTor.ExceptionService;
using BxPPSInterfaces;
using BxExtensionModules;
using BxPPSFlexProdMonitor;

namespace ValmeTor.BxPPSForms
{
    public class Frm_InventoryTransferList : BxPPSFormDA
    {
        #region public const

        /// <summary>
        /// Same text as UID_BtnInvnetoryTransferList in the transfer form that opens this one.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSITL";
        #endregion

        #region public ctrl
        protected Grd_InventoryTransferList myGridInventoryTransferList;
        #endregion

        #region private data member
        private string myItemCode;
		private string myItemName;
		private string myWarehouse;
		private string mySourceWarehouse;
		private List<string> myBookingCodes = new List<string>();
		#endregion

		#region const
		public const string ROWSHEADER = "RowsHeader";
        #endregion



        /// <summary>
        /// This array has no dictionary, so the warehouse is at index 3 and the source warehouse at
        /// index 4, unlike the sibling forms; PreInitialize must follow this order.
        /// </summary>
        public Frm_InventoryTransferList(BxApplication app, List<string> bookingCodes, string itemCode, string itemName, string warehouse,string sourceWarehouse)
			: base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE, L.InventoryTransferList, 800, 250, 4, null, new object[] { bookingCodes, itemCode, itemName, warehouse, sourceWarehouse })
		{
		}
		protected override void PreInitialize(object instanceParam)
		{
			object[] prms = (object[])instanceParam;
			List<string> bookingCodes = (List<string>)prms[0];
			string itemCode = BxCoreUtility.ToString(prms[1]);
			string itemName = BxCoreUtility.ToString(prms[2]);
			string warehouse = BxCoreUtility.ToString(prms[3]);
			string sourceWarehouse = BxCoreUtility.ToString(prms[4]);
			

			myBookingCodes = bookingCodes;
			myItemCode = itemCode;
			myItemName = itemName;
			myWarehouse = warehouse;
			mySourceWarehouse = sourceWarehouse;
			// The fields are filled before the base call, and AfterLoadCompleted reads them later.
			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// Only an OK button is added, and ItemPressed is not overridden, so its press goes
		/// straight to the base handling.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox Itembox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, true));
			myGridInventoryTransferList = new Grd_InventoryTransferList(App, this, new BxLayoutConditions(4, true, 5, false),10);
			AddOKButton();
			base.InitializeComponent();
		}


		/// <summary>
		/// When the form is built in code, every item gets AffectsFormMode = false, so edits do not
		/// change the form mode.
		/// </summary>
		protected override void OnLoadCompleted()
		{
			if (!LoadedFromSRF)
			{
				foreach (SAPbouiCOM.Item item in SBOFormItems)
				{
					item.AffectsFormMode = false;
				}
			}
			base.OnLoadCompleted();
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			//환경설정
			EnableFormPreferencesForMatrixID("GRDITL");
			
			// The grid gets item, name, warehouse and source warehouse; the booking codes are not
			// passed.
			myGridInventoryTransferList.FillGrid(myItemCode, myItemName,myWarehouse, mySourceWarehouse);
		}


		//일반 EditText에서 발생하게 될 이벤트 처리
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// Before validation the form is forced back to OK mode; an exception from setting Mode
			// is swallowed.
			base.ItemEvent_Validate(eventData, bubbleEvent);
			if (eventData.BeforeAction)
			{
				if (!(SBOForm.Mode == BoFormMode.fm_OK_MODE))
				{
					try
					{
						SBOForm.Mode = BoFormMode.fm_OK_MODE;
					}
					catch (Exception)
					{
						//혹시 모를 에러에 대비							
					}
				}
			}
		}
		
	}
}
