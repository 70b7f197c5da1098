/*
 * A modal dialog that gathers the data-source mode, a date range, the MRP scenario choice, a start
 * date and a run-now flag, then writes them into the container's parameters and reloads its data.
 * InitilizeForm must run after construction and before the form is shown, because App and
 * GanttData read the fields it sets. The MTOAdvRecommendation setting chooses the scenario
 * control: a multi-select checked list when it is on, a single-choice combo when it is off. Ok
 * validates first, then OnOKButtonPressed stores the values and calls LoadData, and only then sets
 * DialogResult. Cancel only sets DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BxLib.DesignPatterns;
using ValmeTor;

namespace GalnoVik
{
  public class GalnoVikParametersForm : Form
  {
    protected ValmeTor.ValmeTor myApplication;

    protected BxPPSDataSets.BxPPSDataSet.MRPScenarioDataTable myScenariosDataTable;

    protected GalnoVikContainer myGanttContainer;

    private Label LblDataSource;
    private RadioButton RadReleased;
    private RadioButton RadReleasedPlanned;
    private RadioButton RadRecommendations;
    private Label LblMRPScenario;
    private ComboBox CboMRPScenario;
    private CheckBox ChkRunMRPNow;
    private Label LblDisplayDefaults;
    private Label LblDateTo;
    private Label LblDateFrom;
    private DateTimePicker DatDateFrom;
    private DateTimePicker DatDateTo;
    private Button BtnOk;
    private Button BtnCancel;
    private CheckedListBox LstMRPScenario;
    private DateTimePicker DatStartDate;
    private Label LblStartDate;

    private IContainer components = null;

    /// <summary>
    /// Reads through myGanttContainer, so it fails until InitilizeForm has assigned the container.
    /// </summary>
    protected GalnoVikData GanttData
    {
      get { return myGanttContainer.Data; }
    }

    public ValmeTor.ValmeTor App
    {
      get { return myApplication; }
    }

    public GalnoVikParametersForm()
    {
      InitializeComponent();

      LblDataSource.Text = BxPPSLocalization.L.DataSource;
      RadReleased.Text = BxPPSLocalization.L.Released;
      RadReleasedPlanned.Text = BxPPSLocalization.L.ReleasedAndPlanned;
      RadRecommendations.Text = BxPPSLocalization.L.MRPRecommendations;
      LblMRPScenario.Text = BxPPSLocalization.L.MRPScenario;
      LblDisplayDefaults.Text = BxPPSLocalization.L.DisplayDefaults;

      LblDateFrom.Text = BxPPSLocalization.L.DateFrom;
      LblDateTo.Text = BxPPSLocalization.L.DateTo;
      ChkRunMRPNow.Text = BxPPSLocalization.L.RunMRPNow; 
    }

    public void InitilizeForm(ValmeTor.ValmeTor app, GalnoVikContainer ganttContainer)
    {
      myApplication = app;

      DatDateFrom.CustomFormat = App.ServiceManager.OpenBxSBOValueFormater().GetDateFormat();
      DatDateTo.CustomFormat = DatDateFrom.CustomFormat;
      // The container is assigned before the radio buttons are set below, because their
      // CheckedChanged handlers read GanttData.
      myGanttContainer = ganttContainer;
      myScenariosDataTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioQuery(
        App.DBConnectionParams, null);
      // c advances only when an item is added to the checked list, so it stays equal to that
      // item's index. If row A is skipped and rows B and C are added, they land at 0 and 1.
      int c = 0;
      foreach (BxPPSDataSets.BxPPSDataSet.MRPScenarioRow r in myScenariosDataTable)
      {
        if (App.ServiceManager.ConfigService.MTOAdvRecommendation)
        {
          // Under online advanced planning, only quotation scenarios are offered.
          if (App.ServiceManager.ConfigService.SQSimulationType == BxPPSDataSets.BxPPSDataSet.VVMRPSimulationTypeEnum.OnlineADVPlanning && !r.IsQuotation)
            continue;
          LstMRPScenario.Items.Add(new ScenarioItem(r.MRPScenarioCodeSBO, r.DescriptionSBO, r.IsMTO));
          // Re-checks the scenarios from the previous run.
          if (GanttData.Parameters.ScenarioCodeList != null && GanttData.Parameters.ScenarioCodeList.Contains(r.MRPScenarioCodeSBO))
            LstMRPScenario.SetItemChecked(c, true);
          c++;
        }
        else
          CboMRPScenario.Items.Add(new ScenarioItem(r.MRPScenarioCodeSBO, r.DescriptionSBO, r.IsMTO));
      }

      // Exactly one scenario control is visible, and the label belongs to the combo.
      LblMRPScenario.Visible = CboMRPScenario.Visible = !App.ServiceManager.ConfigService.MTOAdvRecommendation;
      LstMRPScenario.Visible = App.ServiceManager.ConfigService.MTOAdvRecommendation;

      // Nothing loaded yet (None) defaults to Released. Each assignment fires a CheckedChanged
      // handler that enables or disables the recommendation fields.
      RadReleased.Checked = (GanttData.SelectedMode == GalnoVikParameters.QueryTypes.None
        || GanttData.SelectedMode == GalnoVikParameters.QueryTypes.Released);
      RadReleasedPlanned.Checked = (GanttData.SelectedMode == GalnoVikParameters.QueryTypes.ReleasedAndPlanned);
      RadRecommendations.Checked = (GanttData.SelectedMode == GalnoVikParameters.QueryTypes.Recommendations);

      if (GanttData.SelectedMode == GalnoVikParameters.QueryTypes.None)
      {
        DatDateFrom.Value = DateTime.Today;
        // AddMonths clamps to the month's end, so the 31st becomes the 30th when the next month
        // has 30 days.
        DatDateTo.Value = DateTime.Today.AddMonths(1);
      }
      else
      {
        DatDateFrom.Value = GanttData.BeginDateTime;
        DatDateTo.Value = GanttData.EndDateTime;
        ChkRunMRPNow.Checked = GanttData.RunMRPNow;
        // Only the combo is restored here; the checked list was restored in the loop. Selecting
        // fires CboMRPScenario_SelectedValueChanged after RunMRPNow was set, so an MTO scenario
        // clears the check again.
        foreach (ScenarioItem si in CboMRPScenario.Items)
        {
          if (si.Code == GanttData.ScenarioCode)
          {
            CboMRPScenario.SelectedItem = si;
            break;
          }
        }
      }
    }

    /// <summary>
    /// The three radio handlers share this method. LblMRPScenario and LblStartDate stay enabled.
    /// </summary>
    protected void SetMRPRecommendationFieldsEnabled(bool isEnabled)
    {
      ChkRunMRPNow.Enabled = isEnabled;
      CboMRPScenario.Enabled = isEnabled;
      LstMRPScenario.Enabled = isEnabled;

      DatStartDate.Enabled = isEnabled;
    }

    private void RadReleased_CheckedChanged(object sender, EventArgs e)
    {
      // Only the radio button that becomes checked acts. The unchecked event of the previous one
      // is ignored, so each switch is handled once.
      if (RadReleased.Checked)
        SetMRPRecommendationFieldsEnabled(false);
    }

    private void RadReleasedPlanned_CheckedChanged(object sender, EventArgs e)
    {
      if (RadReleasedPlanned.Checked)
        SetMRPRecommendationFieldsEnabled(false);
    }

    private void RadRecommendations_CheckedChanged(object sender, EventArgs e)
    {
      if (RadRecommendations.Checked)
      {
        // MinValue means no start date is stored, and the picker keeps its current value.
        if (GanttData.StartDate > DateTime.MinValue)
          DatStartDate.Value = GanttData.StartDate;
        SetMRPRecommendationFieldsEnabled(true);
      }
    }

    protected void OnOKButtonPressed()
    {
      // Fields not written for the chosen mode keep their earlier values. For example, a scenario
      // code from an earlier Recommendations run remains when Released is chosen.
      GalnoVikParameters parameters = GanttData.Parameters;

      if (RadReleased.Checked)
        parameters.QueryType = GalnoVikParameters.QueryTypes.Released;

      if (RadReleasedPlanned.Checked)
        parameters.QueryType = GalnoVikParameters.QueryTypes.ReleasedAndPlanned;

      if (RadRecommendations.Checked)
      {
        parameters.QueryType = GalnoVikParameters.QueryTypes.Recommendations;
        parameters.RunMRP = ChkRunMRPNow.Checked;
        parameters.StartDate = DatStartDate.Value;
        ScenarioItem scenarioItem;
        // CheckedItems follows list order, so if B and D are checked, ScenarioCode becomes B and
        // ScenarioCodeList becomes [B, D].
        if (App.ServiceManager.ConfigService.MTOAdvRecommendation && LstMRPScenario.CheckedItems.Count > 0)
        {
          scenarioItem = LstMRPScenario.CheckedItems[0] as ScenarioItem;
          parameters.ScenarioCode = scenarioItem.Code;
          parameters.ScenarioName = scenarioItem.Name;
          parameters.ScenarioCodeList.Clear();
          foreach (ScenarioItem si in LstMRPScenario.CheckedItems)
            parameters.ScenarioCodeList.Add(si.Code);
        }
        else
        {
          // When this runs from BtnOk_Click, ValidateForOk has already rejected an empty combo
          // selection, so SelectedItem is set.
          scenarioItem = CboMRPScenario.SelectedItem as ScenarioItem;
          parameters.ScenarioCode = scenarioItem.Code;
          parameters.ScenarioName = scenarioItem.Name;
        }
      }

      parameters.DateFrom = DatDateFrom.Value;
      parameters.DateTo = DatDateTo.Value;

      // LoadData runs before DialogResult is set, so an exception here leaves the dialog open.
      GanttData.LoadData(parameters);
    }

    private void BtnCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }

    private void BtnOk_Click(object sender, EventArgs e)
    {
      // When validation fails, the error is shown and the dialog stays open for correction.
      if (ValidateForOk())
      {
        OnOKButtonPressed();
        DialogResult = DialogResult.OK;
      }
    }
    protected bool ValidateForOk()
    {
      if (RadRecommendations.Checked)
      {
        // The check applies to whichever scenario control the setting made visible: at least one
        // checked item, or a selected combo index.
        if ((App.ServiceManager.ConfigService.MTOAdvRecommendation ? LstMRPScenario.CheckedItems.Count == 0 : CboMRPScenario.SelectedIndex == -1))
        {
          GanttData.App.ShowErrorText(BxPPSLocalization.L.NoScenarioSelected);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Items stored in both scenario controls. ToString supplies the display text: code "S1" with
    /// name "Base" shows as "S1 - Base".
    /// </summary>
    protected class ScenarioItem
    {
      public string Code;
      public string Name;
      public bool IsMTO;

      public ScenarioItem(string code, string name, bool isMTO)
      {
        Code = code;
        Name = name;
        IsMTO = isMTO;
      }

      public override string ToString()
      {
        return string.Join("", new string[] { Code, " - ", Name });
      }
    }

    /// <summary>
    /// Selecting an MTO scenario disables and clears the run-now check. An index of -1, which is no
    /// selection, is ignored.
    /// </summary>
    private void CboMRPScenario_SelectedValueChanged(object sender, EventArgs e)
    {
      if (CboMRPScenario.SelectedIndex < 0)
        return;
      var si = (ScenarioItem)CboMRPScenario.Items[CboMRPScenario.SelectedIndex];
      ChkRunMRPNow.Enabled = !si.IsMTO;
      if (!ChkRunMRPNow.Enabled)
        ChkRunMRPNow.Checked = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The checked list and the combo both sit at y 189 and overlap, which works because
    /// InitilizeForm shows only one of them. BtnCancel also carries DialogResult.Cancel and is the
    /// form's CancelButton, so Escape closes the dialog as well.
    /// </summary>
    private void InitializeComponent()
    {
      this.LblDataSource = new Label();
      this.RadReleased = new RadioButton();
      this.RadReleasedPlanned = new RadioButton();
      this.RadRecommendations = new RadioButton();
      this.LblMRPScenario = new Label();
      this.CboMRPScenario = new ComboBox();
      this.ChkRunMRPNow = new CheckBox();
      this.LblDisplayDefaults = new Label();
      this.LblDateTo = new Label();
      this.LblDateFrom = new Label();
      this.DatDateFrom = new DateTimePicker();
      this.DatDateTo = new DateTimePicker();
      this.BtnOk = new Button();
      this.BtnCancel = new Button();
      this.LstMRPScenario = new CheckedListBox();
      this.DatStartDate = new DateTimePicker();
      this.LblStartDate = new Label();
      this.SuspendLayout();
      // 
      // LblDataSource
      // 
      this.LblDataSource.AutoSize = true;
      this.LblDataSource.Font = new Font("Tahoma", 7.5F, FontStyle.Underline);
      this.LblDataSource.Location = new Point(12, 74);
      this.LblDataSource.Name = "LblDataSource";
      this.LblDataSource.Size = new Size(60, 12);
      this.LblDataSource.TabIndex = 0;
      this.LblDataSource.Text = "Data Source";
      // 
      // RadReleased
      // 
      this.RadReleased.AutoSize = true;
      this.RadReleased.Location = new Point(15, 88);
      this.RadReleased.Margin = new Padding(3, 2, 3, 2);
      this.RadReleased.Name = "RadReleased";
      this.RadReleased.Size = new Size(61, 16);
      this.RadReleased.TabIndex = 1;
      this.RadReleased.TabStop = true;
      this.RadReleased.Text = "Released";
      this.RadReleased.UseVisualStyleBackColor = true;
      this.RadReleased.CheckedChanged += new EventHandler(this.RadReleased_CheckedChanged);
      // 
      // RadReleasedPlanned
      // 
      this.RadReleasedPlanned.AutoSize = true;
      this.RadReleasedPlanned.Location = new Point(15, 108);
      this.RadReleasedPlanned.Margin = new Padding(3, 2, 3, 2);
      this.RadReleasedPlanned.Name = "RadReleasedPlanned";
      this.RadReleasedPlanned.Size = new Size(120, 16);
      this.RadReleasedPlanned.TabIndex = 2;
      this.RadReleasedPlanned.TabStop = true;
      this.RadReleasedPlanned.Text = "Released and Planned";
      this.RadReleasedPlanned.UseVisualStyleBackColor = true;
      this.RadReleasedPlanned.CheckedChanged += new EventHandler(this.RadReleasedPlanned_CheckedChanged);
      // 
      // RadRecommendations
      // 
      this.RadRecommendations.AutoSize = true;
      this.RadRecommendations.Location = new Point(15, 128);
      this.RadRecommendations.Margin = new Padding(3, 2, 3, 2);
      this.RadRecommendations.Name = "RadRecommendations";
      this.RadRecommendations.Size = new Size(104, 16);
      this.RadRecommendations.TabIndex = 3;
      this.RadRecommendations.TabStop = true;
      this.RadRecommendations.Text = "Recommendations";
      this.RadRecommendations.UseVisualStyleBackColor = true;
      this.RadRecommendations.CheckedChanged += new EventHandler(this.RadRecommendations_CheckedChanged);
      // 
      // LblMRPScenario
      // 
      this.LblMRPScenario.AutoSize = true;
      this.LblMRPScenario.Location = new Point(13, 192);
      this.LblMRPScenario.Name = "LblMRPScenario";
      this.LblMRPScenario.Size = new Size(67, 12);
      this.LblMRPScenario.TabIndex = 4;
      this.LblMRPScenario.Text = "MRP Scenario";
      // 
      // CboMRPScenario
      // 
      this.CboMRPScenario.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.CboMRPScenario.DropDownStyle = ComboBoxStyle.DropDownList;
      this.CboMRPScenario.FormattingEnabled = true;
      this.CboMRPScenario.Location = new Point(144, 189);
      this.CboMRPScenario.Margin = new Padding(3, 2, 3, 2);
      this.CboMRPScenario.Name = "CboMRPScenario";
      this.CboMRPScenario.Size = new Size(173, 20);
      this.CboMRPScenario.TabIndex = 5;
      this.CboMRPScenario.SelectedValueChanged += new EventHandler(this.CboMRPScenario_SelectedValueChanged);
      // 
      // ChkRunMRPNow
      // 
      this.ChkRunMRPNow.AutoSize = true;
      this.ChkRunMRPNow.Location = new Point(15, 149);
      this.ChkRunMRPNow.Margin = new Padding(3, 2, 3, 2);
      this.ChkRunMRPNow.Name = "ChkRunMRPNow";
      this.ChkRunMRPNow.Size = new Size(88, 16);
      this.ChkRunMRPNow.TabIndex = 6;
      this.ChkRunMRPNow.Text = "Run MRP now";
      this.ChkRunMRPNow.UseVisualStyleBackColor = true;
      // 
      // LblDisplayDefaults
      // 
      this.LblDisplayDefaults.AutoSize = true;
      this.LblDisplayDefaults.Font = new Font("Tahoma", 7.5F, FontStyle.Underline);
      this.LblDisplayDefaults.Location = new Point(11, 11);
      this.LblDisplayDefaults.Name = "LblDisplayDefaults";
      this.LblDisplayDefaults.Size = new Size(75, 12);
      this.LblDisplayDefaults.TabIndex = 7;
      this.LblDisplayDefaults.Text = "Display Defaults";
      // 
      // LblDateTo
      // 
      this.LblDateTo.AutoSize = true;
      this.LblDateTo.Location = new Point(11, 49);
      this.LblDateTo.Name = "LblDateTo";
      this.LblDateTo.Size = new Size(40, 12);
      this.LblDateTo.TabIndex = 19;
      this.LblDateTo.Text = "Date To";
      // 
      // LblDateFrom
      // 
      this.LblDateFrom.AutoSize = true;
      this.LblDateFrom.Location = new Point(11, 30);
      this.LblDateFrom.Name = "LblDateFrom";
      this.LblDateFrom.Size = new Size(52, 12);
      this.LblDateFrom.TabIndex = 17;
      this.LblDateFrom.Text = "Date From";
      // 
      // DatDateFrom
      // 
      this.DatDateFrom.Location = new Point(144, 24);
      this.DatDateFrom.Margin = new Padding(3, 2, 3, 2);
      this.DatDateFrom.Name = "DatDateFrom";
      this.DatDateFrom.Size = new Size(173, 20);
      this.DatDateFrom.TabIndex = 18;
      // 
      // DatDateTo
      // 
      this.DatDateTo.Location = new Point(144, 43);
      this.DatDateTo.Margin = new Padding(3, 2, 3, 2);
      this.DatDateTo.Name = "DatDateTo";
      this.DatDateTo.Size = new Size(173, 20);
      this.DatDateTo.TabIndex = 20;
      // 
      // BtnOk
      // 
      this.BtnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.BtnOk.Location = new Point(14, 260);
      this.BtnOk.Margin = new Padding(3, 2, 3, 2);
      this.BtnOk.Name = "BtnOk";
      this.BtnOk.Size = new Size(64, 21);
      this.BtnOk.TabIndex = 21;
      this.BtnOk.Text = "Ok";
      this.BtnOk.UseVisualStyleBackColor = true;
      this.BtnOk.Click += new EventHandler(this.BtnOk_Click);
      // 
      // BtnCancel
      // 
      this.BtnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.BtnCancel.DialogResult = DialogResult.Cancel;
      this.BtnCancel.Location = new Point(84, 260);
      this.BtnCancel.Margin = new Padding(3, 2, 3, 2);
      this.BtnCancel.Name = "BtnCancel";
      this.BtnCancel.Size = new Size(64, 21);
      this.BtnCancel.TabIndex = 22;
      this.BtnCancel.Text = "Cancel";
      this.BtnCancel.UseVisualStyleBackColor = true;
      this.BtnCancel.Click += new EventHandler(this.BtnCancel_Click);
      // 
      // LstMRPScenario
      // 
      this.LstMRPScenario.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.LstMRPScenario.FormattingEnabled = true;
      this.LstMRPScenario.Location = new Point(14, 189);
      this.LstMRPScenario.Name = "LstMRPScenario";
      this.LstMRPScenario.Size = new Size(303, 64);
      this.LstMRPScenario.TabIndex = 23;
      // 
      // DatStartDate
      // 
      this.DatStartDate.Location = new Point(144, 164);
      this.DatStartDate.Margin = new Padding(3, 2, 3, 2);
      this.DatStartDate.Name = "DatStartDate";
      this.DatStartDate.Size = new Size(173, 20);
      this.DatStartDate.TabIndex = 25;
      // 
      // LblStartDate
      // 
      this.LblStartDate.AutoSize = true;
      this.LblStartDate.Location = new Point(13, 170);
      this.LblStartDate.Name = "LblStartDate";
      this.LblStartDate.Size = new Size(49, 12);
      this.LblStartDate.TabIndex = 24;
      this.LblStartDate.Text = "Start Date";
      // 
      // GalnoVikParametersForm
      // 
      this.AcceptButton = this.BtnOk;
      this.AutoScaleDimensions = new SizeF(6F, 12F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.BtnCancel;
      this.ClientSize = new Size(330, 287);
      this.Controls.Add(this.DatStartDate);
      this.Controls.Add(this.LblStartDate);
      this.Controls.Add(this.BtnCancel);
      this.Controls.Add(this.BtnOk);
      this.Controls.Add(this.DatDateTo);
      this.Controls.Add(this.DatDateFrom);
      this.Controls.Add(this.LblDateTo);
      this.Controls.Add(this.LblDateFrom);
      this.Controls.Add(this.LblDisplayDefaults);
      this.Controls.Add(this.ChkRunMRPNow);
      this.Controls.Add(this.CboMRPScenario);
      this.Controls.Add(this.LblMRPScenario);
      this.Controls.Add(this.RadRecommendations);
      this.Controls.Add(this.RadReleasedPlanned);
      this.Controls.Add(this.RadReleased);
      this.Controls.Add(this.LblDataSource);
      this.Controls.Add(this.LstMRPScenario);
      this.Font = new Font("Tahoma", 7.5F);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "GalnoVikParametersForm";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Report Parameters";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
