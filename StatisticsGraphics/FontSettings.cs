/*
 * Lets the user pick one of six text elements of a ZedGraph chart from a list, edit its font in a
 * font dialog and see the chart redrawn. The list index chooses the same element in two switches.
 * The first switch picks the chart's FontSpec, and the second writes that font into the office
 * settings and saves them. If saving fails, the user sees an error and the failure is logged. The
 * settings are written after the dialog closes, whether it was accepted or cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using PeopleCounterFunctions;


namespace StatisticsGraphics
{
    public class FontSettings : Form
    {
        public FontSettings(ZedGraphControl gr)
        {
            InitializeComponent();
            m_gr = gr;
            fontDialog1.ShowEffects = false;
        }

        public ZedGraphControl m_gr;

        private System.Windows.Forms.ListBox lbChooseFontSpec;
        private System.Windows.Forms.Button btnChange;
        private System.Windows.Forms.FontDialog fontDialog1;
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontSettings));
            this.btnChange = new System.Windows.Forms.Button();
            this.lbChooseFontSpec = new System.Windows.Forms.ListBox();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.SuspendLayout();
            // 
            // btnChange
            // 
            resources.ApplyResources(this.btnChange, "btnChange");
            this.btnChange.Name = "btnChange";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // lbChooseFontSpec
            // 
            this.lbChooseFontSpec.FormattingEnabled = true;
            this.lbChooseFontSpec.Items.AddRange(new object[] {
                resources.GetString("lbChooseFontSpec.Items"),
                resources.GetString("lbChooseFontSpec.Items1"),
                resources.GetString("lbChooseFontSpec.Items2"),
                resources.GetString("lbChooseFontSpec.Items3"),
                resources.GetString("lbChooseFontSpec.Items4"),
                resources.GetString("lbChooseFontSpec.Items5")});
            resources.ApplyResources(this.lbChooseFontSpec, "lbChooseFontSpec");
            this.lbChooseFontSpec.Name = "lbChooseFontSpec";
            // 
            // FontSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbChooseFontSpec);
            this.Controls.Add(this.btnChange);
            this.Name = "FontSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FontSettings_Load);
            this.ResumeLayout(false);
        }

        private void FontSettings_Load(object sender, EventArgs e)
        {
            // Preselects the first entry, so btnChange_Click has a selection to map to a FontSpec.
            lbChooseFontSpec.SelectedIndex = 0;
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            FontSpec fSpec = null;

            // Each index names the element at the same position in the second switch below, so the
            // two switches must stay in step with each other and with the list items.
            switch (lbChooseFontSpec.SelectedIndex)
            {
                case 0: fSpec = m_gr.GraphPane.Title.FontSpec; break;
                case 1: fSpec = m_gr.GraphPane.XAxis.Scale.FontSpec; break;
                case 2: fSpec = m_gr.GraphPane.YAxis.Scale.FontSpec; break;
                case 3: fSpec = m_gr.GraphPane.XAxis.Title.FontSpec; break;
                case 4: fSpec = m_gr.GraphPane.YAxis.Title.FontSpec; break;
                case 5: fSpec = m_gr.GraphPane.Legend.FontSpec; break;
            }

            // Rebuilds the FontStyle flags from the FontSpec so the dialog opens on the element's
            // current font; for example, a bold italic spec gives Bold | Italic.
            FontStyle fSt = FontStyle.Regular;

            if (fSpec.IsBold) fSt |= FontStyle.Bold;
            if (fSpec.IsItalic) fSt |= FontStyle.Italic;
            if (fSpec.IsUnderline) fSt |= FontStyle.Underline;

            fontDialog1.Font = new Font(new FontFamily(fSpec.Family), fSpec.Size, fSt);
            
            if (fontDialog1.ShowDialog() == DialogResult.OK)
            {
                fSpec.Family = fontDialog1.Font.FontFamily.Name;
                fSpec.Size = fontDialog1.Font.Size;
                fSpec.IsBold = fontDialog1.Font.Bold;
                fSpec.IsItalic = fontDialog1.Font.Italic;
                fSpec.IsUnderline = fontDialog1.Font.Underline;

                m_gr.Refresh();
            }

            OfficeSettings os = PeopleCounterFunctions.OfficeSettings.Create();

            // Runs even when the dialog was cancelled, in which case the current font is saved
            // again unchanged.
            try
            {
                switch (lbChooseFontSpec.SelectedIndex)
                {
                    // The size is cut to an int, so 10.5 pt is stored as 10 while the chart shows
                    // 10.5.
                    case 0: os.Title = new OfficeSettings.Font(fSpec.Family, (int)fSpec.Size, fSpec.IsBold, fSpec.IsItalic, fSpec.IsUnderline); break;
                    case 1: os.XLabels = new OfficeSettings.Font(fSpec.Family, (int)fSpec.Size, fSpec.IsBold, fSpec.IsItalic, fSpec.IsUnderline); break;
                    case 2: os.YLabels = new OfficeSettings.Font(fSpec.Family, (int)fSpec.Size, fSpec.IsBold, fSpec.IsItalic, fSpec.IsUnderline); break;
                    case 3: os.XTitle = new OfficeSettings.Font(fSpec.Family, (int)fSpec.Size, fSpec.IsBold, fSpec.IsItalic, fSpec.IsUnderline); break;
                    case 4: os.YTitle = new OfficeSettings.Font(fSpec.Family, (int)fSpec.Size, fSpec.IsBold, fSpec.IsItalic, fSpec.IsUnderline); break;
                    case 5: os.Legend = new OfficeSettings.Font(fSpec.Family, (int)fSpec.Size, fSpec.IsBold, fSpec.IsItalic, fSpec.IsUnderline); break;
                }

                os.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(MyResources.GetString("FontSaveError"), ResourcesDepository.GetString("Error"));
                Log.UpdateDevLog("Error in StatisticsGraphics,FontSettings, btnChange_Click" + ex.Message);
            }
        }
    }
}
