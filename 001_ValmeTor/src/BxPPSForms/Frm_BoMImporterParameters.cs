/*
 * Turns the generic importer dialog into one for bills of materials. The constructor fixes the
 * form type code, uses the localized BoM text as the item name, links codes to the product tree
 * and opens no document form. doImport passes the collected parameters to the BLL module's
 * BoMImporter.
 */
using BxLib;
using BxLibCore;
using SAPbouiCOM;
using System.Windows.Forms;

using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.BxPPSDataSet;

using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;

using TxLocalization;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class Frm_BoMImporterParameters: Frm_ImporterParameters
  {
    public const string FORM_TYPE_CODE="BXPPSBOMIM";

    public Frm_BoMImporterParameters(BxApplication app):
            base(app, FORM_TYPE_CODE, BxPPSLocalization.L.BoM, BoLinkedObject.lf_ProductTree, BoFormObjectEnum.fo_None)
    {
    }

    /// <summary>
    /// Runs on the worker thread that SetImporterParameters starts. param is the ImporterParameters
    /// object built there, so the cast matches.
    /// </summary>
    protected override void doImport(object param)
    {
      App.BLLModulesManager.GetBLLModule().BoMImporter((ImporterParameters)param);
    }
  }
}
