/*
 * Importer parameter form for manufacturing operations. It passes lf_Items as the code link object
 * and fo_None as the document form to the base, and runs the import through ManOpImporter.
 */
using BxLib;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{

    public class Frm_ManOpImporterParameters : Frm_ImporterParameters
    {

        public const string FORM_TYPE_CODE = "BXPPSMANOI";

        public Frm_ManOpImporterParameters(BxApplication app)
            : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.ManufacturingOperation
                   ,BoLinkedObject.lf_Items
                   ,BoFormObjectEnum.fo_None)
        {
        }
        protected override void doImport(object param)
        {
            App.BLLModulesManager.GetBLLModule().ManOpImporter((ImporterParameters)param);
        }
    }
}
