/*
 * Lets the user pick a start day and a finish day inside bounds the caller supplies, then hands
 * the chosen range back through the update delegate. The caller fills the date fields, m_form and
 * update before showing the dialog. Load turns the dates into calendar bounds and a selection.
 * Save checks the order, calls update and closes, and every way of closing re-enables m_form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PeopleCounterFunctions;

namespace StatisticsGraphics
{
    /// <summary>
    /// Dialog for picking a date range. m_form, update and the four dates must be set before it is
    /// shown, because Load reads the dates, every close path uses m_form and Save calls update.
    /// </summary>
    public class ChangeInterval : Form
    {
        public ChangeInterval()
        {
            InitializeComponent();
            // Both calendars start on today, until Load shows the range and selection given.
            startCalendar.SelectionRange = new SelectionRange(DateTime.Now, DateTime.Now);
            finishCalendar.SelectionRange = new SelectionRange(DateTime.Now, DateTime.Now);
        }

        /// <summary>
        /// These hold boxed DateTime values; saveButton_Click casts m_curStart and m_curFinish back
        /// to DateTime.
        /// </summary>
        public ValueType m_start;
        public ValueType m_finish;
        public ValueType m_curStart;
        public ValueType m_curFinish;

        public Form m_form;
        /// <summary>
        /// Called only on a successful save, with the start and the end-of-day finish.
        /// </summary>
        public SetTimeBounds update;

        private System.Windows.Forms.Label startLabel;
        private System.Windows.Forms.MonthCalendar startCalendar;
        private System.Windows.Forms.MonthCalendar finishCalendar;
        private System.Windows.Forms.Label finishLabel;
        private System.Windows.Forms.GroupBox boundsGroupBox;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeInterval));
            this.startLabel = new System.Windows.Forms.Label();
            this.startCalendar = new System.Windows.Forms.MonthCalendar();
            this.finishCalendar = new System.Windows.Forms.MonthCalendar();
            this.finishLabel = new System.Windows.Forms.Label();
            this.boundsGroupBox = new System.Windows.Forms.GroupBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // startLabel
            // 
            resources.ApplyResources(this.startLabel, "startLabel");
            this.startLabel.Name = "startLabel";
            // 
            // startCalendar
            // 
            resources.ApplyResources(this.startCalendar, "startCalendar");
            this.startCalendar.MaxSelectionCount = 1;
            this.startCalendar.Name = "startCalendar";
            this.startCalendar.ShowToday = false;
            // 
            // finishCalendar
            // 
            resources.ApplyResources(this.finishCalendar, "finishCalendar");
            this.finishCalendar.MaxSelectionCount = 1;
            this.finishCalendar.Name = "finishCalendar";
            this.finishCalendar.ShowToday = false;
            // 
            // finishLabel
            // 
            resources.ApplyResources(this.finishLabel, "finishLabel");
            this.finishLabel.Name = "finishLabel";
            // 
            // boundsGroupBox
            // 
            resources.ApplyResources(this.boundsGroupBox, "boundsGroupBox");
            this.boundsGroupBox.Name = "boundsGroupBox";
            this.boundsGroupBox.TabStop = false;
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // ChangeInterval
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.finishCalendar);
            this.Controls.Add(this.finishLabel);
            this.Controls.Add(this.startCalendar);
            this.Controls.Add(this.startLabel);
            this.Controls.Add(this.boundsGroupBox);
            this.Name = "ChangeInterval";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChangeInterval_FormClosing);
            this.Load += new System.EventHandler(this.ChangeInterval_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Обработчики событий

        /// <summary>
        /// The calendars offer the days of m_start..m_finish and start on the current selection.
        /// </summary>
        private void ChangeInterval_Load(object sender, EventArgs e)
        {
            startCalendar.SelectionRange = new SelectionRange(((DateTime)m_curStart).Date, ((DateTime)m_curStart).Date);
            finishCalendar.SelectionRange = new SelectionRange(((DateTime)m_curFinish).Date, ((DateTime)m_curFinish).Date);
            // Chained assignment gives both calendars the same bounds, and .Date drops the time so
            // the bounds are whole days.
            startCalendar.MinDate = finishCalendar.MinDate = ((DateTime)m_start).Date;
            startCalendar.MaxDate = finishCalendar.MaxDate = ((DateTime)m_finish).Date;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel calls no update, so the caller's range stays as it was.
            m_form.Enabled = true;
            this.Close();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // m_curStart keeps whatever time SelectionStart carries, while the finish is
            // normalised through .Date. For example, picking 5 May as the finish gives 5 May
            // 23:59:59.
            m_curStart = startCalendar.SelectionStart;
            // The finish day is included up to its last second.
            m_curFinish = finishCalendar.SelectionStart.Date.AddDays(1).AddSeconds(-1);

            // Equal dates pass, so the same day for start and finish is a valid range. On failure
            // the dialog stays open.
            if ((DateTime)m_curFinish < (DateTime)m_curStart)
            {
                
                // Both fields already hold the rejected pair at this point, because they were
                // assigned before the check.
                MessageBox.Show(MyResources.GetString("DateErrorDescription"), 
                    MyResources.GetString("DateError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // update receives the boxed values, and it runs before Close, so the caller has
                // the new range while the dialog is still open.
                update(m_curStart, m_curFinish);
                
                
                // FormClosing sets Enabled again during Close, so this assignment only repeats it.
                m_form.Enabled = true;
                this.Close();
            }
        }

        /// <summary>
        /// Re-enables the caller however the dialog closes, including the title-bar button.
        /// </summary>
        private void ChangeInterval_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_form.Enabled = true;
        }

        #endregion
    }
}
