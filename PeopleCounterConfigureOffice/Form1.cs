/*
 * A settings dialog that reads the counter parameters into its controls and writes them back,
 * covering the list of report passwords, report delivery, mailbox access and the times to check
 * mail. On load the stored values are read, the password strings go into m_allPasswords, and
 * UpdatePasswordsList mirrors that list into the list box after every add, remove or move. The OK
 * button encrypts each listed password with a fixed Blowfish key, writes every value back, and can
 * restart the mail downloader service. The enabled state of the groups follows the check boxes
 * through UpdateEnabledProperty, and closing the form ends the whole process.
 */
namespace PeopleCounterConfigureOffice
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;
    using SharedControls;

    public partial class Form1 : Form
    {
        private PickupFolder pfSharedFolder;
        private IContainer components;
        private GroupBox gbPasswords;
        private TextBox encryptedPasswordText;
        private Label lblPasswordsNote;
        private Button encryptButton;
        private TextBox passwordForReportText;
        private Label lblNewPassword;
        private GroupBox reportsGroup;
        private GroupBox checkMailTimesGroup;
        private TextBox manualTimesText;
        private CheckBox setManuallyCheckBox;
        private NumericUpDown checkHourstUpDown;
        private Label lblCheckEmailsEvery;
        private CheckBox copyReportsToSharedFolderCheckBox;
        private GroupBox emailGroup;
        private Label nattempsLabel;
        private Button sendTestButton;
        private TextBox popText;
        private GroupBox authentificationGroup;
        private TextBox passwordText;
        private TextBox usernameText;
        private Label passwordLabel;
        private Label usernameLabel;
        private Label popLabel;
        private NumericUpDown nattemptsUpDown;
        /// <summary>
        /// Plain-text passwords in display order; each index matches the same index in
        /// passwordsList once UpdatePasswordsList has run, which the remove and move handlers rely
        /// on.
        /// </summary>
        private ArrayList m_allPasswords;
        private ListBox passwordsList;
        private Button cancelButton;
        private Button okButton;
        private Button removeButton;
        private Button addButton;
        private NumericUpDown timeoutUpDown;
        private Label lblTimeout;
        private CheckBox secureConnectionCheckBox;
        private Button upButton;
        private Button downButton;
        /// <summary>
        /// When false, SaveSettings never offers to restart the service.
        /// </summary>
        private bool serviceRestart;
        /// <summary>
        /// Text of the manual times box when it got focus, restored on leaving if the new text
        /// fails validation.
        /// </summary>
        private string timeBeforeEditing;
        /// <summary>
        /// Starts true and is set again after a successful OK, so FormClosing only asks about
        /// saving while it is false.
        /// </summary>
        private bool settingsSaved;
        private Label lblAttention;
        private CheckBox cbReportsDelivery;

        /// <summary>
        /// The empty list made here is replaced by LoadSettings when the form loads.
        /// </summary>
        public Form1(bool _serviceRestart)
        {
            this.InitializeComponent();
            this.m_allPasswords = new ArrayList();
            this.settingsSaved = true;
            this.serviceRestart = _serviceRestart;
        }

        /// <summary>
        /// Builds the nested groups and wires their events; ApplyResources supplies localized text
        /// and layout. The up-down ranges are 1 to 24 hours (default 24), 10 to 1200 for the
        /// timeout (default 60), and at least 1 attempt (default 10).
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(Form1));
            this.gbPasswords = new GroupBox();
            this.downButton = new Button();
            this.upButton = new Button();
            this.removeButton = new Button();
            this.addButton = new Button();
            this.passwordsList = new ListBox();
            this.encryptedPasswordText = new TextBox();
            this.lblPasswordsNote = new Label();
            this.encryptButton = new Button();
            this.passwordForReportText = new TextBox();
            this.lblNewPassword = new Label();
            this.reportsGroup = new GroupBox();
            this.lblAttention = new Label();
            this.checkMailTimesGroup = new GroupBox();
            this.manualTimesText = new TextBox();
            this.setManuallyCheckBox = new CheckBox();
            this.checkHourstUpDown = new NumericUpDown();
            this.lblCheckEmailsEvery = new Label();
            this.copyReportsToSharedFolderCheckBox = new CheckBox();
            this.emailGroup = new GroupBox();
            this.timeoutUpDown = new NumericUpDown();
            this.lblTimeout = new Label();
            this.nattemptsUpDown = new NumericUpDown();
            this.nattempsLabel = new Label();
            this.sendTestButton = new Button();
            this.popText = new TextBox();
            this.authentificationGroup = new GroupBox();
            this.secureConnectionCheckBox = new CheckBox();
            this.passwordText = new TextBox();
            this.usernameText = new TextBox();
            this.passwordLabel = new Label();
            this.usernameLabel = new Label();
            this.popLabel = new Label();
            this.pfSharedFolder = new PickupFolder();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.cbReportsDelivery = new CheckBox();
            this.gbPasswords.SuspendLayout();
            this.reportsGroup.SuspendLayout();
            this.checkMailTimesGroup.SuspendLayout();
            this.checkHourstUpDown.BeginInit();
            this.emailGroup.SuspendLayout();
            this.timeoutUpDown.BeginInit();
            this.nattemptsUpDown.BeginInit();
            this.authentificationGroup.SuspendLayout();
            base.SuspendLayout();
            manager.ApplyResources(this.gbPasswords, "gbPasswords");
            this.gbPasswords.Controls.Add(this.downButton);
            this.gbPasswords.Controls.Add(this.upButton);
            this.gbPasswords.Controls.Add(this.removeButton);
            this.gbPasswords.Controls.Add(this.addButton);
            this.gbPasswords.Controls.Add(this.passwordsList);
            this.gbPasswords.Controls.Add(this.encryptedPasswordText);
            this.gbPasswords.Controls.Add(this.lblPasswordsNote);
            this.gbPasswords.Controls.Add(this.encryptButton);
            this.gbPasswords.Controls.Add(this.passwordForReportText);
            this.gbPasswords.Controls.Add(this.lblNewPassword);
            this.gbPasswords.Name = "gbPasswords";
            this.gbPasswords.TabStop = false;
            manager.ApplyResources(this.downButton, "downButton");
            this.downButton.Name = "downButton";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new EventHandler(this.downButton_Click);
            manager.ApplyResources(this.upButton, "upButton");
            this.upButton.Name = "upButton";
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new EventHandler(this.upButton_Click);
            manager.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new EventHandler(this.removeButton_Click);
            manager.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);
            manager.ApplyResources(this.passwordsList, "passwordsList");
            this.passwordsList.FormattingEnabled = true;
            this.passwordsList.Name = "passwordsList";
            this.passwordsList.SelectedIndexChanged += new EventHandler(this.passwordsList_SelectedIndexChanged);
            manager.ApplyResources(this.encryptedPasswordText, "encryptedPasswordText");
            this.encryptedPasswordText.Name = "encryptedPasswordText";
            this.encryptedPasswordText.ReadOnly = true;
            manager.ApplyResources(this.lblPasswordsNote, "lblPasswordsNote");
            this.lblPasswordsNote.Name = "lblPasswordsNote";
            manager.ApplyResources(this.encryptButton, "encryptButton");
            this.encryptButton.Name = "encryptButton";
            this.encryptButton.UseVisualStyleBackColor = true;
            this.encryptButton.Click += new EventHandler(this.encryptButton_Click);
            manager.ApplyResources(this.passwordForReportText, "passwordForReportText");
            this.passwordForReportText.Name = "passwordForReportText";
            this.passwordForReportText.TextChanged += new EventHandler(this.passwordForReportText_TextChanged);
            this.passwordForReportText.KeyDown += new KeyEventHandler(this.passwordForReportText_KeyDown);
            manager.ApplyResources(this.lblNewPassword, "lblNewPassword");
            this.lblNewPassword.Name = "lblNewPassword";
            manager.ApplyResources(this.reportsGroup, "reportsGroup");
            this.reportsGroup.Controls.Add(this.lblAttention);
            this.reportsGroup.Controls.Add(this.checkMailTimesGroup);
            this.reportsGroup.Controls.Add(this.copyReportsToSharedFolderCheckBox);
            this.reportsGroup.Controls.Add(this.emailGroup);
            this.reportsGroup.Controls.Add(this.pfSharedFolder);
            this.reportsGroup.Name = "reportsGroup";
            this.reportsGroup.TabStop = false;
            manager.ApplyResources(this.lblAttention, "lblAttention");
            this.lblAttention.Name = "lblAttention";
            manager.ApplyResources(this.checkMailTimesGroup, "checkMailTimesGroup");
            this.checkMailTimesGroup.Controls.Add(this.manualTimesText);
            this.checkMailTimesGroup.Controls.Add(this.setManuallyCheckBox);
            this.checkMailTimesGroup.Controls.Add(this.checkHourstUpDown);
            this.checkMailTimesGroup.Controls.Add(this.lblCheckEmailsEvery);
            this.checkMailTimesGroup.Name = "checkMailTimesGroup";
            this.checkMailTimesGroup.TabStop = false;
            manager.ApplyResources(this.manualTimesText, "manualTimesText");
            this.manualTimesText.Name = "manualTimesText";
            this.manualTimesText.Leave += new EventHandler(this.manualTimesText_Leave);
            this.manualTimesText.Enter += new EventHandler(this.manualTimesText_Enter);
            manager.ApplyResources(this.setManuallyCheckBox, "setManuallyCheckBox");
            this.setManuallyCheckBox.Name = "setManuallyCheckBox";
            this.setManuallyCheckBox.UseVisualStyleBackColor = true;
            this.setManuallyCheckBox.CheckedChanged += new EventHandler(this.setManuallyCheckBox_CheckedChanged);
            manager.ApplyResources(this.checkHourstUpDown, "checkHourstUpDown");
            this.checkHourstUpDown.Maximum = new decimal(new int[] { 24, 0, 0, 0 });
            this.checkHourstUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.checkHourstUpDown.Name = "checkHourstUpDown";
            this.checkHourstUpDown.Value = new decimal(new int[] { 24, 0, 0, 0 });
            manager.ApplyResources(this.lblCheckEmailsEvery, "lblCheckEmailsEvery");
            this.lblCheckEmailsEvery.Name = "lblCheckEmailsEvery";
            manager.ApplyResources(this.copyReportsToSharedFolderCheckBox, "copyReportsToSharedFolderCheckBox");
            this.copyReportsToSharedFolderCheckBox.Name = "copyReportsToSharedFolderCheckBox";
            this.copyReportsToSharedFolderCheckBox.UseVisualStyleBackColor = true;
            this.copyReportsToSharedFolderCheckBox.CheckedChanged += new EventHandler(this.copyReportsToSharedFolderCheckBox_CheckedChanged);
            manager.ApplyResources(this.emailGroup, "emailGroup");
            this.emailGroup.Controls.Add(this.timeoutUpDown);
            this.emailGroup.Controls.Add(this.lblTimeout);
            this.emailGroup.Controls.Add(this.nattemptsUpDown);
            this.emailGroup.Controls.Add(this.nattempsLabel);
            this.emailGroup.Controls.Add(this.sendTestButton);
            this.emailGroup.Controls.Add(this.popText);
            this.emailGroup.Controls.Add(this.authentificationGroup);
            this.emailGroup.Controls.Add(this.popLabel);
            this.emailGroup.Name = "emailGroup";
            this.emailGroup.TabStop = false;
            manager.ApplyResources(this.timeoutUpDown, "timeoutUpDown");
            this.timeoutUpDown.Maximum = new decimal(new int[] { 1200, 0, 0, 0 });
            this.timeoutUpDown.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.timeoutUpDown.Name = "timeoutUpDown";
            this.timeoutUpDown.Value = new decimal(new int[] { 60, 0, 0, 0 });
            manager.ApplyResources(this.lblTimeout, "lblTimeout");
            this.lblTimeout.Name = "lblTimeout";
            manager.ApplyResources(this.nattemptsUpDown, "nattemptsUpDown");
            this.nattemptsUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nattemptsUpDown.Name = "nattemptsUpDown";
            this.nattemptsUpDown.Value = new decimal(new int[] { 10, 0, 0, 0 });
            manager.ApplyResources(this.nattempsLabel, "nattempsLabel");
            this.nattempsLabel.Name = "nattempsLabel";
            manager.ApplyResources(this.sendTestButton, "sendTestButton");
            this.sendTestButton.Name = "sendTestButton";
            this.sendTestButton.UseVisualStyleBackColor = true;
            this.sendTestButton.Click += new EventHandler(this.sendTestButton_Click);
            manager.ApplyResources(this.popText, "popText");
            this.popText.Name = "popText";
            manager.ApplyResources(this.authentificationGroup, "authentificationGroup");
            this.authentificationGroup.Controls.Add(this.secureConnectionCheckBox);
            this.authentificationGroup.Controls.Add(this.passwordText);
            this.authentificationGroup.Controls.Add(this.usernameText);
            this.authentificationGroup.Controls.Add(this.passwordLabel);
            this.authentificationGroup.Controls.Add(this.usernameLabel);
            this.authentificationGroup.Name = "authentificationGroup";
            this.authentificationGroup.TabStop = false;
            manager.ApplyResources(this.secureConnectionCheckBox, "secureConnectionCheckBox");
            this.secureConnectionCheckBox.Name = "secureConnectionCheckBox";
            this.secureConnectionCheckBox.UseVisualStyleBackColor = true;
            manager.ApplyResources(this.passwordText, "passwordText");
            this.passwordText.Name = "passwordText";
            manager.ApplyResources(this.usernameText, "usernameText");
            this.usernameText.Name = "usernameText";
            manager.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            manager.ApplyResources(this.usernameLabel, "usernameLabel");
            this.usernameLabel.Name = "usernameLabel";
            manager.ApplyResources(this.popLabel, "popLabel");
            this.popLabel.Name = "popLabel";
            manager.ApplyResources(this.pfSharedFolder, "pfSharedFolder");
            this.pfSharedFolder.Header = "";
            this.pfSharedFolder.Name = "pfSharedFolder";
            this.pfSharedFolder.SelectedPath = "";
            manager.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            manager.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            manager.ApplyResources(this.cbReportsDelivery, "cbReportsDelivery");
            this.cbReportsDelivery.Name = "cbReportsDelivery";
            this.cbReportsDelivery.UseVisualStyleBackColor = true;
            this.cbReportsDelivery.CheckedChanged += new EventHandler(this.cbReportsDelivery_CheckedChanged);
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelButton;
            base.Controls.Add(this.cbReportsDelivery);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.okButton);
            base.Controls.Add(this.reportsGroup);
            base.Controls.Add(this.gbPasswords);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.Name = "Form1";
            base.Load += new EventHandler(this.Form1_Load);
            base.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            base.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.gbPasswords.ResumeLayout(false);
            this.gbPasswords.PerformLayout();
            this.reportsGroup.ResumeLayout(false);
            this.reportsGroup.PerformLayout();
            this.checkMailTimesGroup.ResumeLayout(false);
            this.checkMailTimesGroup.PerformLayout();
            this.checkHourstUpDown.EndInit();
            this.emailGroup.ResumeLayout(false);
            this.emailGroup.PerformLayout();
            this.timeoutUpDown.EndInit();
            this.nattemptsUpDown.EndInit();
            this.authentificationGroup.ResumeLayout(false);
            this.authentificationGroup.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Brings the list box in line with m_allPasswords without clearing it: shared positions
        /// are overwritten, extra passwords are appended, and surplus rows are cut from the end.
        /// With 3 passwords and 5 rows, rows 0 to 2 are rewritten and rows 3 and 4 removed.
        /// </summary>
        private void UpdatePasswordsList()
        {
            int passwordCount = 0;
            Array items = null;
            if (this.m_allPasswords != null)
            {
                items = this.m_allPasswords.ToArray();
                passwordCount = items.Length;
            }
            int index = 0;
            while ((index < passwordCount) && (index < this.passwordsList.Items.Count))
            {
                // An empty password would show as a blank row, so a resource string is shown in
                // its place.
                string shownPassword = items.GetValue(index).ToString();
                if (shownPassword == "")
                {
                    shownPassword = MyResources.GetString("EmptyPasswordVisibleString");
                }
                if (this.passwordsList.Items[index] != (object)shownPassword)
                {
                    this.passwordsList.Items[index] = shownPassword;
                }
                index++;
            }
            if (index < passwordCount)
            {
                for (; index < items.Length; index++)
                {
                    string shownPassword = items.GetValue(index).ToString();
                    if (shownPassword == "")
                    {
                        shownPassword = MyResources.GetString("EmptyPasswordVisibleString");
                    }
                    this.passwordsList.Items.Add(shownPassword);
                    // Each appended row becomes the selection, so after adding, the new password
                    // is selected.
                    this.passwordsList.SelectedIndex = this.passwordsList.Items.Count - 1;
                }
            }
            else if (index < this.passwordsList.Items.Count)
            {
                while (this.passwordsList.Items.Count > items.Length)
                {
                    // Removing at the same index each time drops the last surplus row until the
                    // counts match.
                    this.passwordsList.Items.RemoveAt(items.Length);
                }
            }
        }

        /// <summary>
        /// The reports group follows the delivery box and the email group follows the shared folder
        /// box, each set on its own.
        /// </summary>
        private void UpdateEnabledProperty()
        {
            bool reportsEnabled = this.cbReportsDelivery.Checked;
            this.reportsGroup.Enabled = reportsEnabled;
            this.emailGroup.Enabled = this.copyReportsToSharedFolderCheckBox.Checked;
            // When reports are off the whole group is disabled, so the inner controls keep their
            // previous states until reports are turned on again.
            if (reportsEnabled)
            {
                // Manual times and the hourly interval exclude each other: only one of the two
                // inputs is enabled at a time.
                bool manualSetting = this.setManuallyCheckBox.Checked;
                this.lblCheckEmailsEvery.Enabled = !manualSetting;
                this.checkHourstUpDown.Enabled = !manualSetting;
                this.manualTimesText.Enabled = manualSetting;
            }
        }

        private void encryptButton_Click(object sender, EventArgs e)
        {
            // Uses the same fixed key as SaveSettings, so the text shown here is the form the
            // password takes when it is stored.
            Blowfish_NET.BlowfishSimple blowfish = new Blowfish_NET.BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");
            this.encryptedPasswordText.Text = blowfish.Encrypt(this.passwordForReportText.Text);
        }

        private void copyReportsToSharedFolderCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledProperty();
        }

        private void sendTestButton_Click(object sender, EventArgs e)
        {
            PeopleCounterFunctions.MailboxParameters parameters = new PeopleCounterFunctions.MailboxParameters(this.popText.Text, this.usernameText.Text, this.passwordText.Text, this.secureConnectionCheckBox.Checked);
            int numberOfMails = parameters.GetNumberOfMails();
            // A count of -1 is treated as the failure result of the mailbox check.
            if (numberOfMails == -1)
            {
                MessageBox.Show(MyResources.GetString("CheckMailSettingsAndFirewall"), MyResources.GetString("CheckMailFailed"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                MessageBox.Show(MyResources.GetString("NewMails") + numberOfMails.ToString(), MyResources.GetString("CheckMailSucceeded"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // settingsSaved is set before Close so FormClosing does not ask to save again; if
            // saving fails the form stays open.
            if (this.SaveSettings())
            {
                this.settingsSaved = true;
                base.Close();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void setManuallyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledProperty();
        }

        /// <summary>
        /// Called by the add button and by Enter in the new password box.
        /// </summary>
        private void AddNewPassword()
        {
            // SaveSettings maps this display string back to an empty password, so a real password
            // with the same text would be lost; it is refused here.
            if (this.passwordForReportText.Text == MyResources.GetString("EmptyPasswordVisibleString"))
            {
                MessageBox.Show(MyResources.GetString("WrongPasswordEmptyString"), MyResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                int count = this.m_allPasswords.Count;
                Array items = this.m_allPasswords.ToArray();
                // The comparison is exact and case-sensitive, so "abc" and "ABC" are both kept.
                for (int i = 0; i < count; i++)
                {
                    if (items.GetValue(i).ToString() == this.passwordForReportText.Text)
                    {
                        MessageBox.Show(MyResources.GetString("PasswordAlreadyInTheList"), MyResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                this.m_allPasswords.Add(this.passwordForReportText.Text);
                this.UpdatePasswordsList();
                // Clearing the box also clears the encrypted preview through its TextChanged
                // handler.
                this.passwordForReportText.Text = "";
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            this.AddNewPassword();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // With no selection the index is -1 and nothing is removed, but the list is still
            // refreshed.
            int selectedIndex = this.passwordsList.SelectedIndex;
            if (selectedIndex != -1)
            {
                this.m_allPasswords.RemoveAt(selectedIndex);
            }
            this.UpdatePasswordsList();
        }

        private void passwordsList_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Accepts one "hour:minute" entry after all spaces and tabs are removed; an empty entry
        /// counts as correct. "8:05" passes, "24:00" fails on the hour, and "7:30:00" fails because
        /// "30:00" does not convert.
        /// </summary>
        private bool IsTimeCorrect(string time)
        {
            time = time.Replace(" ", "");
            time = time.Replace("\t", "");
            if (string.IsNullOrEmpty(time))
            {
                return true;
            }
            int index = time.IndexOf(':');
            if (index == -1)
            {
                return false;
            }
            string hourText = time.Substring(0, index);
            string minuteText = time.Substring(index + 1);
            int hour = -1;
            int minute = -1;
            try
            {
                // An empty part, as in "8:", throws here and ends in the catch, so the entry is
                // rejected.
                hour = Convert.ToInt32(hourText);
                minute = Convert.ToInt32(minuteText);
            }
            catch (Exception exception)
            {
                PeopleCounterFunctions.Log.UpdateDevLog("Error in ConfigureOffice,IsTimeCorrect " + exception.Message);
                return false;
            }
            return (((hour >= 0) && (hour <= 23)) && ((minute >= 0) && (minute <= 59)));
        }

        /// <summary>
        /// Splits the text on commas and checks each piece with IsTimeCorrect. "08:00,12:30" gives
        /// "08:00" and "12:30"; a trailing comma adds no piece, and a leading comma gives an empty
        /// piece, which passes.
        /// </summary>
        private bool IsManualDataCorrect(string hours)
        {
            int length = hours.Length;
            if (length == 0)
            {
                return true;
            }
            int startIndex = 0;
            int index = hours.IndexOf(',', startIndex);
            if (index == -1)
            {
                index = length;
            }
            string time = null;
            bool allCorrect = true;
            while (startIndex < length)
            {
                time = hours.Substring(startIndex, index - startIndex);
                // Once one piece fails, the && skips IsTimeCorrect for the rest while the loop
                // still walks to the end.
                allCorrect = allCorrect && this.IsTimeCorrect(time);
                startIndex = index + 1;
                if (startIndex < length)
                {
                    index = hours.IndexOf(',', startIndex);
                    if (index == -1)
                    {
                        index = length;
                    }
                }
            }
            return allCorrect;
        }

        private void manualTimesText_Enter(object sender, EventArgs e)
        {
            this.timeBeforeEditing = this.manualTimesText.Text;
        }

        /// <summary>
        /// Invalid text is replaced by the text from before editing if that was valid, otherwise by
        /// an empty string, which always passes.
        /// </summary>
        private void manualTimesText_Leave(object sender, EventArgs e)
        {
            if (!this.IsManualDataCorrect(this.manualTimesText.Text))
            {
                if (this.IsManualDataCorrect(this.timeBeforeEditing))
                {
                    this.manualTimesText.Text = this.timeBeforeEditing;
                }
                else
                {
                    this.manualTimesText.Text = "";
                }
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the whole process as soon as the form closes.
            Process.GetCurrentProcess().Kill();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.settingsSaved)
            {
                // Yes saves and keeps the form open if saving fails, Cancel keeps it open, and No
                // closes without saving.
                switch (MessageBox.Show(MyResources.GetString("AskIfWantToSave"), MyResources.GetString("ClosingForm"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    case DialogResult.Yes:
                        e.Cancel = !this.SaveSettings();
                        break;

                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;

                    default:
                        e.Cancel = false;
                        break;
                }
            }
        }

        /// <summary>
        /// CheckedChanged fires only when a value really changes, so the final call applies the
        /// enabled states even when the loaded check box values match the designer ones.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            PeopleCounterFunctions.XmlFunctions.RecreateSettings();
            this.LoadSettings();
            this.UpdateEnabledProperty();
        }

        /// <summary>
        /// All values are read first; if any read or conversion throws, the method returns false
        /// before any control is changed, so the controls keep their designer values.
        /// </summary>
        private bool LoadSettings()
        {
            string[] allPasswors = null;
            bool reportsEnabled = false;
            bool emailEnabled = false;
            string sharedFolder = "";
            string popServer = "";
            int numberOfAttempts = 10;
            int timeout = 60;
            string username = "";
            string password = "";
            bool secureConnection = false;
            int intervalHours = 24;
            bool manualSetting = false;
            string timeList = "";
            try
            {
                allPasswors = PeopleCounterFunctions.Utilities.GetDecodePasswords();
                reportsEnabled = Convert.ToBoolean(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Enabled"));
                emailEnabled = Convert.ToBoolean(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Enabled"));
                sharedFolder = PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Shared/Folder");
                popServer = PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/POPServer");
                numberOfAttempts = Convert.ToInt32(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/NumberOfAttempts"));
                timeout = Convert.ToInt32(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Timeout"));
                username = PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Username");
                password = PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/Password");
                secureConnection = Convert.ToBoolean(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/Email/SecureConnection"));
                intervalHours = Convert.ToInt32(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/IntervalHours"));
                manualSetting = Convert.ToBoolean(PeopleCounterFunctions.XmlFunctions.GetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/ManualSetting"));
                timeList = PeopleCounterFunctions.XmlFunctions.GetXMLParameter("TimeList");
            }
            catch (Exception exception)
            {
                PeopleCounterFunctions.Log.UpdateDevLog("Error in ConfigureOffice,LoadSettings " + exception.Message);
                MessageBox.Show(MyResources.GetString("UnableLoadSettings"), MyResources.GetString("UnableLoadFile"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // The decoded passwords replace the whole list, and UpdatePasswordsList then rebuilds
            // the list box from it.
            this.m_allPasswords = new ArrayList();
            for (int i = 0; i < allPasswors.Length; i++)
            {
                this.m_allPasswords.Add(allPasswors[i]);
            }
            this.UpdatePasswordsList();
            this.passwordsList.SelectedIndex = 0;
            // Setting these check boxes can fire their CheckedChanged handlers, which recompute
            // the enabled states.
            this.cbReportsDelivery.Checked = reportsEnabled;
            this.copyReportsToSharedFolderCheckBox.Checked = emailEnabled;
            this.pfSharedFolder.SelectedPath = sharedFolder;
            this.popText.Text = popServer;
            this.nattemptsUpDown.Value = numberOfAttempts;
            this.timeoutUpDown.Value = timeout;
            this.usernameText.Text = username;
            this.passwordText.Text = password;
            this.secureConnectionCheckBox.Checked = secureConnection;
            this.checkHourstUpDown.Value = intervalHours;
            this.setManuallyCheckBox.Checked = manualSetting;
            this.manualTimesText.Text = timeList;
            return true;
        }

        /// <summary>
        /// Reads the passwords from the list box, not from m_allPasswords, encrypts each, and joins
        /// them with ";". For the rows "a" and the empty password marker the result is Encrypt("a")
        /// + ";" + Encrypt(""). Returns false without writing when the list is empty or any write
        /// throws.
        /// </summary>
        private bool SaveSettings()
        {
            string passwords = "";
            int count = this.passwordsList.Items.Count;
            if (count == 0)
            {
                MessageBox.Show(MyResources.GetString("NoPasswordsGiven"), MyResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            Blowfish_NET.BlowfishSimple blowfish = new Blowfish_NET.BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");
            for (int i = 0; i < count; i++)
            {
                // The visible marker for an empty password is turned back into an empty string
                // before encrypting.
                if (this.passwordsList.Items[i].ToString() != MyResources.GetString("EmptyPasswordVisibleString"))
                {
                    passwords = passwords + blowfish.Encrypt(this.passwordsList.Items[i].ToString());
                }
                else
                {
                    passwords = passwords + blowfish.Encrypt("");
                }
                // The separator goes only between entries, so there is no trailing ";".
                if (i < (count - 1))
                {
                    passwords = passwords + ";";
                }
            }
            try
            {
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/DecodeKeys", passwords);
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Enabled", this.cbReportsDelivery.Checked.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/Enabled", this.copyReportsToSharedFolderCheckBox.Checked.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Shared/Folder", this.pfSharedFolder.SelectedPath);
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/POPServer", this.popText.Text);
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/NumberOfAttempts", this.nattemptsUpDown.Value.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/Timeout", this.timeoutUpDown.Value.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/Username", this.usernameText.Text);
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/Password", this.passwordText.Text);
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/Email/SecureConnection", this.secureConnectionCheckBox.Checked.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/IntervalHours", this.checkHourstUpDown.Value.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("/CounterParameters/ReportsIn/ReportTimes/ManualSetting", this.setManuallyCheckBox.Checked.ToString());
                PeopleCounterFunctions.XmlFunctions.SetXMLParameter("TimeList", this.manualTimesText.Text);
            }
            catch (Exception exception)
            {
                PeopleCounterFunctions.Log.UpdateDevLog("Error in ConfigureOffice,SaveSettings " + exception.Message);
                MessageBox.Show(MyResources.GetString("UnableSaveSettings"), MyResources.GetString("UnableSaveFile"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // The restart is asked only after every value has been written; a failed restart shows
            // a message but still counts as a successful save.
            if (this.serviceRestart && (MessageBox.Show(MyResources.GetString("AskIfWantToRestartService"), MyResources.GetString("RestartService"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
            {
                if (!PeopleCounterFunctions.ServiceManager.RestartMailDownloaderService())
                {
                    MessageBox.Show(MyResources.GetString("UnableRestartService"), MyResources.GetString("RestartServiceFailed"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return true;
        }

        private void passwordForReportText_TextChanged(object sender, EventArgs e)
        {
            // Clears the encrypted preview so it never shows the encryption of older text.
            this.encryptedPasswordText.Text = "";
        }

        /// <summary>
        /// Moves the selected password one place up in m_allPasswords, then rebuilds the list box
        /// from it; index 0 and no selection leave the order unchanged.
        /// </summary>
        private void upButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = this.passwordsList.SelectedIndex;
            if (selectedIndex > 0)
            {
                string item = Convert.ToString(this.m_allPasswords[selectedIndex]);
                this.m_allPasswords.RemoveAt(selectedIndex);
                this.m_allPasswords.Insert(selectedIndex - 1, item);
                this.passwordsList.SelectedIndex = selectedIndex - 1;
            }
            this.UpdatePasswordsList();
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = this.passwordsList.SelectedIndex;
            // The last row cannot move down, and -1 means nothing is selected.
            if ((selectedIndex < (this.m_allPasswords.Count - 1)) && (selectedIndex >= 0))
            {
                string item = Convert.ToString(this.m_allPasswords[selectedIndex]);
                this.m_allPasswords.RemoveAt(selectedIndex);
                this.m_allPasswords.Insert(selectedIndex + 1, item);
                this.passwordsList.SelectedIndex = selectedIndex + 1;
            }
            this.UpdatePasswordsList();
        }

        private void passwordForReportText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter adds the typed password, the same as the add button.
            if (e.KeyCode == Keys.Return)
            {
                this.AddNewPassword();
            }
        }

        private void cbReportsDelivery_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledProperty();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally makes sure the base form is disposed even if disposing the
                // components throws.
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
