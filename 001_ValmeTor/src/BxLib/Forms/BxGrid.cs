using System;
using System.Diagnostics;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>What every grid of the framework offers (BxGridDA is the grid bound to data).</summary>
    public abstract class BxGrid : BxUIComponent
    {
        /// <summary>The UID the host gives the row header column in a grid's item events.</summary>
        public const string RowsHeaderColumnUID = "RowsHeader";

        protected BxGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions)
            : base(app, parent, layoutConditions)
        {
        }

        /// <summary>Empties the grid.</summary>
        public abstract void Empty();

        /// <summary>The event is about the row header (the row number column) rather than a cell.</summary>
        public static bool IsRowHeaderEvent(BxItemEvent eventData)
        {
            return eventData.ColUID == RowsHeaderColumnUID;
        }
    }

    /// <summary>Measures the time from its creation; ToString gives the elapsed time (for the log).</summary>
    public class BxPerformanceTimer
    {
        private readonly Stopwatch myWatch = Stopwatch.StartNew();

        public TimeSpan Elapsed { get { return myWatch.Elapsed; } }

        public override string ToString()
        {
            return myWatch.Elapsed.TotalMilliseconds.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + " ms";
        }
    }

    /// <summary>A form showing an error report (the text of all messages) under a caption; it opens at once.</summary>
    public class BxErrorDisplayFormDetails : BxFormUI
    {
        public const string FORM_TYPE_CODE = "BXERRDET";
        public const string UID_TEXT = "ERRTEXT";
        private string myText;

        public BxErrorDisplayFormDetails(BxApplication app, string caption, string text)
            : base(app, BxFormBorderStyle.fbs_Sizable, FORM_TYPE_CODE, caption, 500, 350, 1, null, text)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            myText = (string)instanceParam ?? "";
            base.PreInitialize(instanceParam);
        }

        public override void InitializeComponent()
        {
            SAPbouiCOM.Item text = AddSBOItem(UID_TEXT, BoFormItemTypes.it_EXTEDIT);
            text.Left = 5;
            text.Top = 5;
            text.Width = SBOForm.ClientWidth - 10;
            text.Height = SBOForm.ClientHeight - 40;
            SetSpecificValue(text.Specific, myText);
            AddOKButton();
            base.InitializeComponent();
        }
    }
}
