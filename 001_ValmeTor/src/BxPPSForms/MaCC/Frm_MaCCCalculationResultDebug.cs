/*
 * Shows the step-by-step trace from a calculation expression debugger as a read-only three-column
 * grid of field, value and source. The form receives the debugger as its instance parameter,
 * stores it in PreInitialize, and hands it to the grid once loading completes. The grid flattens
 * each trace line, with its cost entry, the entry's parts, the source details that match each part
 * and the related sources, into one list of rows. Each level is marked by a dot-and-space prefix.
 * Field keys are translated through the localization resource manager and cached per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Data;
using SAPbouiCOM;
using BxPPSDataSets;
using BxLib;
using BxLibCore;
using BxLib.Messager;
using BxDALforADONET;

using BxPPSBLLModules;
using BxPPSDALModules;
using ValmeTor.UISupport;
using BxDALInterfaces;

namespace ValmeTor.BxPPSForms.MaCC
{
    public class Frm_MaCCCalculationResultDebug : BxFormUI
    {
        protected const string FORM_TYPE_CODE = "BXPMEXPRD";
        protected BxPPSBLLModules.MaCC.CalcExpressionDebugger myExprDebug;
        protected Grd_CalculationResultDebug myResultGrid;

        /// <summary>
        /// The debugger is passed as the instance parameter so that PreInitialize can cast it back.
        /// </summary>
        public Frm_MaCCCalculationResultDebug(BxLib.BxApplication app, BxPPSBLLModules.MaCC.CalcExpressionDebugger exprDebug)
            : base(app, BxFormBorderStyle.fbs_Fixed, FORM_TYPE_CODE, 
            BxPPSLocalization.L.TraceValue, 600, 310, BoFormMode.fm_OK_MODE, null, exprDebug)
        {
        }

        #region Implements abstract methods

        /// <summary>
        /// The grid is created with 14 visible rows and filled only in OnLoadCompleted.
        /// </summary>
        public override void InitializeComponent()
        {
            myResultGrid = new Grd_CalculationResultDebug(this.App, this, new BxLayoutConditions(BoFormMode.fm_OK_MODE, false, 1, false), 14);
            AddOKButton();
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            this.myExprDebug = (BxPPSBLLModules.MaCC.CalcExpressionDebugger)instanceParam;
        }

        #endregion

        #region Form Event Handlers

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            myResultGrid.Load(myExprDebug);
        }

        #endregion
    }


    public class Grd_CalculationResultDebug : BxGridDA
    {
        /// <summary>
        /// Hides the base grid UID so that this grid is created under its own item ID.
        /// </summary>
        public new const string UID = "BxPMRDD";

        protected BxGridColumn myFieldColumn;
        protected BxGridColumn myValueColumn;
        protected BxGridColumn mySourceColumn;

        protected const string UID_Field = "Field";
        protected const string UID_Value = "Val";
        protected const string UID_Source = "Source";

        protected class LineData
        {
            public string Field;
            public string Value;
            public string Source;

            public LineData(string field, string value, string source)
            {
                this.Field = field;
                this.Value = value;
                this.Source = source;
            }
        }

        protected new ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <summary>
        /// Caches translated field names by key, so each key goes through the resource manager only
        /// once per grid instance.
        /// </summary>
        BxDictionary<string, string> myTranslatedFields = new BxDictionary<string, string>();

        public Grd_CalculationResultDebug(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLib.BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, UID, rows, false, null)
        {
        }

        public BxGridColumn FieldColumn { get { return myFieldColumn; } }
        public BxGridColumn ValueColumn { get { return myValueColumn; } }
        public BxGridColumn SourceColumn { get { return mySourceColumn; } }

        #region Implements Abstract Methods

        /// <summary>
        /// All three columns are text columns up to 4000 characters and are not editable, because
        /// the grid only shows the trace.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            myFieldColumn = AddColumn(BxPPSLocalization.L.Field, UID_Field, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 4000, BoLinkedObject.lf_None);
            myValueColumn = AddColumn(BxPPSLocalization.L.Value, UID_Value, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 4000, BoLinkedObject.lf_None);
            mySourceColumn = AddColumn(BxPPSLocalization.L.Source, UID_Source, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 4000, BoLinkedObject.lf_None);

            myFieldColumn.Editable = false;
            myValueColumn.Editable = false;
            mySourceColumn.Editable = false;
        }

        /// <summary>
        /// Builds all rows in memory before the form is frozen, then writes them into the grid in
        /// one batch. The prefix marks the nesting: none for a trace line, ". " for its cost entry,
        /// ".  " for each part, ".    " for matching source details, and ".   " for related
        /// sources. The form is unfrozen in finally.
        /// </summary>
        internal void Load(BxPPSBLLModules.MaCC.CalcExpressionDebugger exprDebug)
        {
            try
            {
                List<LineData> lines = new List<LineData>();

                foreach (var line in exprDebug.Lines)
                {
                    lines.Add(new LineData(line.Field, line.Value, line.Source));

                    if (line.CostEntry != null)
                    {
                        string translatedField = null;
                        if (line.CostEntry.Field != null)
                        {
                            if (!myTranslatedFields.TryGetValue(line.CostEntry.Field, out translatedField))
                            {
                                translatedField = BxPPSLocalization.L._resourceManager.GetString(line.CostEntry.Field);
                                myTranslatedFields.Add(line.CostEntry.Field, translatedField);
                            }
                        }
 
                        // A cost entry without a field key gets only the ". " prefix as its field
                        // text.
                        lines.Add(new LineData(". " + (line.CostEntry.Field == null ? "" : translatedField),
                            line.CostEntry.Value, line.CostEntry.Source));

                        // show part
                        foreach (var part in line.CostEntry.Parts)
                        {
                            string translatedField_2 = null;
                            if (part.Field != null)
                            {
                                if (!myTranslatedFields.TryGetValue(part.Field, out translatedField_2))
                                {
                                    translatedField_2 = BxPPSLocalization.L._resourceManager.GetString(part.Field);
                                    myTranslatedFields.Add(part.Field, translatedField_2);
                                }
                            }
                            lines.Add(new LineData(".  " + (part.Field == null ? "" : translatedField_2),
                                part.Value, part.Source));

                            // Collects the parenthesised names in the part's source text. Only
                            // debugger sources whose key, as a string, is among those names are
                            // expanded, and only their details with the same field as the part are
                            // added.
                            List<string> sourceList = new List<string>();
                            if (!IsEmpty(part.Source))
                                AddSourceTokens(part.Source, sourceList);
                            if (sourceList.Count > 0)
                            {
                                foreach (var sourceField in line.CostDebugger.Sources.Keys)
                                {
                                    if (sourceList.Contains(sourceField.ToString()))
                                    {
                                        var sourceLine = line.CostDebugger.Sources[sourceField];
                                        foreach (var sourceDetail in sourceLine.Parts)
                                        {
                                            if (part.Field == sourceDetail.Field)
                                            {
                                                string translatedString = null;
                                                if (!myTranslatedFields.TryGetValue(sourceField.ToString(), out translatedString))
                                                {
                                                    translatedString = BxPPSLocalization.L._resourceManager.GetString(sourceField.ToString());
                                                    myTranslatedFields.Add(sourceField.ToString(), translatedString);
                                                }
                                                lines.Add(new LineData(".    " + translatedString, sourceDetail.Value, sourceDetail.Source));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Adds every debugger source whose field occurs as a substring of the cost
                        // entry's source text. The check is a plain substring search, not a token
                        // match.
                        if (line.CostEntry.Source != null)
                        {
                            foreach (var source in line.CostDebugger.Sources.Values)
                            {
                                if (source.Field != null && line.CostEntry.Source.Contains(source.Field))
                                {
                                    string translatedField_2 = null;
                                    if (source.Field != null)
                                    {
                                        if (!myTranslatedFields.TryGetValue(source.Field, out translatedField_2))
                                        {
                                            translatedField_2 = BxPPSLocalization.L._resourceManager.GetString(source.Field);
                                            myTranslatedFields.Add(source.Field, translatedField_2);
                                        }
                                    }
                                    lines.Add(new LineData(".   " + (source.Field == null ? "" : translatedField_2), source.Value, source.Source));
                                }
                            }
                        }
                    }
                }

                this.ContainerForm.Freeze();
                InitRows(lines.Count);
                SBODataTableDA data = GetDataTableData();
                int i = 0;
                foreach (var line in lines)
                {
                     data.SetValueString(i, UID_Field, line.Field);
                     data.SetValueString(i, UID_Value, line.Value);
                     data.SetValueString(i, UID_Source, line.Source);
                     i++;
                }
                SetDataTableData(data);
                AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        /// <summary>
        /// Pulls each distinct text found between parentheses into detailList, in order of first
        /// appearance. After a match, every occurrence of that parenthesised text is removed from
        /// str and the search repeats. An unsuccessful Regex match has an empty Value, which ends
        /// the loop. Example: "(A)+(B)*(A)" gives "A", then str becomes "+(B)*", then "B", then
        /// "+*" finds nothing, so the list is [A, B].
        /// </summary>
        void AddSourceTokens(string str, List<string> detailList)
        {
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"\((.+?)\)");
            System.Text.RegularExpressions.Match match;
            while ((match = reg.Match(str)) != null)
            {
                if (IsEmpty(match.Value))
                    return;

                string detail = match.Value.TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' });
                if (!detailList.Contains(detail))
                    detailList.Add(detail);
                str = str.Replace("(" + detail + ")", string.Empty);
            }
        }

        #endregion
    }
}
