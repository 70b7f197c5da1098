/*
 * Dialog that collects a file name, a one-character delimiter, a comment token and two flags, then
 * runs an import on a background thread. Pressing Import validates the fields and builds an
 * ImporterParameters object with a progress display. It then starts ExecuteImport, which calls the
 * subclass's doImport, shows a coloured summary of success and error counts, and opens the
 * importer result form. Defaults are set only after the form has loaded.
 */
using System;

using BxLib;
using BxLibCore;

using SAPbouiCOM;

using System.Windows.Forms;
using System.Threading;
using BxPPSBLLModules;
using ValmeTor.UISupport;
using TxLocalization;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Class to held the Importer dialog
  /// </summary>
  public class Frm_ImporterParameters: BxPPSFormDA
  {
    public const string UID_FILESELECTION="BXPPSFILE";
    public const string UID_DELIMITER="BXPPSDELIM";
    public const string UID_COMMENTTOKEN="BXPPSTOKEN";
    public const string UID_EXISTINGBOM="BXPPSEXBOM";
    public const string UID_ONLYVALIDATION="BXPPSOVAL";

    public const string UID_BUTTONIMPORT="BXPIMPORT";
    public const string UID_BUTTONFILE="BXPSSFILE";

    protected BxLabeledItem myFilename, myDelimiter, myCommentToken, myOverrideExistingBoMCheckbox, myOnlyValidationCheckbox;

    /// <summary>
    /// Item name, linked object and document form are kept for the progress text, the summary
    /// messages and the result form.
    /// </summary>
    protected string myItemName;
    protected BoLinkedObject myCodeLinkedObject;
    protected BoFormObjectEnum myDocForm;

    /// <summary>
    /// BxPPS Document Services
    /// </summary>
    protected new ValmeTor App { get {return (ValmeTor)base.App;}}

    /// <summary>
    /// Frm_ImporterParameters constructor
    /// </summary>
    /// <param name="app">PPS Application object</param>
    /// <param name="formTypeCode">BxPPS Form Type Code</param>
    /// <param name="itemName">Name of the item to import</param>
    /// <param name="codeLinkedObject">Linked object containing the code of the item to import</param>
    /// <param name="docForm">The Document form in SAP BO corresponding to the item to import</param>
    public Frm_ImporterParameters(BxApplication app, string formTypeCode, string itemName, BoLinkedObject codeLinkedObject, BoFormObjectEnum docForm):
      base(app, BxFormBorderStyle.FixedSingle, formTypeCode, BxPPSLocalization.L.ImporterParameterWindowFormat(itemName), 400, 200, 15, null, null)
    {
      myItemName=itemName;
      myCodeLinkedObject=codeLinkedObject;
      myDocForm=docForm;
    }

    public override void InitializeComponent()
    {
      SBOForm.AutoManaged=false;
      SupportedModes=0;

      BxItemBox itemBox=new BxItemBox(App, this, new BxLayoutConditions(14, true, 5, false));

      myFilename=itemBox.AddLabeledEditText(BxPPSLocalization.L.FileName, UID_FILESELECTION, 0, BxLinkedObject.None, UID_FILESELECTION, null, BxDataType.AlphaLink, intWidth: 120);

      itemBox=new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
                               
      BxPushButtonGroup butGrp=new BxPushButtonGroup(App, itemBox, 1, HorizontalAlignment.Right);
      butGrp.Add(UID_BUTTONFILE, "...");


      itemBox=new BxItemBox(App, this, new BxLayoutConditions(14, true, 5, false));
      myDelimiter=itemBox.AddLabeledEditText(BxPPSLocalization.L.BoMImporterDelimiter, UID_DELIMITER, 0, BxLinkedObject.None, UID_DELIMITER, null, BxDataType.Alpha, intWidth: 1);

      itemBox=new BxItemBox(App, this, new BxLayoutConditions(14, true, 5, false));
      myCommentToken=itemBox.AddLabeledEditText(BxPPSLocalization.L.BoMImporterCommentToken, UID_COMMENTTOKEN, 0, BxLinkedObject.None, UID_COMMENTTOKEN, null, BxDataType.Alpha, intWidth: 1);

      itemBox=new BxItemBox(App, this, new BxLayoutConditions(14, true, 5, false));
      myOnlyValidationCheckbox=itemBox.AddLabeledCheckbox(BxPPSLocalization.L.BoMImporterOnlyValidation, UID_ONLYVALIDATION, UID_ONLYVALIDATION);
      myOverrideExistingBoMCheckbox=itemBox.AddLabeledCheckbox(BxPPSLocalization.L.BoMImporterOverride, UID_EXISTINGBOM, UID_EXISTINGBOM);

      AddButton(BxPPSLocalization.L.BoMImporterImportButton, UID_BUTTONIMPORT);
      AddCancelButton();
      
      base.InitializeComponent();
    }

    /// <summary>
    /// The file name field is disabled, so a path can only be entered through the "..." button's
    /// picker. Delimiter and comment token start as "," and "#".
    /// </summary>
    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();

      myFilename.Enable=false;
      myDelimiter.ValueAsString=",";
      myCommentToken.ValueAsString="#";
    }


    /// <summary>
    /// calls back to display the status of the progress bar
    /// </summary>
    /// <param name="param">param for BxPPSStatusDisplaySimple.StanndardChildProgressBarUpdateText</param>
    /// <returns></returns>
    public string ProgressBarStatusUpdate(object param)
    {
      // Appends the text of the progress parameter to the localized in-progress text. A null
      // parameter adds nothing.
      return BxPPSLocalization.L.ImporterInProgressFormat(myItemName)+(param==null?"":param.ToString());
    }

    /// <summary>
    /// Loads parameters from the fields and starts the import thread
    /// </summary>
    /// <returns>thread parameters to check results</returns>
    public ImporterParameters SetImporterParameters()
    {
      ImporterParameters importerParameters=null;

      string filename=myFilename.ValueAsString;
      string delimiter=myDelimiter.ValueAsString;
      string commentToken=myCommentToken.ValueAsString;
      bool overrideExistingBoM=myOverrideExistingBoMCheckbox.ValueAsBool;
      bool onlyValidation=myOnlyValidationCheckbox.ValueAsBool;

      // Checks run in order: first a non-empty file name, then a delimiter of exactly one
      // character. For example, ";;" has length 2, so it shows the delimiter error, starts no
      // thread and returns null. The comment token and the checkboxes are not validated.
      if (filename.Length>0)
      {
        if (delimiter.Length == 1)
        {
          BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDisplay=
            new BxPPSBLLModule.BxPPSStatusDisplayDelegate(new BxPPSStatusDisplaySimple(
                                                                  App, 
                                                                  BxPPSLocalization.L.ImporterStartingFormat(myItemName),
                                                                  new BxPPSStatusTextDelegate(ProgressBarStatusUpdate)).StatusDisplayParam);

          importerParameters=new ImporterParameters(App.DBConnectionParams, statusDisplay, filename, delimiter, commentToken, overrideExistingBoM, onlyValidation);

          Thread thread=new Thread(new ParameterizedThreadStart(ExecuteImport));
          // Copies the UI culture so that localized texts built on the worker thread use the
          // user's language.
          thread.CurrentUICulture=Thread.CurrentThread.CurrentUICulture;
          thread.Start(importerParameters);
        }
        else
        {
          App.ShowErrorText(BxPPSLocalization.L.BoMImporterDelimiterError);
        }
      }
      else
      {
        App.ShowErrorText(BxPPSLocalization.L.BoMImporterFileNameError);
      }

      // Returned while the import may still be running on its thread, so result lists can still be
      // empty here.
      return importerParameters;
    }


    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // Only before-action presses are handled. The Import button is not passed on to the base
      // handler. Other buttons, including the file picker, are.
      if (!eventData.BeforeAction) //not interested
      {
        return;
      }
      else if (eventData.ItemUID == UID_BUTTONIMPORT)
      {
        ImporterParameters importerParameters=SetImporterParameters();
      }
      else
      {
        if (eventData.ItemUID == UID_BUTTONFILE)
        {
          // An empty result from the picker, such as a cancelled dialog, leaves the current file
          // name unchanged.
          string filename=BxFileDialog.PickAFile(App, TxLocalization.F.CSVFileExtension);
          if (!BxCoreUtility.IsEmpty(filename))
          {
            myFilename.ValueAsString=filename;
          }
        }
        base.ItemEvent_ItemPressed(eventData, bubbleEvent);
      }
    }

    /// <summary>
    /// Thread entry point to start import in a background thread
    /// </summary>
    /// <param name="param">param for the doImport method</param>
    protected virtual void ExecuteImport(object param)
    {
      // doImport runs synchronously on the worker thread, so the summary below reflects the
      // finished import. With a null param nothing is reported.
      doImport(param);
      if(param!=null)
      {
        // Green only when both the format error list and the content error list are empty. For
        // example, 12 successes with 0 errors gives the green message, while 1 content error gives
        // the blue one with all three counts.
        if(((ImporterParameters)param).formatErrorList.Count == 0 && ((ImporterParameters)param).contentErrorList.Count == 0)
        {
          App.ShowGreenText(BxPPSLocalization.L.ImporterResultWithoutErrorFormat(myItemName, ((ImporterParameters)param).successList.Count));
        }
        else 
        {
          App.ShowBlueText(BxPPSLocalization.L.ImporterResultWithErrorsFormat(myItemName, ((ImporterParameters)param).successList.Count, ((ImporterParameters)param).contentErrorList.Count, ((ImporterParameters)param).formatErrorList.Count));
        }
        
        
        App.ServiceManager.UIFactory.NewFrm_ImporterResult((ImporterParameters)param, myItemName, myCodeLinkedObject, myDocForm);
      }
    }

    /// <summary>
    /// Does nothing here, so a dialog that is not subclassed reports the untouched lists of the
    /// parameter object.
    /// </summary>
    protected virtual void doImport(object param)
    {
      
    }
  }
}
