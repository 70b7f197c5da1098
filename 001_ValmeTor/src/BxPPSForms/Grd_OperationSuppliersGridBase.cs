using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxLib;
using static BxLib.BxFormUI;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using SAPbouiCOM;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Normalizovaný kód pro grid, který povoluje přidávat dodavatele
    /// do operací nebo do definice operací pro vzorce.
    /// </summary>
    public abstract class Grd_OperationSuppliersGridBase: BxPPSGridDA
    {
        protected bool myIsOutsourced;
        protected BxGridColumn mySupplierCodeColumn;
        protected BxGridColumn mySupplierNameColumn;
        protected BxGridColumn myPlannedQuantityColumn;
        protected string mySupplierCodeCache;
        protected int mySupplierRowCache;
        //--------------------------------------------------------------
        
        public Grd_OperationSuppliersGridBase(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
             : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
        {
                
        }
        //--------------------------------------------------------------

        public override void InitializeComponent()
        {
            mySupplierCodeColumn = AddColumnForDataColumn(mySupplierCodeDataColumn, BoLinkedObject.lf_BusinessPartner, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn));
            mySupplierNameColumn = AddColumnForDataColumn(mySupplierNameDataColumn, BoLinkedObject.lf_None);
            myPlannedQuantityColumn = AddColumnForDataColumn(myPlannedQuantityDataColumn, BoLinkedObject.lf_None);
            mySupplierNameColumn.Editable = false;

            base.InitializeComponent();
        }
        //--------------------------------------------------------------

        public string GetSupplierForRow(int row)
        {
            return GetValueString(mySupplierCodeDataColumn, row);
        }
        //--------------------------------------------------------------
        
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(mySupplierCodeDataColumn))
            {
                if (eventData.BeforeAction)
                {
                    // Before the list opens, it is limited to business partners with CardType "S"
                    // (suppliers), so only vendors can be chosen from the supplier code column.
                    Conditions SupplierConditions = (Conditions)App.SBOApplication.CreateObject(BoCreatableObjectType.cot_Conditions);
                    Condition SupplierCondition = SupplierConditions.Add();
                    SupplierCondition.Alias = "CardType";
                    SupplierCondition.Operation = BoConditionOperation.co_EQUAL;
                    SupplierCondition.CondVal = "S";
                    SBOFormChooseFromLists.Item(((BxChooseFromListUI)mySupplierCodeColumn.CFL).ID).SetConditions(SupplierConditions);
                }
                else
                {
                    // After the user picks from the list, only the first selected card code is
                    // taken; it fills the supplier name and may switch the form to update mode,
                    // the same as typing the code and validating.
                    OnSupplierCodeChanged(((BxChooseFromListEvent)(object)eventData).CFLResult(0), eventData.Row);
                }
            }                
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
        }
        //--------------------------------------------------------------  

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The code is read before the BeforeAction branch, so the check runs on whatever cell
            // fired the event, not only the supplier code column.
            string SBOCardCode = GetValueString(mySupplierCodeColumn.UniqueID, eventData.Row);

            if(eventData.BeforeAction)
            {
                //-----------------------Kontrola na dodavatele
                BxPPSDataSet.BusinessPartnersRow BP = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, SBOCardCode);
                // An unknown card code (BP is null) is not rejected here; only an existing partner
                // that is not a supplier cancels the validation.
                if (BP != null && BP.CardTypeSBO != BxPPSDataSet.VVCardTypesEnum.Supplier)
                {
                    bubbleEvent.Value = false;                  
                    App.ShowErrorText(BxPPSLocalization.L.IsNotAVendorFormat(SBOCardCode));                    
                }
            }
            else
            {
                if(eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(mySupplierCodeDataColumn))
                {
                    OnSupplierCodeChanged(SBOCardCode, eventData.Row);
                }
            }            
            base.ItemEvent_Validate(eventData, bubbleEvent);
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Validate: kontrola, že se ve výrobním příkazu neobjeví dvakrát stejný dodavatel.
        /// </summary>
        /// <param name="bubbleEvent"></param>
        public void ValidateSupplierCodeIsUnique(BxBubbleEvent bubbleEvent)
        {
            // Rows are scanned in order and the first occurrence of a code wins. Every later
            // duplicate raises its own error with a 1-based row number, e.g. the same code in rows
            // 0 and 2 reports row 3.
            List<string> SupplierList = new List<string>();

            for(int Row = 0; Row < RowCount; Row++)
            {
                string SBOCardCode = GetValueString(mySupplierCodeColumn.UniqueID, Row);
                // Empty codes are skipped, so several blank rows never count as duplicates.
                if(!BxCoreUtility.IsEmpty(SBOCardCode))
                {
                    if(SupplierList.Contains(SBOCardCode))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowSupplierCodeMustBeUniqueFormat(Row + 1));
                        bubbleEvent.Value = false;
                    }
                    else
                        SupplierList.Add(SBOCardCode);
                }
            }
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Kód volaný po změně dodavatele.
        /// </summary>
        /// <param name="cardCode"></param>
        protected void OnSupplierCodeChanged(string cardCode, int row)
        {
            //-----------------Nastavení názvu dodavatele-----------------------------//
            BxPPSDataSet.BusinessPartnersRow BP = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, cardCode);
            // A missing partner or a partner with no name clears the name cell, so a stale name
            // never stays next to a new code.
            if (BP != null && BP.CardNameSBO != null)
                SetValueString(mySupplierNameColumn.UniqueID, row, BP.CardNameSBO);
            else
                SetValueString(mySupplierNameColumn.UniqueID, row, "");
            //-------------------------------------------------------//

            if (mySupplierRowCache == row)
            {
                //-----------------------Test na změnu dodavatele------------------------------//
                if (mySupplierCodeCache != cardCode)
                {
                    mySupplierCodeCache = cardCode;
                    mySupplierRowCache = row;
                    // Only OK mode is moved to update mode; add and find modes are left as they
                    // are.
                    if (ContainerForm.FormMode == BxFormMode.fm_OK_MODE)
                        ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
                }
                //-------------------------------------------------------//

            }
            else
            {
                mySupplierCodeCache = cardCode;
                mySupplierRowCache = row;
            }


        
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Třída, do které patří: aplikace
        /// </summary>
        protected new ValmeTor App
        {
            get
            {
                // The base application is cast to ValmeTor to give access to the master data
                // module and localized messages; a grid hosted by another application type fails
                // here.
                return (ValmeTor)(base.App);
            }
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Příznak, zda je operace outsourcována
        /// </summary>
        public bool IsOutsourced
        {
            get
            {
                return myIsOutsourced;
            }
            set
            {
                myIsOutsourced = value;
            }
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Tabulka dodavatelů
        /// </summary>
        abstract protected DataTable SuppliersDataTable { get; }
        //--------------------------------------------------------------
        
        /// <summary>
        /// Sloupec kódu dodavatele.
        /// </summary>
        abstract protected DataColumn mySupplierCodeDataColumn { get; }
        //--------------------------------------------------------------

        /// <summary>
        /// Sloupec názvu dodavatele.
        /// </summary>
        abstract protected DataColumn mySupplierNameDataColumn { get; }
        //--------------------------------------------------------------

        /// <summary>
        /// Sloupec plánovaného množství dodavatele
        /// </summary>
        abstract protected DataColumn myPlannedQuantityDataColumn { get; }
        //--------------------------------------------------------------

        /// <summary>
        /// Slopec kódu, aby projekt mohl resetovat první sloupec v případě, že je jen jeden dodavatel
        /// </summary>
        public BxGridColumn SupplierCodeColumn
        {
            get
            {
                return mySupplierCodeColumn;
            }
        }

        /// <summary>
        /// Slopec názvu, aby projekt mohl resetovat první sloupec v případě, že je jen jeden dodavatel
        /// </summary>
        public BxGridColumn SupplierNameColumn
        {
            get
            {
                return mySupplierNameColumn;
            }
        }

        /// <summary>
        /// Sloupec plánovaného množství, aby projekt mohl resetovat první sloupec v případě, že je jen jeden dodavatel
        /// </summary>
        public BxGridColumn PlannedQuantityColumn
        {
            get
            {
                return myPlannedQuantityColumn;
            }
        }

        /// <summary>
        /// Datový sloupec názvu, aby projekt mohl resetovat první sloupec v případě, že je jen jeden dodavatel
        /// </summary>
        public DataColumn SupplierNameDataColumn
        {
            get
            {
                return mySupplierNameDataColumn;
            }
        }
        //===================================================

        /// <summary>
        /// Vrátí počet řádků bez posledního prázdného řádku.
        /// </summary>
        protected int GetLastNonEmptyRow()
        {
            // Only the last row is checked; an empty row in the middle is still counted. For
            // example, with 3 rows and the third one blank, the result is 2.
            int Result = RowCount;
            if (Result > 0)
                if (!IsSupplierCodeSelected(RowCount - 1))
                    Result--;
            return Result;
        }
        //--------------------------------------------------------------
        
        /// <summary>
        /// Má řádek zadaného dodavatele?
        /// </summary>
        /// <param name="row"></param>
        protected bool IsSupplierCodeSelected(int row)
        {
            // This compares with "" directly, while CheckSupplierCodeFieldFilled uses
            // BxCoreUtility.IsEmpty, so the two can differ for codes the helper treats as empty.
            return GetValueString(mySupplierCodeColumn.UniqueID, row) != "";
        }
        //---------------------------------------------------------------------------
        
        /// <summary>
        /// Zkontroluje, jestli je vyplněn kód zadaného dodavatele
        /// </summary>
        /// <param name="rowOfs">Řádek</param>
        /// <returns>Vrátí false, pokud není položka vyplněna</returns>
        protected bool CheckSupplierCodeFieldFilled(int rowOfs)
        {
            // A negative row offset, as from RowCount - 1 on an empty grid, counts as not filled
            // rather than being read.
            if (rowOfs >= 0)
            {
                string NameValue = GetValueString(mySupplierCodeDataColumn, rowOfs);
                return !BxCoreUtility.IsEmpty(NameValue);
            }
            else
                return false;
        }
        //--------------------------------------------------------------

        public virtual void DisableSomeFields()
        {
            // The name is always filled in from the business partner, so it stays read-only
            // whenever fields are disabled again.
            mySupplierNameColumn.Editable = false;
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Přidat řádek, pokud je to nezbytné
        /// </summary>
        public void AppendRowIfNeeded()
        {
            //------------Kontrola pouze když je vybráno outsorcování-------//
            if (!myIsOutsourced)
                return;
            //--------------------------------------------------------------

            if (RowCount > 0)
                if (!CheckSupplierCodeFieldFilled(RowCount - 1))
                    return;
            // One row is appended when the grid is empty or its last row already has a supplier
            // code, so there is always at most one trailing blank row to type into.
            AppendRows(1);
        }
        //--------------------------------------------------------------

        /// <summary>
        /// Stisk položky
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Row -1 means a press on the grid item itself rather than on a cell; the blank row is
            // added after the action so the grid has finished handling the press.
            if ((eventData.BeforeAction == false) && (eventData.Row == -1))         //Klepnutí na sloupec, ne na grid
                AppendRowIfNeeded();
            //------------------------------
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        //=======================================================================


    }
}
