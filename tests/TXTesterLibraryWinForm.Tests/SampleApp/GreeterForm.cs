using System;
using System.Windows.Forms;

namespace SampleApp
{
    /// <summary>
    /// Greets the name typed in: "Hello NAME", shouted in capitals when the box is checked, with
    /// "!" when the button is Ctrl-clicked. FormMode is Update after an edit and OK after a greeting.
    /// </summary>
    public class GreeterForm : Form
    {
        public string FormMode { get; private set; } = "OK";

        public GreeterForm(string title)
        {
            Name = "MainForm";
            Text = title;
            var txtName = new TextBox { Name = "txtName", Left = 10, Top = 10, Width = 150 };
            var chkShout = new CheckBox { Name = "chkShout", Text = "Shout", Left = 10, Top = 40 };
            var btnGreet = new Button { Name = "btnGreet", Text = "Greet", Left = 10, Top = 70 };
            var lblGreeting = new Label { Name = "lblGreeting", Left = 10, Top = 110, Width = 250 };
            txtName.TextChanged += (s, e) => FormMode = "Update";
            btnGreet.Click += (s, e) =>
            {
                string text = "Hello " + txtName.Text + ((ModifierKeys & Keys.Control) != 0 ? "!" : "");
                lblGreeting.Text = chkShout.Checked ? text.ToUpperInvariant() : text;
                FormMode = "OK";
            };
            Controls.AddRange(new Control[] { txtName, chkShout, btnGreet, lblGreeting });
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new GreeterForm(args.Length > 0 ? args[0] : "Greeter"));
        }
    }
}
