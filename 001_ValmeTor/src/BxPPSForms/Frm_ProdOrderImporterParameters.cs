namespace ValmeTor.BxPPSForms
{
	using SAPbouiCOM;
	using BxLib;
	using BxPPSLocalization;

	public class Frm_ProdOrderImporterParameters : Frm_ImporterParameters
	{
		public const string FORM_TYPE_CODE = "BXPPSPROIM";
		public Frm_ProdOrderImporterParameters(BxApplication app) : base(app, FORM_TYPE_CODE, L.ProductionOrder, BoLinkedObject.lf_ProductTree, BoFormObjectEnum.fo_ProductionOrder) { }
		/// <summary>
		/// Runs after the base setup so the base form cannot re-enable or re-show the BoM override
		/// checkbox.
		/// </summary>
		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();
			// In production order importer, the check of override existing BoMs must be never done
			this.myOverrideExistingBoMCheckbox.ValueAsBool = false;
			this.myOverrideExistingBoMCheckbox.Enable = false;
			this.myOverrideExistingBoMCheckbox.Visible = false;
		}
		protected override void doImport(object param)
		{
			this.App.BLLModulesManager.GetBLLModule().ProdOrderImporter((ImporterParameters)param);
			// The orders added get the add-on's data (row types, BxIDs, operations) and are allocated, as those another program adds;
			// on the import thread, an order the fix-up refuses is told as the add-on's handlers tell an error.
			try { this.App.ServiceManager.OpenBxPPSBSProductionOrder().FixupProductionOrdersIfNeeded(((ImporterParameters)param).successList.FindAll(r => r.DocEntry != null).ConvertAll(r => int.Parse(r.DocEntry)), new BxLibCore.BxDictionary<int, System.Collections.Generic.KeyValuePair<int, string>>(), this.App); }
			catch (System.Exception ex) { this.App.HandleException(ex); }
		}
	}
}
