/*
 * Hosts a single BxPPSFlexProdMonitorControl that fills the whole control. InitializeControls only
 * runs the designer setup, and Initialize(param) ignores its parameter, so all configuration comes
 * from the designer.
 */
using System.Windows.Forms;
using BxLib;
using BxLib.CustomControls;
using BxLib.BxCFL;
using BxLib.BxDBDataProc;
using BxDALInterfaces;
using BxLib.BxSAPDISAPI;
using SAPbouiCOM;
using ValmeTor;
using ValmeTor.BxPPSForms;
using ValmeTor.AddOnBasis;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.SCM;


namespace ValmeTor.BxPPSForms
{
    public partial class UC_FlexProdMonitor : TxUserControl
    {
        // ---------------------------------------------------------------------- 
        // Constructors
        // ---------------------------------------------------------------------- 
        public UC_FlexProdMonitor() : base()
        {
        }

        /// <summary>
        /// Neither constructor adds any behaviour beyond the base constructor.
        /// </summary>
        public UC_FlexProdMonitor(BxApplication app, BxFormUI parentForm)
            : base(app, parentForm)
        {
        }


        // ---------------------------------------------------------------------- 
        // Load
        // ---------------------------------------------------------------------- 
        public override void Initialize(object param)
        {
        }


        //////////////////////////////////////////////////////////////////////
        // Form Controls
        //////////////////////////////////////////////////////////////////////

        // Form Controls ------------------------------------------------------
        new public ValmeTor App { get { return (ValmeTor)(base.App); } }



        /// <summary>
        /// Only the designer layout is applied here, with no columns, data or event wiring added
        /// afterward.
        /// </summary>
        protected override void InitializeControls()
        {
            this.InitializeComponent();
        }
    }
}
