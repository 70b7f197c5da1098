/*
 * Form for releasing recipes to bills of materials in bulk. When it is opened with a recipe table
 * and a parent recipe editor, it instead acts as a list of those recipes only. In normal mode the
 * user picks an item code range and the Released and Last versions flags. Load then queries
 * recipes, drops those whose item is on hold or not found, and fills the grid. Release to BoM
 * sends the selected rows to a background thread. Grid row indices are used to index
 * myLastLoadedTable, so LoadRecipes keeps the grid and that table filled from the same data.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;

using BxLib;
using BxLibCore;

using ValmeTor;
using ValmeTor.UISupport;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSLocalization;
using System.Windows.Forms;
using System.Threading;

namespace ValmeTor.BxPPSForms
{
    public class Frm_RecipeMassRelease: BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXRECMRE";

        public const string UID_ProductFrom = "BXPRFR";
        public const string UID_ProductTo = "BXPRTO";
        public const string UID_IsReleased = "BXREL";
        public const string UID_LastVersions = "BXLAVER";
        public const string UID_ReleaseToBoM = "BXRELBOM";
        public const string UID_Load = "BXLOAD";
        
        private BxPPSItemFKFieldSet myProductFrom;
        private BxPPSItemFKFieldSet myProductTo;
        private BxLabeledItem myIsReleased;
        private BxLabeledItem myLastVersions;
        private Grd_RecipeMassRelease myGrid;

        /// <summary>
        /// True only when both a recipe table and a parent editor were passed; it selects the
        /// list-only mode.
        /// </summary>
        private Boolean myIsCFL;
        private Frm_RecipeEditor myParentRecipe;
        private BxPPSDataSet.RecipeDataTable myLastLoadedTable;

        public Frm_RecipeMassRelease(ValmeTor app)
            : this(app, null, null) { }

		public Frm_RecipeMassRelease(ValmeTor app, BxPPSDataSet.RecipeDataTable recipes, Frm_RecipeEditor parent)
            : base( app, FORM_TYPE_CODE, L.RecipeMassRelease, 800, 500, 2, null, new object[] { recipes, parent })
        {
			// Puts the form in OK mode from the start; ItemEvent_ItemPressed also restores OK mode
			// after each press.
			if (this.FormMode != BxFormMode.OKMode)
				this.FormMode = BxFormMode.OKMode;
        }

        public Boolean IsCFL
        {
            get {
                return myIsCFL;
            }
        }

        public Frm_RecipeEditor ParentRecipe
        {
            get
            {
                return myParentRecipe;
            }
        }

        protected override void PreInitialize( object instanceParam )
        {
			base.PreInitialize( instanceParam );

            if(instanceParam != null)
            {
                // The array holds the recipe table and then the parent editor, in the order the
                // constructor builds it. The single-argument constructor passes null for both.
                object[] parameters = (object[]) instanceParam;
                myLastLoadedTable = (BxPPSDataSet.RecipeDataTable) parameters[0];
                myParentRecipe = (Frm_RecipeEditor) parameters[1];               
                
                if(myLastLoadedTable != null &&  myParentRecipe != null)
                    myIsCFL = true;
            }         
        }

        public override void InitializeComponent()
        {
            BxItemBox itemBox = new BxItemBox( App, this, new BxLayoutConditions( 2 ));
			
			myProductFrom = AddItemFKFieldSet(itemBox, UID_ProductFrom, L.ProductFrom,true);
			myProductTo = AddItemFKFieldSet(itemBox, UID_ProductTo, L.ProductTo,true);

            myIsReleased = itemBox.AddLabeledCheckbox( L.Released, UID_IsReleased, UID_IsReleased );
			myLastVersions = itemBox.AddLabeledCheckbox( L.LastVersions, UID_LastVersions, UID_LastVersions );

			itemBox = new BxItemBox( App, this, new BxLayoutConditions( 2, true ) );
			BxPushButtonGroup loadGroup = new BxPushButtonGroup( App, itemBox, 1, HorizontalAlignment.Left  );
			loadGroup.Add( UID_Load, L.Load );
        

            myGrid = new Grd_RecipeMassRelease( App, this, new BxLayoutConditions( 2, true ), 20 );

			SBOForm.AutoManaged = false;
			AddCancelButton();
			AddButton( L.ReleaseToBoM, UID_ReleaseToBoM );
            
        }

        protected override void AfterLoadCompleted()
        {
            // In list-only mode the filters and the Load and Release buttons are hidden, and the
            // passed table is shown at once. Otherwise Last versions starts checked and Released
            // starts unchecked.
            if(myIsCFL)
            {
				myIsReleased.Visible = false;
				myLastVersions.Visible = false;
                FindItem( UID_Load ).Visible = false;
                FindItem( UID_ReleaseToBoM ).Visible = false;
                SBOForm.Title = L.Recipes;
                LoadRecipes( myLastLoadedTable );
            }
			else
			{
				myLastVersions.ValueAsBool = true;
				myIsReleased.ValueAsBool = false;
			}
        }

        public override void ItemEvent_ItemPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
        {
            if (eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {                   
					case UID_Load:
                        OnLoadButtonPressed();
                        break;
                    case UID_ReleaseToBoM:
                        OnReleaseToBoMButtonPressed();
                        break;
                }
            }
            else
            {
                if (eventData.ItemUID == OKButtonID)
                {
                    // In list-only mode the OK button closes the form after the press is handled.
                    if (myIsCFL)
                        Close();
               }

				if( FormMode != BxFormMode.OKMode )
					FormMode = BxFormMode.OKMode;
            }
        }

        private void OnReleaseToBoMButtonPressed()
        {
            List<BxPPSDataSet.RecipeRow> recipeList = new List<BxPPSDataSet.RecipeRow>();

            // Each selected grid index is read straight from myLastLoadedTable, which relies on
            // the grid rows matching that table's order.
            if (myGrid.AsGridRows.SelectedRows != null && myGrid.AsGridRows.SelectedRows.Count > 0)
            {                
                foreach (int index in myGrid.AsGridRows.SelectedRows)
                {
                    BxPPSDataSet.RecipeRow recipe = myLastLoadedTable[index];
                    BxPPSDataObjectSet.ProductTreesObjectRow prodTree = App.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCode(
                        App.DBConnectionParams, recipe.ItemCode );
                    recipeList.Add( recipe );
                }

                // The release runs on a separate thread with its own progress bar, so this handler
                // returns at once.
                Thread t = new Thread(new ParameterizedThreadStart( ReleaseToBoMThread ));
                t.Start( recipeList );
            }

            else
            {
                App.ShowErrorText( L.NoRowSelected );
            }
        }

        private void ReleaseToBoMThread(object parameter)
        {
            try
            {
                List<BxPPSDataSet.RecipeRow> recipeList = (List<BxPPSDataSet.RecipeRow>)parameter;

                // Each recipe that fails is logged and counted, and the loop goes on. For example,
                // 5 recipes with 2 failures report 3 released and 2 not released.
                int errors = 0;
                try
                {
                    App.StartProgressBar( L.RecipeMassRelease, recipeList.Count );
                    int j = 0;
                    foreach(BxPPSDataSet.RecipeRow recipe in recipeList)
                    {
                        try
                        {
                            App.IncrementProgressBar();
                            App.ProgressBarSetText( L.RecipeMassRelease + ": " + recipe.ItemCode + " " + (++j) + "/" + recipeList.Count );
                            App.BLLModulesManager.GetBLLModule().Recipe_ReleaseToBoM( recipe, true );
                        }
                        catch (Exception e)
                        {
                            App.ServiceManager.LoggingService.LogError( e.Message );
                            errors++;
                        }
                    }
                }
                finally
                {
                    // Stopped in finally so the bar is removed even when an exception escapes
                    // outside the per-recipe catch.
                    App.StopProgressBar();
                }
                App.MessageBox( L.RecipesReleasedNotReleasedBecauseOfErroFormat( recipeList.Count - errors, errors ) );
            }
            catch (Exception exception)
            {
                try
                {
                    // A thread abort is not reported. Any other exception goes to the application
                    // handler, and a failure there is swallowed so the background thread does not
                    // end with an unhandled exception.
                    if( !(exception is ThreadAbortException) )
                        App.HandleException( exception );
                }
                catch( Exception ) { }
            }
        }

        private void OnLoadButtonPressed()
        {
            try
            {
                App.StartProgressBar( L.LoadingData, 2 );
                //load recipes
                BxPPSDataSet.RecipeDataTable recipes = App.BLLModulesManager.GetBLLModule().Recipes_QueryByItemCodeInterval(
                myProductFrom.ValueAsString, myProductTo.ValueAsString, myLastVersions.ValueAsBool, myIsReleased.ValueAsBool );
                //Get all itemcodes of recipes
                List<String> itemCodes = new List<String>();
                // Collects distinct item codes, so items are queried once per code even when
                // several recipe versions share an item.
                foreach (BxPPSDataSet.RecipeRow recipeRow in recipes)
                {
                    if (!itemCodes.Contains( recipeRow.ItemCode ))
                        itemCodes.Add( recipeRow.ItemCode );
                }
                BxPPSDataSet.ItemsDataTable recipeItems = App.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(
                    App.DBConnectionParams, itemCodes);
                // Indexes the fetched items by SBO item code for the filter below.
                BxDictionary<String, BxPPSDataSet.ItemsRow> itemsDic = new BxDictionary<string, BxPPSDataSet.ItemsRow>( BxCoreUtility.DictionaryEqualityComparer );
                foreach (BxPPSDataSet.ItemsRow item in recipeItems)
                    itemsDic.Add( item.ItemCodeSBO, item );

                //Remove recipes whose item is on hold or was not found
                for (int i = recipes.Count - 1; i >= 0; i--)
                {
                    BxPPSDataSet.ItemsRow item;
                    // Walks backward so removing row i does not shift the rows not yet visited. A
                    // recipe stays only if its item was found and is not on hold.
                    if (itemsDic.TryGetValue( recipes[i].ItemCode, out item))
                    {
                        if (item.OnHoldSBO == true)
                            recipes.RemoveRecipeRow( recipes[i] );
                    }
                    else
                        recipes.RemoveRecipeRow( recipes[i] );
                }

                // An empty result is still loaded, so the grid and myLastLoadedTable both come
                // from the empty query.
                if (recipes.Count <= 0)
                    App.ShowBlueText( L.NoRecordsFound );
                LoadRecipes( recipes );
            }
            finally
            {
                App.StopProgressBar();
            }
        }

        private void LoadRecipes(BxPPSDataSet.RecipeDataTable recipes)
        {
			myGrid.FillGrid(recipes);
			myLastLoadedTable = recipes;
		}
	}
}
