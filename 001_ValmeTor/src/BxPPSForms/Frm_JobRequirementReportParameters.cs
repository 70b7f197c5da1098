/*
 * Collects the filters for either a job-requirements report or a material-requirements report,
 * chosen by the boolean passed to the constructor, and launches that report. Every input stores
 * its value in a user data source that has the same UID as the input. The OK handler reads those
 * sources into a QueryParameters object. Choose-from-list hooks make each "From" and "To" lookup
 * bound the other one. Production-order lookups are filtered by the series picked in each combo
 * box. The series of the chosen order is cached so that the linked button opens that exact order.
 */
using System;
using System.Linq;
using View=System.Windows.Forms;

using BxLib.DataAccess;
using BxLib;

using SboDis = SAPbouiCOM;
using SboDco = SAPbobsCOM;

using BxLibCore;

using TxBOImplementations;


using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BxPPSForms
{
   /// <summary>
   /// The same form class serves both reports, and myIsJobRequirements decides which fields it
   /// shows and which report the OK button opens.
   /// </summary>
   public class Frm_JobRequirementReportParameters: UISupport.BxPPSFormDA
   {
      /// <summary>
      /// The form type code comes from the mode flag: job mode uses the first code and material
      /// mode uses the second.
      /// </summary>
      public const string FORM_TYPE_JOB_CODE = "BXPPSJRRP";
      public const string FORM_TYPE_MATERIAL_CODE = "BXPPSMRRP";

      private const string BUTTON_Ok = "ok";

      /// <summary>
      /// Each UID is used as the item ID and as the user data source ID, so GetUDSValue(UID_X)
      /// reads what the user typed into field X.
      /// </summary>
      private const string UID_WorkCenterFrom = "BXPPS100";
      private const string UID_WorkCenterTo = "BXPPS101"; 
      private const string UID_OperationFrom = "BXPPS102";
      private const string UID_OperationTo = "BXPPS103"; 
      private const string UID_DateFrom = "BXPPS104";
      private const string UID_DateTo = "BXPPS105"; 
      private const string UID_MaterialRequirements = "BXPPS106";
      private const string UID_Feature = "BXPPS107";
      private const string UID_ProductFrom = "BXPPS108";
      private const string UID_ProductTo = "BXPPS109";
      private const string UID_ProductionOrderNoFrom = "BXPPS110";
      private const string UID_ProductionOrderNoTo = "BXPPS111";
      private const string UID_MaterialFrom = "BXPPS112";
      private const string UID_MaterialTo = "BXPPS113";
      private const string UID_OnlyReleased = "BXPPS114";

      /// <summary>
      /// Set from instanceParam in PreInitialize. InitializeComponent and the OK handler branch on
      /// it.
      /// </summary>
      bool myIsJobRequirements;

      protected UISupport.BxPPSProdOrderFKFieldSet myProdOrderFromFKFieldSet;
      protected UISupport.BxPPSProdOrderFKFieldSet myProdOrderToFKFieldSet;

      /// <summary>
      /// These hold the series of the last order picked or typed in each field, and start as
      /// NULL_Int. They are paired with the document number when the linked button looks up the
      /// order, because a document number on its own may not identify a single order.
      /// </summary>
      int myProductionOrderFromSeries = BxCoreUtility.NULL_Int;
      int myProductionOrderToSeries = BxCoreUtility.NULL_Int;

      public Frm_JobRequirementReportParameters(BxApplication app, bool isJobRequirements)
         : base(app, isJobRequirements ? FORM_TYPE_JOB_CODE : FORM_TYPE_MATERIAL_CODE,
                isJobRequirements ? L.JobRequirementsReportParameters : L.MaterialRequirementsReportParameters,
                800, 150, 2, null, isJobRequirements)
      {}

      protected override void PreInitialize(object instanceParam)
      {
         // The flag is stored before the base call, so it is already set for anything the base
         // initialization does.
         myIsJobRequirements = BxCoreUtility.BoolParse(instanceParam);
         base.PreInitialize(instanceParam);
      }

      /// <summary>
      /// Builds two columns: From fields on the left and To fields on the right. The material range
      /// exists only in material mode and the feature field only in job mode. The
      /// material-requirements checkbox is always created but is hidden in material mode. It
      /// defaults to "Y", although only job mode reads it.
      /// </summary>
      public override void InitializeComponent()
      {
         BxItemBox b1 = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(1, true, 5, false));

         b1.AddLabeledEditText(L.DateFrom, UID_DateFrom, 64, 0, UID_DateFrom, null, Dat.ttDATE, 18);
         
         AddWorkCenterFKFieldSet(b1, UID_WorkCenterFrom, L.WorkCenterFrom, true, false);

         AddItemFKFieldSet(b1, UID_OperationFrom, L.OperationFrom, true, false,  true);
         
         AddItemFKFieldSet(b1, UID_ProductFrom, L.ProductFrom, true, false, false);
         myProdOrderFromFKFieldSet  = AddProdOrderFKFieldSet(b1, UID_ProductionOrderNoFrom, L.PrOrdFrom, true, false, false);

         if (!myIsJobRequirements){
            AddItemFKFieldSet(b1, UID_MaterialFrom, L.MaterialFrom, true, false, false);
         }

         if (myIsJobRequirements){
            AddWorkCenterFeatureFKFieldSet(b1, UID_Feature, L.Feature, true, false);
         }

         BxLabeledItem b2 = b1.AddLabeledCheckbox(L.IncMaterialRequirements, UID_MaterialRequirements, UID_MaterialRequirements);
         if ( !myIsJobRequirements ) b2.Visible = false;

         // ---------------------------------- 2a columna
         BxItemBox b3 = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(1, false, 2, true));

         b3.AddLabeledEditText(L.DateTo, UID_DateTo, 64, 0, UID_DateTo, null, Dat.ttDATE, 18);

         AddWorkCenterFKFieldSet(b3, UID_WorkCenterTo, L.WorkCenterTo, true, false);

         AddItemFKFieldSet(b3, UID_OperationTo, L.OperationTo, true, false, true);
                  
         AddItemFKFieldSet(b3, UID_ProductTo, L.ProductTo, true, false, false);
         myProdOrderToFKFieldSet = AddProdOrderFKFieldSet(b3, UID_ProductionOrderNoTo, L.PrOrdTo, true, false, false);
         
         if (!myIsJobRequirements){
            AddItemFKFieldSet(b3, UID_MaterialTo, L.MaterialTo, true, false, false);
         }

         if(!LoadedFromSRF) myProdOrderFromFKFieldSet.SeriesComboBox.ValidValues.Add("", "");
         myProdOrderFromFKFieldSet.SeriesComboBox.Select("", SboDis.BoSearchKey.psk_ByValue);
         if (!LoadedFromSRF) myProdOrderToFKFieldSet.SeriesComboBox.ValidValues.Add("", "");
         myProdOrderToFKFieldSet.SeriesComboBox.Select("", SboDis.BoSearchKey.psk_ByValue);

         SetUDSValue(UID_MaterialRequirements, "Y");
         AddButton(L.Ok, BUTTON_Ok);
         AddCancelButton();
         
         base.InitializeComponent();
      }


      /// <summary>
      /// Converts the value of the selected combo entry to an int. The empty entry added in
      /// InitializeComponent stands for "no series", and callers only filter when the result is
      /// greater than 0.
      /// </summary>
      int GetCurrentSeriesProductionOrderFrom()
      {
         return BxCoreUtility.ToInt(myProdOrderFromFKFieldSet.SeriesComboBox.Selected.Value);
      }

      int GetCurrentSeriesProductionOrderTo()
      {
         return BxCoreUtility.ToInt(myProdOrderToFKFieldSet.SeriesComboBox.Selected.Value);
      }


      /// <summary>
      /// After a production order is picked from the list, the series currently selected in that
      /// field's combo is cached. The linked button later uses it to find the same order.
      /// </summary>
      public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
      {
         base.OnCFLElementsPicked(result, context);
         if (context.ItemUID == myProdOrderFromFKFieldSet.DataEntryItemUniqueID){
            myProductionOrderFromSeries = GetCurrentSeriesProductionOrderFrom();
         }else
         if (context.ItemUID == myProdOrderToFKFieldSet.DataEntryItemUniqueID){
            myProductionOrderToSeries = GetCurrentSeriesProductionOrderTo();
         }
      }

      /// <summary>
      /// Before the list opens, its conditions are first replaced with an empty set, so a filter
      /// from an earlier opening never carries over. Only then is a series condition added.
      /// Example: series 17 selected gives the condition Series = "17", while the empty series
      /// entry leaves the list unfiltered.
      /// </summary>
      public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
         if (eventData.BeforeAction)
         {
            if (eventData.ItemUID == myProdOrderFromFKFieldSet.DataEntryItemUniqueID)
            {
               SboDis.ChooseFromList cfl = myProdOrderFromFKFieldSet.SBOFormChooseFromLists.Item(UID_ProductionOrderNoFrom);
               SboDis.Conditions conds = cfl.GetConditions();
               
               // Clears all existing conditions on this choose-from-list before the series
               // condition is rebuilt.
               conds.LoadFromXML(@"<?xml version=""1.0"" encoding=""UTF-16""?><conditions> </conditions>");
               
               int series = GetCurrentSeriesProductionOrderFrom();
               if (series > 0)
               {
                  SboDis.Condition c = conds.Add();
                  c.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                  c.Operation = SboDis.BoConditionOperation.co_EQUAL;
                  c.CondVal = series.ToString();
                  c.Relationship = SboDis.BoConditionRelationship.cr_NONE;
               }

               cfl.SetConditions(conds);
            }else
            if (eventData.ItemUID == myProdOrderToFKFieldSet.DataEntryItemUniqueID)
            {
               SboDis.ChooseFromList cfl = myProdOrderToFKFieldSet.SBOFormChooseFromLists.Item(UID_ProductionOrderNoTo);
               SboDis.Conditions conds = cfl.GetConditions();

               // Same reset as for the From field, applied to the To field's list.
               conds.LoadFromXML(@"<?xml version=""1.0"" encoding=""UTF-16""?><conditions> </conditions>");
               
               int series = GetCurrentSeriesProductionOrderTo();
               if (series > 0)
               {
                  SboDis.Condition c = conds.Add();
                  c.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                  c.Operation = SboDis.BoConditionOperation.co_EQUAL;
                  c.CondVal = series.ToString();
                  c.Relationship = SboDis.BoConditionRelationship.cr_NONE;
               }

               cfl.SetConditions(conds);
            }
         }
      }

      /// <summary>
      /// A click on a production-order link arrow is cancelled so the default link does not run.
      /// The order is then looked up by document number plus cached series, and the SBO production
      /// order form opens by its absolute entry. If no order matches, nothing opens.
      /// </summary>
      public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         base.ItemEvent_Click(eventData, bubbleEvent);
         if ( eventData.BeforeAction )
         {
            if ( eventData.ItemUID == myProdOrderFromFKFieldSet.LinkedButtonUniqueID )
            {
               // Cancelling the bubble stops the default link behaviour, so only the lookup below
               // opens a form.
               bubbleEvent.Value = false;
               BxPPSDataObjectSet.ProductionOrdersObjectRow po = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProdOrderFromFKFieldSet.ValueAsInt, myProductionOrderFromSeries);
               if (po != null)
                  App.SBOApplication.OpenForm(SboDis.BoFormObjectEnum.fo_ProductionOrder, null, po.AbsoluteEntrySBO.ToString() );
            }else
            if ( eventData.ItemUID == myProdOrderToFKFieldSet.LinkedButtonUniqueID )
            {
               bubbleEvent.Value = false;
               BxPPSDataObjectSet.ProductionOrdersObjectRow po = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProdOrderToFKFieldSet.ValueAsInt, myProductionOrderToSeries);
               if (po != null)
                  App.SBOApplication.OpenForm(SboDis.BoFormObjectEnum.fo_ProductionOrder, null, po.AbsoluteEntrySBO.ToString() );
            }else
            {
            }
         }
      }

      /// <summary>
      /// When a document number is typed and resolved to an order, that order's series is cached.
      /// This keeps the linked button correct even when the series combo was not used.
      /// </summary>
      public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
      {
         base.OnProdOrderDocNumChanged(uid, po);

         if (uid == myProdOrderFromFKFieldSet.DataEntryItemUniqueID){
            myProductionOrderFromSeries = po.SeriesSBO;
         }else
         if (uid == myProdOrderToFKFieldSet.DataEntryItemUniqueID){
            myProductionOrderToSeries = po.SeriesSBO;
         }
      }

      /// <summary>
      /// Tells the base class which series to apply when it opens the document-number lookup for
      /// one of the two order fields. Other fields get the base behaviour.
      /// </summary>
      public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
      {
         if(myProdOrderFromFKFieldSet.DataEntryItemUniqueID == editTextUID){
            return GetCurrentSeriesProductionOrderFrom();
         }else
         if (myProdOrderToFKFieldSet.DataEntryItemUniqueID == editTextUID){
            return GetCurrentSeriesProductionOrderTo();
         }else
            return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
      }

      /// <summary>
      /// Forms not built from an SRF have their add and find menus and their navigation turned off,
      /// and are not auto-managed. The form only gathers parameters and never edits records.
      /// </summary>
      protected override void OnLoadCompleted()
      {
         base.OnLoadCompleted();      
         if ( !LoadedFromSRF )
         {
            EnableAddModeMenu = false;
            EnableFindModeMenu = false;
            EnableNavigationButtons = false;
            AutoManaged = false;
         }
      }

      private string GetUDSValue(string uid)
      {
         return (SBOFormUserDataSources.Item(uid) as SboDis.UserDataSource).ValueEx;
      }

      private void SetUDSValue(string uid, string val)
      {
         (SBOFormUserDataSources.Item(uid) as SboDis.UserDataSource).ValueEx = val;
      }




      /// <summary>
      /// Makes each item lookup respect the bound the user has already set. Example: with
      /// OperationFrom = "A100", the OperationTo list is limited to ItemCode &gt;= 'A100'. Product
      /// lookups are always limited to inventory items. When the opposite bound is empty, operation
      /// and material lookups fall back to the base clause.
      /// </summary>
      public override string ItemGetWhereClauseForCFL(string editTextUID)
      {
         if (editTextUID == UID_OperationTo)
         {
            string opFrom = GetUDSValue(UID_OperationFrom);
            if (!IsEmpty(opFrom)) return BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName + " >= " + opFrom.ToSQLString();
         }else
         if (editTextUID == UID_OperationFrom)
         {
             string opTo = GetUDSValue(UID_OperationTo);
             if (!IsEmpty(opTo)) return BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName + " <= " + opTo.ToSQLString();
         }else
         if (editTextUID == UID_ProductTo )
         {
            // Product lookups keep the inventory-item filter even when no opposite bound exists,
            // so the method returns here and never uses the base clause.
            string where = BxPPSDataSet.Me.Items.InventoryItemSBOColumn.ColumnName + " = " + true.ToSQLString();
            string pFrom = GetUDSValue(UID_ProductFrom);
            if ( !IsEmpty(pFrom) ) where += " AND " + BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName + " >= " + pFrom.ToSQLString();
            return where;
         }else
         if (editTextUID == UID_ProductFrom )
         {
            string where = BxPPSDataSet.Me.Items.InventoryItemSBOColumn.ColumnName + " = " + true.ToSQLString();
            string pTo = GetUDSValue(UID_ProductTo);
            if ( !IsEmpty(pTo) ) where += " AND " + BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName + " <= " + pTo.ToSQLString();
            return where;
         }else
         if (editTextUID == UID_MaterialTo)
         {
            string from = GetUDSValue(UID_MaterialFrom);
            if (!IsEmpty(from)) return BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName + " >= " + from.ToSQLString();
         }else
         if (editTextUID == UID_MaterialFrom)
         {
             string to = GetUDSValue(UID_MaterialTo);
             if (!IsEmpty(to)) return BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName + " <= " + to.ToSQLString();
         }
         return base.ItemGetWhereClauseForCFL(editTextUID);
      }

      /// <summary>
      /// Same mutual bounding as for items, applied to work-center codes. When the opposite field
      /// is empty, the base clause is used.
      /// </summary>
      public override string WorkCenterGetWhereClauseForCFL(string editTextUID)
      {
         if (editTextUID == UID_WorkCenterTo)
         {
            string from = GetUDSValue(UID_WorkCenterFrom);
            if (!IsEmpty(from))
               return BxPPSDataSet.Me.WorkCenter.CodeColumn.ColumnName + " >= " + from.ToSQLString();
         }
         else if (editTextUID == UID_WorkCenterFrom)
         {
            string to = GetUDSValue(UID_WorkCenterTo);
            if (!IsEmpty(to))
               return BxPPSDataSet.Me.WorkCenter.CodeColumn.ColumnName + " <= " + to.ToSQLString();
         }
         return base.WorkCenterGetWhereClauseForCFL(editTextUID);
      }

      /// <summary>
      /// On OK the date range is checked first. If from is after to, an error is shown and no
      /// report is built. The base handler still runs afterwards in every case.
      /// </summary>
      public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
         if (eventData.BeforeAction)
         {
            switch (eventData.ItemUID)
               {
                  case BUTTON_Ok:
                     {
                         DateTime from = GetUDSValue(UID_DateFrom).DateParse();
                         DateTime to = GetUDSValue(UID_DateTo).DateParse();
                         if (from <= to)
                         {   
                            BxPPSDataSet.QueryParameters par = new BxPPSDataSet.QueryParameters();
                            
                            par.DateFrom = GetUDSValue(UID_DateFrom).DateParse();
                            par.DateTo = GetUDSValue(UID_DateTo).DateParse();
                                                      
                            par.WorkCenterFrom = GetUDSValue(UID_WorkCenterFrom);
                            par.WorkCenterTo = GetUDSValue(UID_WorkCenterTo);
                            
                            par.OperationFrom = GetUDSValue(UID_OperationFrom);
                            par.OperationTo = GetUDSValue(UID_OperationTo);

                            par.IsJobRequirements = myIsJobRequirements;

                            par.ProductFrom = GetUDSValue(UID_ProductFrom);
                            par.ProductTo = GetUDSValue(UID_ProductTo);

                            // Empty order number fields are passed through IntParse, so the report
                            // receives whatever that conversion produces.
                            par.ProductionOrderDocNumFrom = GetUDSValue(UID_ProductionOrderNoFrom).IntParse();
                            par.ProductionOrderDocNumTo = GetUDSValue(UID_ProductionOrderNoTo).IntParse();
                            // Planned production orders are always included, because the form
                            // offers no option for them.
                            par.IncludePlannedProdOrders = true;

                            if(myIsJobRequirements)
                            {
                               par.Feature = GetUDSValue(UID_Feature);
                               par.IncludeMaterialRequirements = GetUDSValue(UID_MaterialRequirements).BoolParse();
                            }
                            else
                            {
                               par.MaterialFrom = GetUDSValue(UID_MaterialFrom);
                               par.MaterialTo = GetUDSValue(UID_MaterialTo);
                               // Material mode always sends material group 0, because the form has
                               // no group field.
                               par.MaterialGroup = 0;
                            }
                            
                            // Mode-specific parameters are set above. The report that is opened
                            // matches the mode, and it is shown and printed in front of this form.
                            if(par.IsJobRequirements) App.ServiceManager.ReportFactory.NewRpt_JobRequirements(par).ShowDialogAndPrint(this);
                            else App.ServiceManager.ReportFactory.NewRpt_MaterialRequirements(par).ShowDialogAndPrint(this);
                         
                         }else
                            App.ShowErrorText(L.DateToMustBeGreaterThanOrEqualToDateFrom);
                        // Only the OK button needs this handling, so other item presses go
                        // straight to the base handler.
                        break;
                     }
               }
         }
         base.ItemEvent_ItemPressed(eventData, bubbleEvent);
      }
   }
}
