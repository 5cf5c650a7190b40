/*
 * Lets the user choose between the report folder and the database as the data source. The radio
 * buttons start from the stored OfficeSettings, and the folder is chosen when there are none. The
 * folder box and browse button are enabled only while the folder option is checked.
 */
namespace SharedForms
{
    using System;
    using System.Windows.Forms;
    using PeopleCounterFunctions;
    using StatisticsGraphics;

    /// <summary>
    /// The data location window: the shared report folder or the online database. OK hands the
    /// folder to UpdateValues, then the chosen source to SaveDataLocationDelegate, and closes.
    /// </summary>
    public class StatisticLocation : Form
    {
        private RadioButton sharedRadioButton = new RadioButton();
        private RadioButton onlineRadioButton = new RadioButton();
        private TextBox folderTextBox = new TextBox();
        private Button browseButton = new Button();
        private Button okButton = new Button();
        private Button cancelButton = new Button();
        private UpdateValues m_update;
        private SaveDataLocationDelegate m_save;

        public StatisticLocation(string folder, UpdateValues update, SaveDataLocationDelegate save)
        {
            this.m_update = update;
            this.m_save = save;
            this.Text = MyResources.GetString("StatisticLocationTitle");
            this.ClientSize = new System.Drawing.Size(340, 150);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ShowIcon = false;
            this.sharedRadioButton.SetBounds(12, 12, 316, 20);
            this.sharedRadioButton.Text = MyResources.GetString("SharedText");
            this.folderTextBox.SetBounds(30, 40, 262, 20);
            this.folderTextBox.Text = folder;
            this.browseButton.SetBounds(298, 39, 30, 22);
            this.browseButton.Text = "...";
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            this.onlineRadioButton.SetBounds(12, 82, 316, 20);
            this.onlineRadioButton.Text = MyResources.GetString("OnlineText");
            this.okButton.SetBounds(172, 114, 75, 26);
            this.okButton.Text = MyResources.GetString("OkText");
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.SetBounds(253, 114, 75, 26);
            this.cancelButton.Text = MyResources.GetString("CancelText");
            this.cancelButton.Click += delegate { this.Close(); };
            // The handler is attached before the initial Checked values are set, so it runs if the
            // folder option becomes checked; when that option stays unchecked no event fires, and
            // the explicit assignment below covers that case.
            this.sharedRadioButton.CheckedChanged += delegate { this.folderTextBox.Enabled = this.browseButton.Enabled = this.sharedRadioButton.Checked; };
            OfficeSettings officeSettings = OfficeSettings.Create();
            // The online option is chosen only when settings exist and name DB; a null from Create
            // selects the folder.
            this.onlineRadioButton.Checked = officeSettings != null && officeSettings.DataAccess == OfficeSettings.DataAccessType.DB;
            // This is set by hand because the buttons aren't in a container yet, where checking
            // one would clear the other automatically.
            this.sharedRadioButton.Checked = !this.onlineRadioButton.Checked;
            this.folderTextBox.Enabled = this.browseButton.Enabled = this.sharedRadioButton.Checked;
            // Enter presses OK and Esc presses Cancel.
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.Controls.AddRange(new Control[] { this.sharedRadioButton, this.folderTextBox, this.browseButton, this.onlineRadioButton, this.okButton, this.cancelButton });
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the current text; on Cancel the box keeps its value.
                dialog.SelectedPath = this.folderTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.folderTextBox.Text = dialog.SelectedPath;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The form closes first and both delegates run afterwards. The folder text goes to
            // m_update even when online is chosen, while m_save gets Cache for the folder and DB
            // for online.
            this.Close();
            this.m_update(this.folderTextBox.Text);
            this.m_save(this.sharedRadioButton.Checked ? OfficeSettings.DataAccessType.Cache : OfficeSettings.DataAccessType.DB);
        }
    }
}
