using BxLib;
using BxLibCore;
using BxDALinterfaces;
using SAPbouiCOM;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework.Generic;
using ValmeTor.BusinessServiceFramework.Purchasing;
using ValmeTor.BusinessObjects;
using ValmeTor.BusinessServiceFramework.BOMs;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.DataObjects.BxPPSDataObject;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Třída jako redirect na standardní formulář Nákupní příjemka - pro navázání některých speciálních procesů
    /// </summary>
    public class SBOFrm_GoodsReceiptPO : BxPPSSBOForm
    {
        #region Konstanty
        /// <summary>
        /// Kód typu formuláře.
        /// </summary>
        public const string FORM_TYPE_CODE = "143";

        /// <summary>
        /// UID položek na formuláři
        /// </summary>
        public const string UID_DocNumber = "8";
        /// <summary>
        /// These UIDs and column IDs are fixed IDs on the standard form and must match it exactly.
        /// </summary>
        public const string UID_Matrix = "38";

        /// <summary>
        /// IDčka sloupců
        /// </summary>
        public const string COLID_ItemCode = "1";
        public const string COLID_Quantity = "11";
        public const string COLID_BaseType = "43";
        public const string COLID_BaseRef = "44";
        public const string COLID_BaseEntry = "45";
        public const string COLID_BaseLine = "46";
        #endregion
        #region Atributy
        /// <summary>
        /// Cached position v matici.
        /// </summary>
        protected Matrix myMatrixCached;

        protected Column myItemCodeColumnCached;
        protected Column myQuantityColumnCached;

        protected Column myBaseTypeColumnCached;
        protected Column myBaseRefColumnCached;
        protected Column myBaseEntryColumnCached;
        protected Column myBaseLineColumnCached;

        /// <summary>
        /// Číslo dokladu, který se bude hledat.
        /// </summary>
        private int myDocNumToFind;
        #endregion

        #region Konstruktory
        /// <summary>
        /// The docNum argument reaches PreInitialize through the base as the instance parameter.
        /// Zero means the form does not search for a document.
        /// </summary>
        public SBOFrm_GoodsReceiptPO(BxApplication app, Form form, int docNum) : base(app, form, docNum)
        {
            // The placeholder table is created here, before the base initialization goes on to use
            // it.
            CreateTestDataSourceIfNotExists(); // vytvoření fiktivní UDT s jedním záznamem, která slouží jako datový zdroj
        }

        /// <summary>
        /// Předzpracování instance formuláře.
        /// </summary>
        /// <param name="instanceParam"> Libovolný parametr instance formuláře.</param>
        protected override void PreInitialize(object instanceParam)
        {
            // The unboxing cast requires a boxed int to be passed through the base.
            myDocNumToFind = (int)instanceParam;

            // items, které se nemají zobrazovat
            myUIDsToDisableAndNotUsedInUDFForm.Add("U_BXPUndon");

            base.PreInitialize(instanceParam);
        }
        #endregion

        /// <summary>
        /// Po načtení formuláře zastaví progress bar.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            App.StopProgressBar();
            base.OnLoadCompleted();
        }

        #region Vlastnosti
        /// <summary>
        /// Matice s řádky dokladu.
        /// </summary>
        protected Matrix Matrix
        {
            // The column getters below are built on this one; each caches its object on first use.
            get
            {
                // The lookup is deferred until first use, so the item has to exist on the form by
                // then.
                if (myMatrixCached == null)
                    myMatrixCached = (Matrix)FindItem(UID_Matrix).Specific;
                return myMatrixCached;
            }
        }

        /// <summary>
        /// Sloupec kódu položky.
        /// </summary>
        protected Column ItemCodeColumn
        {
            get
            {
                if (myItemCodeColumnCached == null)
                    myItemCodeColumnCached = Matrix.Columns.Item(COLID_ItemCode);
                return myItemCodeColumnCached;
            }
        }

        /// <summary>
        /// Sloupec množství.
        /// </summary>
        protected Column QuantityColumn
        {
            get
            {
                if (myQuantityColumnCached == null)
                    myQuantityColumnCached = Matrix.Columns.Item(COLID_Quantity);
                return myQuantityColumnCached;
            }
        }

        /// <summary>
        /// Sloupec typu základního dokladu.
        /// </summary>
        protected Column BaseTypeColumn
        {
            get
            {
                if (myBaseTypeColumnCached == null)
                    myBaseTypeColumnCached = Matrix.Columns.Item(COLID_BaseType);
                return myBaseTypeColumnCached;
            }
        }

        /// <summary>
        /// Sloupec reference základního dokladu.
        /// </summary>
        protected Column BaseRefColumn
        {
            get
            {
                if (myBaseRefColumnCached == null)
                    myBaseRefColumnCached = Matrix.Columns.Item(COLID_BaseRef);
                return myBaseRefColumnCached;
            }
        }

        /// <summary>
        /// Sloupec DocEntry základního dokladu.
        /// </summary>
        protected Column BaseEntryColumn
        {
            get
            {
                if (myBaseEntryColumnCached == null)
                    myBaseEntryColumnCached = Matrix.Columns.Item(COLID_BaseEntry);
                return myBaseEntryColumnCached;
            }
        }

        /// <summary>
        /// Sloupec řádku základního dokladu.
        /// </summary>
        protected Column BaseLineColumn
        {
            get
            {
                if (myBaseLineColumnCached == null)
                    myBaseLineColumnCached = Matrix.Columns.Item(COLID_BaseLine);
                return myBaseLineColumnCached;
            }
        }
        #endregion

        #region Zpracování události
        /// <summary>
        /// Obslužná metoda události načtení formuláře ze zdrojů.
        /// </summary>
        /// <param name="eventData">Data události.</param>
        /// <param name="bubbleEvent"> Indikátor propagace události do aplikace: propagovat zpět do SBO aplikace tuto událost, nebo nepropagovat.
        /// Pokud v metodě nastaveno na true, událost je propagována zpět do aplikace, pokud false nastavenou událost aplikace nepodchytí.</param>
        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);

            // zpracování - až post
            if (!eventData.BeforeAction)
            {
                // This runs only after the base load, in the post phase. A zero document number
                // leaves the form in its normal mode.
                if (myDocNumToFind != 0)
                {
                    // The form switches to find mode, and the number is written there before the
                    // OK click runs the search for it.
                    Select(); // přechod do find režimu
                    FormMode = BxFormMode.Find;
                    ((EditText)FindItem(UID_DocNumber).Specific).Value = BxCoreUtility.IntToString(myDocNumToFind);

                    // Clicking OK in find mode makes the standard form run the search, which loads
                    // the requested document.
                    ClickOKButton(); // bude se spouštět ItemEvent kliku na tlačítko OK
                }
            }
        }

        /// <summary>
        /// Obsluha události přidání nového dokladu do databáze.
        /// </summary>
        /// <param name="eventData">Data události.</param>
        /// <param name="bubbleEvent"> Indikátor propagace události do aplikace: propagovat zpět do SBO aplikace tuto událost, nebo nepropagovat.
        /// Pokud v metodě nastaveno na true, událost je propagována zpět do aplikace, pokud false nastavenou událost aplikace nepodchytí.</param>
        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            // The base runs first, and it can clear bubbleEvent so the updates below are skipped.
            base.FormDataEvent_Add(eventData, bubbleEvent);

            // obslužné chování
            if (bubbleEvent.Value)
            {
                // akce na pre
                if (eventData.BeforeAction)
                {
                }
                else // akce na post
                {
					// ok akce
                    if (eventData.ActionSuccess)
                    {
                        // Drafts are skipped, because only saved receipts should update the
                        // purchase line extensions.
                        if (eventData.SBOBusinessObjectCode != SAPbobsCOM.BoObjectTypes.oDrafts) // nepotřebujem řešit u konceptů
                        {
                            // The DocEntry comes from the object key. int.Parse throws if the tag
                            // is missing or not numeric, so neither update then runs.
                            int purchaseDeliveryDocEntry = int.Parse(BxDALforSBODIAPI.BxUtility.GetBusinessObjectKeyTagValue(eventData.ObjectKey, "DocEntry"));

                            // update pro ExtensionProperty PurchaseQuotationLine
                            App.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationLineExtensionUpdateForGoodsReceiptPO(App.DBConnectionParams, purchaseDeliveryDocEntry);                            

                            // update pro ExtensionProperty PurchaseOrderLine
                            App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionUpdateForGoodsReceiptPO(App.DBConnectionParams, purchaseDeliveryDocEntry);
                        }
                    }
                }
            }
		}
        #endregion

    }
}
