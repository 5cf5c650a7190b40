/*
 * Builds a fixed-size dialog in code that shows the program name from MyResources above the
 * version of the assembly holding this form, with OK closing it.
 */
namespace SharedForms
{
    using System;
    using System.Windows.Forms;
    using StatisticsGraphics;

    /// <summary>
    /// The Help → About window: the program's name and version.
    /// </summary>
    public class About : Form
    {
        private Label textLabel = new Label();
        private Button okButton = new Button();

        public About()
        {
            this.Text = MyResources.GetString("AboutTitle");
            this.ClientSize = new System.Drawing.Size(320, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.textLabel.SetBounds(12, 12, 296, 40);
            // The version comes from this form's assembly, not the process's entry assembly, and
            // is shown in its dotted form on a new line below the name.
            this.textLabel.Text = MyResources.GetString("StatisticsGraphicsTitle") + Environment.NewLine
                + typeof(About).Assembly.GetName().Version.ToString();
            this.okButton.SetBounds(233, 64, 75, 26);
            this.okButton.Text = MyResources.GetString("OkText");
            // Close ends the form whether it was opened with Show or ShowDialog; no DialogResult
            // is set.
            this.okButton.Click += delegate { this.Close(); };
            this.Controls.AddRange(new Control[] { this.textLabel, this.okButton });
        }
    }
}
