/*
 * Fixed dialog that edits one name. The caller sets m_name, m_update and the parent form before
 * showing it, and the text box shows m_name when the dialog loads. Save hands the edited text to
 * m_update and then closes the dialog. Every way out enables the parent form again, so the caller
 * can disable that form while the dialog is open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace StatisticsGraphics
{
    public class ChangeNameForm : Form
    {
        public ChangeNameForm(Form form)
        {
            InitializeComponent(); 
            m_parForm = form;
            m_name = "";
        }
            
        /// <summary>
        /// Leaves m_parForm null, so it must be assigned before the dialog closes, because both
        /// buttons and the closing handler enable it.
        /// </summary>
        public ChangeNameForm()
        {
            InitializeComponent(); 
            m_name = "";
        }

        #region Поля


        public string m_name;
        public Form m_parForm;

        public SetNewDescription m_update;

        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button saveButton;
        private System.ComponentModel.Container components = null;

        #endregion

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeNameForm));
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // nameLabel
            // 
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // ChangeNameForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ChangeNameForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ChangeNameForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChangeNameForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Обработчики событий

        private void ChangeNameForm_Load(object sender, EventArgs e)
        {
            nameTextBox.Text = m_name;
            this.WindowState = FormWindowState.Normal;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            m_parForm.Enabled = true;

            // m_update gets the raw text, which may be empty; m_name itself is not changed.
            m_update(nameTextBox.Text);
            
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            m_parForm.Enabled = true;
            this.Close();
        }

        private void ChangeNameForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_parForm.Enabled = true;
        }

        #endregion
    }
}
