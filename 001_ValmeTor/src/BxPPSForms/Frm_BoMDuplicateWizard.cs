/*
 * Shows a dialog for a bill of materials with too many lines, where the user picks a product code
 * under which the bill is saved as a new one. The constructor passes the BoM form, its matrix and
 * the line count as one array. PreInitialize unpacks that array, and InitializeComponent relies on
 * those fields, so PreInitialize must run first. The owning BoM form is disabled while the dialog
 * is open and released on Create or cancel. Create stays disabled until DataReady is called, and a
 * product that already has a BoM is rejected.
 */
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSDALModules;
using BxPPSBLLModules;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
  public class Frm_BoMDuplicateWizard : BxPPSFormUI
  {
    public const string FORM_TYPE_CODE = "BXPBMDUW";

    public const string UID_CreateButton = "BXPCRTU";
  
    #region Sub UniqueIDs
    protected const string UID_TreeCode = "BXPTRC";
    protected const string UID_SText = "BXPSTXT1";
    protected const string UID_SText2 = "BXPSTXT2";
    protected const string UID_SText3 = "BXPSTXT3";
    #endregion

    #region Items
    BxLabeledItem myItemCodeItem;
    #endregion

    #region Form instance objects
    protected SBOFrm_BillOfMaterials myBoMForm;
    protected SBOMtx_BillOfMaterials myBoMMtx;
    protected int myNumBoMLines;
    /// <summary>
    /// Set only on a successful Create, so FormClose does not release the BoM form a second time.
    /// </summary>
    protected bool myFormClosedWithOK = false;
    #endregion

    public Frm_BoMDuplicateWizard(BxApplication app, SBOFrm_BillOfMaterials bomForm, SBOMtx_BillOfMaterials bomMatrix, int numBoMLines)
      : base(app, Frm_BoMDuplicateWizard.FORM_TYPE_CODE, BxPPSLocalization.L.BillOfMaterialsDuplicateWizard, 300, 120, 2, null, new object[] { bomForm, bomMatrix, numBoMLines })
    {
    }

    public override void InitializeComponent()
    {
      BxItemBox myDialogLayout = new BxItemBox(
        App, this, true, false, 0.6, new BxLayoutConditions(2, true, 5, false)
        );

      myDialogLayout.AddLabel(BxPPSLocalization.L.BoMContainsTooManyLinesFormat(myNumBoMLines), UID_SText);
      myDialogLayout.AddLabel(BxPPSLocalization.L.YouMustCreateTheOrderUsingThisDialog, UID_SText2);
      myDialogLayout.AddLabel("", UID_SText3);

      myItemCodeItem = myDialogLayout.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductTrees.TreeCodeSBOColumn, 3, BxLinkedObject.ProductTree, "ItemCode", null);

      AddButton(BxPPSLocalization.L.Create, UID_CreateButton);

      AddCancelButton();
      AutoManaged = false;
      myBoMForm.DisableForServerForm(this);
    }

    #region Events Definitions

    public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

      // Runs after the choice is applied, for either the entry field or its lookup button, and
      // uses only the first selected result.
      if (!eventData.BeforeAction && (eventData.ItemUID == myItemCodeItem.DataEntryItemUniqueID || eventData.ItemUID == myItemCodeItem.ChooseFromListButtonUniqueID))
      {
        string newProductCode = ((BxChooseFromListEvent)eventData).CFLResult(0);
        BxPPSDataObjectSet.ProductTreesObjectRow row = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams, newProductCode);
        // When the product already has a tree, the field keeps its previous value.
        if (row != null)
          App.ShowErrorText(BxPPSLocalization.L.ThisItemAlreadyHasABoM);
        else
          myItemCodeItem.ValueAsString = newProductCode;
      }
    }

    protected override void PreInitialize(object instanceParam)
    {
      if (instanceParam is object[])
      {
        object[] param = (object[])instanceParam;
        myBoMForm = param[0] as SBOFrm_BillOfMaterials;
        myBoMMtx = param[1] as SBOMtx_BillOfMaterials;
        // The unboxing throws if the third element is not an int.
        myNumBoMLines = (int)param[2];
      }

      base.PreInitialize(instanceParam);
    }

    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();
      SetButtonEnabled(UID_CreateButton, false);
      FormMode = BxFormMode.Add;
    }

    #endregion

    #region Events Handling

    public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.FormEvent_FormClose(eventData, bubbleEvent);
      // This is the cancel path; after Create, OnOKButtonPressed has already hidden the dialog and
      // released the BoM form.
      if (!myFormClosedWithOK)
      {
        Visible = false;
        myBoMForm.DisableForServerFormClear();
      }
    }

    protected void OnOKButtonPressed(BxBubbleEvent bubbleEvent)
    {
      if (BxCoreUtility.IsEmpty(myItemCodeItem.ValueAsString))
      {
        App.ShowErrorText(BxPPSLocalization.L.ProductCodeMandatory);
        // A false value also stops the base handler in ItemEvent_ItemPressed, so the dialog stays
        // open for correction.
        bubbleEvent.Value = false;
        return;
      }

      Visible = false;
      myFormClosedWithOK = true;
      // The BoM form is released before the save is run through it.
      myBoMForm.DisableForServerFormClear();

      FormMode = BxFormMode.Add;

      myBoMForm.SaveNewBoMValidateAndReload(myItemCodeItem.ValueAsString);

      // This keeps the base pressed handler from running after Close.
      bubbleEvent.Value = false;
      Close();
    }

    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction)
      {
        if (eventData.ItemUID == UID_CreateButton)
          OnOKButtonPressed(bubbleEvent);
      }
      // The base handler runs only if the Create handling did not cancel the event.
      if (bubbleEvent.Value)
        base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    }
    #endregion

    public void DataReady()
    {
      // This enables Create again, since AfterLoadCompleted disabled it, and selects the dialog.
      SetButtonEnabled(UID_CreateButton, true);
      Select();
    }

    public void SetProductCode(string productCode)
    {
      myItemCodeItem.ValueAsString = productCode;
    }
  }
}
