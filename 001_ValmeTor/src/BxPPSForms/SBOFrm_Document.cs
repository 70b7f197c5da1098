/*
 * Maps document table codes to the menu id, form type and search field id needed to open the
 * matching standard form, then opens that form and can jump straight to a given document number.
 * DocFormCatalog is a single instance, created lazily and filled once in its constructor.
 * SBOFrm_Document's first constructor resolves a code through the catalog and passes the three
 * values to the second constructor, which opens the form and runs the find.
 */
using System;
using BxLibCore;
using BxLib;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms{
  /// <summary>
  /// Table codes used as keys in DocFormCatalog.
  /// </summary>
  public class SBOTbl_Documents {
    public const string DOCTYPE_SalesQuotations = "OQUT";
    public const string DOCTYPE_SalesOrders = "ORDR";
    public const string DOCTYPE_Deliveries = "ODLN";
    public const string DOCTYPE_Returns = "ORDN";
    public const string DOCTYPE_Invoices = "OINV";
    public const string DOCTYPE_CreditMemos = "ORIN";
    public const string DOCTYPE_PurchaseOrders = "OPOR";
    public const string DOCTYPE_GoodsReceipts = "OPDN";
    public const string DOCTYPE_GoodsReturns = "ORPD";
    public const string DOCTYPE_APInvoices = "OPCH";
    public const string DOCTYPE_APCreditMemos = "ORPC";
    public const string DOCTYPE_ItemMasterData = "OITM";
    public const string DOCTYPE_ProductionOrder = "OWOR";
  }

  public class SBOFrm_Document : BxFormUI {
    public class DocFormCatalog {
      private static DocFormCatalog mySelf;
      public static DocFormCatalog Me {
        get {
          // Created on first access; every later access returns the same instance and catalog.
          if (mySelf == null) mySelf = new DocFormCatalog();
          return mySelf;
        }
      }

      /// <summary>
      /// Keyed by table code; filled by the private constructor and read through Get.
      /// </summary>
      private BxDictionary<string, CatalogEntry> myCatalog = new BxDictionary<string, CatalogEntry>();

      private DocFormCatalog() {
        Add(SBOTbl_Documents.DOCTYPE_ItemMasterData, "3073", "150", "5");
        Add(SBOTbl_Documents.DOCTYPE_SalesQuotations, "2049", "149");
        Add(SBOTbl_Documents.DOCTYPE_SalesOrders, "2050", "139");
        Add(SBOTbl_Documents.DOCTYPE_Deliveries, "2051", "140");
        Add(SBOTbl_Documents.DOCTYPE_Returns, "2052", "180");
        Add(SBOTbl_Documents.DOCTYPE_Invoices, "2053", "133");
        Add(SBOTbl_Documents.DOCTYPE_CreditMemos, "2055", "179");
        Add(SBOTbl_Documents.DOCTYPE_PurchaseOrders, "2305", "142");
        Add(SBOTbl_Documents.DOCTYPE_GoodsReceipts, "2306", "143");
        Add(SBOTbl_Documents.DOCTYPE_GoodsReturns, "2307", "182");
        Add(SBOTbl_Documents.DOCTYPE_APInvoices, "2308", "141");
        Add(SBOTbl_Documents.DOCTYPE_APCreditMemos, "2309", "181");
        Add(SBOTbl_Documents.DOCTYPE_ProductionOrder, "4369", "65211");
      }
      /// <summary>
      /// Returns null for an unknown code; the static lookups below turn that into an exception.
      /// </summary>
      public CatalogEntry Get(string sboDocType) {
        if (myCatalog.ContainsKey(sboDocType))
          return myCatalog[sboDocType];
        return null;
      }
      public CatalogEntry Add(string sboDocType, string menuID, string formType) {
        return Add(sboDocType, menuID, formType, null);
      }
      public CatalogEntry Add(string sboDocType, string menuID, string formType, string searchItemID) {
        CatalogEntry entry = new CatalogEntry();
        entry.FormLauncherMenu = menuID;
        entry.SboDocType = sboDocType;
        entry.FormType = formType;
        // Entries registered without a search item id get "8"; only the item master data entry
        // sets its own.
        entry.SearchItemID = searchItemID == null ? "8" : searchItemID;
        myCatalog.Add(sboDocType, entry);
        return entry;
      }

      /// <summary>
      /// Throws with a localized message for an unregistered code instead of returning null.
      /// </summary>
      public static string MenuIdForSboDocType(string sboDocType) {
        CatalogEntry entry = DocFormCatalog.Me.Get(sboDocType);
        if (entry == null) throw new Exception(BxPPSLocalization.L.NoEntryFoundForFormat(sboDocType));
        return entry.FormLauncherMenu;
      }

      public static string FormTypeForSboDocType(string sboDocType) {
        CatalogEntry entry = DocFormCatalog.Me.Get(sboDocType);
        if (entry == null) throw new Exception(BxPPSLocalization.L.NoEntryFoundForFormat(sboDocType));
        return entry.FormType;
      }

      public static string FindSearchItemIDForSboDocType(string sboDocType) {
        CatalogEntry entry = DocFormCatalog.Me.Get(sboDocType);
        if (entry == null) throw new Exception(BxPPSLocalization.L.NoEntryFoundForFormat(sboDocType));
        return entry.SearchItemID;
      }

      public class CatalogEntry {
        public string SboDocType;     // OQUT, OPOR, OPDN etc.
        public string FormLauncherMenu; // e.g. 2049
        public string FormType;         // e.g. 149
        public string SearchItemID; // e.g. "8"
      }
    }

    /// <summary>
    /// The three lookups run as arguments to the chained constructor, so an unknown code throws
    /// before any form is opened.
    /// </summary>
    public SBOFrm_Document(BxApplication app, string docNum, string sboDocType)
      : this(app, docNum, DocFormCatalog.MenuIdForSboDocType(sboDocType), DocFormCatalog.FormTypeForSboDocType(sboDocType),
        DocFormCatalog.FindSearchItemIDForSboDocType(sboDocType)) {
    }
    
    /// <summary>
    /// Opens SAP's original document number entry form and forward the user to the
    /// document form if the docNum exists.
    /// </summary>
    public SBOFrm_Document(BxApplication app, string docNum, string menuId, 
        string formType, string searchItemID) : base (app, app.OpenSBOForm(menuId, formType)) {
      // With an empty docNum the opened form is left as it is. Otherwise the form switches to find
      // mode, docNum is written into the search field and OK is clicked; if the search field is
      // not found, the form stays in find mode and no search runs.
      if (!BxCoreUtility.IsEmpty(docNum)) {
        FormMode = BxFormMode.Find_None;
        Item item = FindItem(searchItemID);
        if (item != null) {
          ((EditText)item.Specific).Value = docNum;
          FindItem(OKButtonID).Click();
        }
      }
    }
    protected ComboBox ProjectItem {
      // The cast throws if the Specific object of this item is not a ComboBox.
      get { return ((ComboBox)FindItem("157").Specific); }
    }
  }
}
