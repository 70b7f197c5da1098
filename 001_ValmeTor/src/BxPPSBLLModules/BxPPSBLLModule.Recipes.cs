// Recipes (versioned per item) and their lines, on the module's company database.
using System;
using System.Data;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The item's recipe of the highest version, null when the item has none.</summary>
        public BxPPSDataSet.RecipeRow Recipe_QueryByItemCode(string itemCode)
        {
            BxPPSDataSet.RecipeDataTable table = new BxPPSDataSet.RecipeDataTable();
            return First<BxPPSDataSet.RecipeRow>(Fill(DBConnectionParams, table, Q(table.ItemCodeColumn) + " = @0", Q(table.VersionColumn) + " DESC", itemCode));
        }

        /// <summary>The lines of the recipe in their visual order.</summary>
        public BxPPSDataSet.RecipeLinesDataTable RecipeLines_GetByRecipeCode(string recipeCode)
        {
            BxPPSDataSet.RecipeLinesDataTable table = new BxPPSDataSet.RecipeLinesDataTable();
            return Fill(DBConnectionParams, table, Q(table.FatherCodeColumn) + " = @0", Q(table.VisualOrderColumn) + ", " + Q(table.CodeColumn), recipeCode);
        }
    }
}
