using System;
using System.Windows.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using BxLib;
using BxLib.UI;
using BxLib.DB;
using BxLibCore;
using BxLibCore.DB.Query;
using BxLibCore.DI;
using ValmeTor.UISupport;
using ValmeTor.UISupport.SBOForm;
using BxPPSLocalization;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Formularz do zaewidencjonowania przyjęcia z produkcji
  /// </summary>
  public class Frm_ReceiveProductsFromProduction : BxPPSFormDA
  {
    #region Wykaz obrazów i zasobów. Stałe. Listy innych formularzy

    /// <summary>Kod typu formularza w SAP Business One</summary>
    public const String FORM_TYPE_CODE = "BXPPSRPFP";
    /// <summary>UID pola daty księgowania</summary>
    public const String UID_DOCUMENTDATE = "BXPPSDOCDA";
    /// <summary>UID pola odnośnika 2</summary>
    public const String UID_REFERENCE2 = "BXPPSREF";
    /// <summary>UID pola uwag operatora</summary>
    public const String UID_COMMENTS = "BXPPSCOMM";
    /// <summary>UID pola uwag księgowych</summary>
    public const String UID_JOURNALMEMO = "BXPPSJRNLM";

    #endregion

    #region Zmienne prywatne i chronione

    /// <summary>Etykieta pozycji z numerem dokumentu produkcyjnego</summary>
    protected BxLabeledItem myDocNumItem;
    /// <summary>Etykieta z datą księgowania</summary>
    protected BxLabeledItem myDocDateEditText;
    /// <summary>Etykieta z odnośnikiem 2</summary>
    protected BxLabeledItem myRef2EditText;
    /// <summary>Etykieta z uwagami operatora</summary>
    protected BxLabeledItem myCommentsEditText;
    /// <summary>Etykieta z uwagami księgowymi</summary>
    protected BxLabeledItem myJournalMemoEditText;
    /// <summary>Wciśnięty Enter</summary>
    protected Boolean myIsEnterKeyPressed;
    /// <summary>Należy przerwać zamykanie formularza</summary>
    protected Boolean myMustPreventFormClose;
    /// <summary>Wciśnięty Ok</summary>
    protected Boolean myIsOkButtonPressed;
    /// <summary>Poprzednia wartość dokumentu produkcyjnego, by nie powodował ciągłego pojawiania się "*"</summary>
    protected Int32 myDocNum = 0;// Nowy formularz rozpoczyna od tego dokumentu produkcyjnego, by zaraz nie pisał "*"

    #endregion

    #region Konstruktor

    /// <summary>Konstruktor</summary>
    /// <param name="app">Program nadrzędny</param>
    public Frm_ReceiveProductsFromProduction(BxApplication app)
      : base(app, FORM_TYPE_CODE, L.ReceiptProductsFromManufacturing, 800, 400, 2, null, null)
    {}

    #endregion

    #region IBxForm Members

    //---------------------------------------------------------------------------------------------
    /// <summary>Inicjalizuje komponenty wyglądu formularza</summary>
    public override void InitializeComponent()
    {
      // Boks poglądu głównego
      BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, false));

      // Pola formularza
      BxFormUI.CFLCondition[] formConditions = new BxFormUI.CFLCondition[1] {
        new BxFormUI.CFLCondition(
          BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn), 
          BoConditionOperation.co_EQUAL, "R") 
          // "R" - Uwolniony
      };
      // Numer dokumentu produkcyjnego
      myDocNumItem = AddProdOrderDocNumLabeledItem(
        itemBox, 
        BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn, false), 
        BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn), true, true);

      // Drugi boks poglądy głównego
      itemBox = new BxItemBox(App, this, true, false, 0.4, new BxLayoutConditions(1, true, 5, false));
      myDocDateEditText = itemBox.AddLabeledEditText(L.DocumentDate, UID_DOCUMENTDATE, 0, 0, UID_DOCUMENTDATE, null, BxDataType.Date, 10);
      myRef2EditText = itemBox.AddLabeledEditText(L.Ref2, UID_REFERENCE2, 0, 0, UID_REFERENCE2, null, BxDataType.Text, 11);
      myJournalMemoEditText = itemBox.AddLabeledEditText(L.JournalRemark, UID_JOURNALMEMO, 0, 0, UID_JOURNALMEMO, null, BxDataType.Text, 50);

      // Trzeci boks poglądy głównego
      itemBox = new BxItemBox(App, this, true, false, 0.7, new BxLayoutConditions(1, false, 5, true));
      myCommentsEditText = itemBox.AddLabeledExtEdit(L.Remarks, UID_COMMENTS, 0, 3, 0, UID_COMMENTS, null, BxDataType.LongText, 254);

      // Dodanie przycisków OK i Anuluj do wyglądu formularza
      AddOKButton();
      AddCancelButton();
      // Inne parametry formularza
      base.InitializeComponent();
    } // InitializeComponent #

    #endregion

    #region Zdarzenia

    //---------------------------------------------------------------------------------------------
    /// <summary>Zdarzenie: Klawisz nacisnięty</summary>
    /// <param name="eventData">Dane odebranego zdarzenia</param>
    /// <param name="bubbleEvent">Przekazanie zdarzenia do wewnętrznych klas w ramach aplikacji SAP Business One</param>
    public override void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_KeyDown(eventData, bubbleEvent);
      // Character 13 is Enter. The flag is set before the action, so the Click handler on the OK
      // button can tell a keyboard confirm from a mouse click.
      if(eventData.BeforeAction && eventData.CharPressed==13)
        myIsEnterKeyPressed = true;
    } // ItemEvent_KeyDown #

    /// <summary>Metoda wywoływana w momencie wybrania nowego dokumentu produkcyjnego</summary>
    /// <param name="uid">UID dokumentu produkcyjnego, który to spowodował</param>
    /// <param name="po">Produkcja będąca w rekordzie źródłowym</param>
    public override void OnProdOrderDocNumChanged(String uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
    {
      // Comparing with the last number avoids switching to Add mode again for the same document.
      // myDocNum starts at 0, so the first real order always counts as a change.
      if (po.DocumentNumberSBO!=myDocNum)
      {// Jeśli zamówienie produkcyjne zostało faktycznie zmienione
        // Wyświetlamy przycisk Ok
        if (!myIsOkButtonPressed)
          FormMode = BxFormMode.Add;
        // The number is remembered even while OK is pressed, so a later event for the same order
        // does not switch the mode.
        myDocNum = po.DocumentNumberSBO;
      }
      base.OnProdOrderDocNumChanged(uid, po);
    } // OnProdOrderDocNumChanged #

    /// <summary>Metoda wywoływana w momencie usunięcia zawartości pola wyboru dokumentu produkcyjnego</summary>
    /// <param name="uid">UID dokumentu produkcyjnego, który to spowodował</param>
    public override void OnProdOrderDocNumErased(String uid)
    {
      // Freeze and UnFreeze are paired in try/finally so the form is never left frozen if Freeze
      // throws.
      try
      {
        Freeze();
      }
      finally
      {
        UnFreeze();
      }
      base.OnProdOrderDocNumErased(uid);
    } // OnProdOrderDocNumErased #

    /// <summary>Element kliknięty</summary>
    /// <param name="eventData">Informacje o zdarzeniu</param>
    /// <param name="bubbleEvent">Przekazanie zdarzenia do wewnętrznych klas w ramach aplikacji SAP Business One</param>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // An OK press that follows an Enter keystroke is swallowed once; the flag is cleared so the
      // next real press goes through.
      if (eventData.ItemUID == OKButtonID && myMustPreventFormClose)
      {
        // Przerwane zamykanie formularza
        myMustPreventFormClose = false;
        bubbleEvent.Value = false;
      }
      else
      {
        // Zdarzenie bazowe
        base.ItemEvent_ItemPressed(eventData, bubbleEvent);

        // Przed wystąpieniem zdarzenia
        if (eventData.BeforeAction)
        {
          // The update runs before the action, so setting bubbleEvent.Value to false in it can
          // still cancel the press.
          if (eventData.ItemUID == OKButtonID && FormMode == BxFormMode.Update)
          {
            OnUpdateButtonPressed(bubbleEvent);
          } // if - jeśli wciśnięto przycisk Update (jako Ok w trybie Update)
        } // if - przed wystąpieniem zdarzenia
      }
    } // ItemEvent_ItemPressed #

    /// <summary>Na pozycji wystąpiło klikniecie</summary>
    /// <param name="eventData">Dane odebranego zdarzenia</param>
    /// <param name="bubbleEvent">Przekazanie zdarzenia do wewnętrznych klas w ramach aplikacji SAP Business One</param>
    public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_Click(eventData, bubbleEvent);

      if (eventData.ItemUID == OKButtonID)
      {
        // The pressed flag lives only between the before and after Click events in Add mode;
        // OnProdOrderDocNumChanged reads it to avoid changing the mode mid-press.
        if(FormMode==BxFormMode.Add)
          if (eventData.BeforeAction)
            myIsOkButtonPressed = true;
          else
            myIsOkButtonPressed = false;

        if (eventData.BeforeAction)
        {
          if (myIsEnterKeyPressed)
          {// Proszę przechwycić Enter, gdy wciśnięto Enter
            // Enter on the OK button arms the block that ItemEvent_ItemPressed consumes, so Enter
            // alone does not post or close.
            myMustPreventFormClose = true;
            myIsEnterKeyPressed = false;
          }
        }
        else
        {
          if (myMustPreventFormClose)
            bubbleEvent.Value = false;
        }
      } // if - jeśli kliknięto w Ok
    } // ItemEvent_Click #

    /// <summary>Wykonywane, gdy nastąpi kliknięcie na przycisk Aktualizuj (tj. OK w trybie Update)</summary>
    /// <param name="bubbleEvent">Treść zwracana o przebiegu zdarzenia</param>
    protected virtual void OnUpdateButtonPressed(BxBubbleEvent bubbleEvent)
    {
      // PressTab commits the field being edited so its value is read below.
      PressTab();

      // Jeśli przyjęcie nie zostało wykonane, przerywamy zdarzenie
      if (!PerformUpdate())
      {
        bubbleEvent.Value = false;
      }
    } // OnUpdateButtonPressed #

    #endregion

    #region Metody

    //---------------------------------------------------------------------------------------------
    /// <summary>Wykonywana, gdy nastąpi kliknięcie na przycisk Aktualizuj (tj. OK w trybie Update)</summary>
    /// <returns>Czy wykonywanie powinno przejść dalej</returns>
    protected Boolean PerformUpdate()
    {
      // Zapytanie o wygenerowanie operacji przyjęcia
      Int32 answer = App.MessageBox(L.TransactionsCannotBeModifiedLaterWantToProceed, 1, L.Ok, L.Cancel);
      // Any answer except the first button, OK, cancels the posting.
      if (answer != 1)
        return false;
      // Data udokumentowania
      DateTime postingDateTime;
      // An empty date means the current date; a date later than now is refused.
      if (BxUIComponentBase.IsEmpty(GetUDSStringValue(myDocDateEditText)))
        postingDateTime = App.GetDateTimeNow();
      else
        postingDateTime = GetUDSDateTimeValue(myDocDateEditText);
      if (postingDateTime > App.GetDateTimeNow())
      {
        App.ShowErrorText(L.PostingDateLaterThanSystemDate);
        return false;
      }

      // Pozostałe
      String plnRef2 = GetUDSStringValue(myRef2EditText);
      // Empty texts are passed as null so the posting gets no value for these fields instead of an
      // empty string.
      if (BxUIComponentBase.IsEmpty(plnRef2))
        plnRef2 = null;
      String plnJournalMemo = GetUDSStringValue(myJournalMemoEditText);
      if (BxUIComponentBase.IsEmpty(plnJournalMemo))
        plnJournalMemo = null;
      String plnComments = GetUDSStringValue(myCommentsEditText);
      if (BxUIComponentBase.IsEmpty(plnComments))
        plnComments = null;

      // Generujemy dokument
      BxPPSDataSets.BxPPSDataSet.ReceiptFromProductionLineRequestDataTable productsRequest = BxPPSDataSets.BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable();
      // Two separate request tables and error messages are used, one for main products and one for
      // by-products, so one call does not mix its lines with the other.
      BxPPSDataSets.BxPPSDataSet.ReceiptFromProductionLineRequestDataTable ufProductsRequest = BxPPSDataSets.BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable();
      String errormessage = null;
      String ufErrormessage = null;
      App.BLLModulesManager.GetBLLModule().ReceiptFromProductionMainProductInHouse(
        App.DBConnectionParams,
        productsRequest,
        null,
        null,
        postingDateTime,
        plnRef2,
        plnComments,
        plnJournalMemo,
        true,
        ref errormessage
        );
      if (!BxUIComponentBase.IsEmpty(errormessage))
      {
        App.ShowErrorText(errormessage);
        return false;
      }
      App.BLLModulesManager.GetBLLModule().ReceiptFromProductionByOrUfProductInHouse(
        App.DBConnectionParams,
        ufProductsRequest,
        null,
        null,
        postingDateTime,
        plnRef2,
        plnComments,
        plnJournalMemo,
        true,
        ref ufErrormessage
        );
      if (!BxUIComponentBase.IsEmpty(ufErrormessage))
      {
        App.ShowErrorText(ufErrormessage);
        return false;
      }
      // An error message from either call cancels the OK press; otherwise it goes on.
      return true;
    } // PerformUpdate #

    #endregion
  } // End of Class Frm_ReceiveProductsFromProduction #
} // End of Namespace ValmeTor.BxPPSForms #


// End of Source File. End of Line #
