/*
 * A Windows Forms dialog for editing a GraphParameters object: the graph type, summed or separate
 * aggregation, interval type, start and finish dates, step, a list of chosen days, and the tagged
 * objects picked in a check-box tree. It then opens a Graph window built from that object. Each
 * control handler writes its change straight into m_graphParameters or its m_periodOfInterest,
 * then calls DecoratePeriodOfInterest to repaint the period controls from the model. Initialize
 * must fill the combo boxes before any SelectedIndex is set. DecorateGUI runs from Shown, after
 * the data access connection has been made.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using StatisticsGraphicsBusiness;
using PeopleCounterFunctions;

namespace StatisticsGraphics
{
    public class DefaultParameters : Form
    {
        #region Fields

            /// <summary>
            /// The model this form edits. The constructor taking parameters stores the caller's
            /// object, so the caller sees every edit, and GenerateNewGraph hands this same object
            /// to Graph.
            /// </summary>
            public GraphParameters m_graphParameters;

            private TextBox chDaysTextBox;
            private Button chDaysClearButton;
            private Button chDaysAddButton;
            private TreeView tvObjects;
            private GroupBox gbAgregationType;
            private RadioButton rbSeparately;
            private RadioButton rbSum;
            private GroupBox gbObjects;
            private GroupBox gbPeriodofInterest;
            private GroupBox gbChosenDays;
            private GroupBox gbGraphic;
            private Label labelEndDate;
            private DateTimePicker dateTimePickerEnd;
            private Label label1;
            private ComboBox comboBoxStep;

            /// <summary>
            /// True while the begin calendar drop-down is open, so ValueChanged ignores each day
            /// the user browses past; CloseUp clears it and commits the final value once, if it
            /// differs from originalDateBegin.
            /// </summary>
            private bool dateChangeDisabledBegin;
            private DateTime originalDateBegin;
            /// <summary>
            /// Same drop-down guard and saved value as the begin pair, used by the end date picker.
            /// </summary>
            private bool dateChangeDisabledEnd;
            private DateTime originalDateEnd;

            private Button buttonDraw;
            private ComboBox comboBoxInterval;
            private Label labelStep;
            private DateTimePicker dateTimePickerBegin;
            private Label labelBeginDate;
            private ComboBox comboBoxType;
            private Label labelType;
            private System.ComponentModel.Container components;
            
        #endregion FieldsEnd

        #region Public Methods

            /// <summary>
            /// Copies the period of interest into the period controls. The four handlers are
            /// detached first because setting SelectedIndex or Value raises their change events,
            /// and each of those handlers writes back to the model and calls this method again.
            /// They are re-attached at the end.
            /// </summary>
            public void DecoratePeriodOfInterest()
            {

                comboBoxStep.SelectedIndexChanged -= 
                    new EventHandler(comboBoxStep_SelectedIndexChanged);
            
                comboBoxInterval.SelectedIndexChanged -= 
                    new EventHandler(comboBoxInterval_SelectedIndexChanged);
            
                dateTimePickerBegin.ValueChanged -= 
                    new EventHandler(dateTimePickerBegin_ValueChanged);
            
                dateTimePickerEnd.ValueChanged -= 
                    new EventHandler(dateTimePickerEnd_ValueChanged);


                Int32 i;

                IntervalType ivType = 
                    m_graphParameters.m_periodOfInterest.GetIntervalType();

                // The cast relies on the order of items added to comboBoxInterval in Initialize
                // matching the numeric values of IntervalType.
                comboBoxInterval.SelectedIndex = (Int32)ivType;

                // The chosen-days group is only editable for the Custom interval, so the Add
                // and Clear buttons cannot change the list otherwise.
                if (ivType == IntervalType.Custom)
                {
                    gbChosenDays.Enabled = true;
                }
                else
                {
                    gbChosenDays.Enabled = false;
                }

                dateTimePickerBegin.Value = m_graphParameters.m_periodOfInterest.GetStartDate();

                dateTimePickerEnd.Value = m_graphParameters.m_periodOfInterest.GetFinishDate();

                // step
                comboBoxStep.SelectedIndex =
                    (Int32)m_graphParameters.m_periodOfInterest.GetStep();

                // list text box
                chDaysTextBox.Text = "";
                // Joins the dates in the culture's short date format ("d"), with "; " before every
                // date except the first, so two dates give "date1; date2", and an empty list
                // leaves the box empty.
                for (i = 0; i < m_graphParameters.m_periodOfInterest.m_dateList.Count; i++)
                {
                    if (chDaysTextBox.Text != "")
                    {
                        chDaysTextBox.Text = chDaysTextBox.Text + "; ";
                    }

                    DateTime date = m_graphParameters.m_periodOfInterest.m_dateList[i];
                    chDaysTextBox.Text = chDaysTextBox.Text + date.ToString("d");
                }

                comboBoxStep.SelectedIndexChanged += 
                    new EventHandler(comboBoxStep_SelectedIndexChanged);
            
                comboBoxInterval.SelectedIndexChanged += 
                    new EventHandler(comboBoxInterval_SelectedIndexChanged);
            
                dateTimePickerBegin.ValueChanged += 
                    new EventHandler(dateTimePickerBegin_ValueChanged);
            
                dateTimePickerEnd.ValueChanged += 
                    new EventHandler(dateTimePickerEnd_ValueChanged);
            }

            /// <summary>
            /// Fills the whole form from the model. The type combo and radio buttons are not
            /// detached, so their handlers fire here and write the same values back into the model.
            /// </summary>
            public void DecorateGUI()
            {
                comboBoxType.SelectedIndex = (Int32)(m_graphParameters.m_graphv);

                if (m_graphParameters.m_isSum)
                {
                    rbSum.Checked = true;
                    rbSeparately.Checked = false;
                }
                else
                {
                    rbSum.Checked = false;
                    rbSeparately.Checked = true;
                }

                DecoratePeriodOfInterest();

                FillTreeView();
            }

            /// <summary>
            /// Clears and rebuilds the tree from GuiHelper.GetAllTags, passing the model's current
            /// tags to the fill helper.
            /// </summary>
            public void FillTreeView() 
            {
                List<String> tagsList = null;

                tagsList = GuiHelper.GetAllTags();

                tvObjects.Nodes.Clear();

                GuiHelper.FillingTreeViewInFileMode(
                    tvObjects, tagsList, m_graphParameters.m_tags);
            }

            /// <summary>
            /// The order of the added items fixes the index-to-enum casts used elsewhere:
            /// IntervalType for comboBoxInterval, GraphVariants for comboBoxType and StepVariants
            /// for comboBoxStep. The items must exist before any SelectedIndex is assigned, because
            /// an index beyond the item count is rejected.
            /// </summary>
            public void Initialize()
            {
                dateChangeDisabledBegin = false;
                dateChangeDisabledEnd = false;

                comboBoxInterval.Items.Add(MyResources.GetString("DayText"));
                comboBoxInterval.Items.Add(MyResources.GetString("WeekText"));
                comboBoxInterval.Items.Add(MyResources.GetString("MonthText"));
                comboBoxInterval.Items.Add(MyResources.GetString("QuarterText"));
                comboBoxInterval.Items.Add(MyResources.GetString("YearText"));
                comboBoxInterval.Items.Add(MyResources.GetString("OtherText"));

                comboBoxType.Items.Add(MyResources.GetString("EnterText"));
                comboBoxType.Items.Add(MyResources.GetString("ExitText"));
                comboBoxType.Items.Add(MyResources.GetString("EnterExitText"));

                comboBoxStep.Items.Add(MyResources.GetString("HourText"));
                comboBoxStep.Items.Add(MyResources.GetString("DayText"));
                comboBoxStep.Items.Add(MyResources.GetString("WeekText"));
                comboBoxStep.Items.Add(MyResources.GetString("MonthText"));
                comboBoxStep.Items.Add(MyResources.GetString("QuarterText"));
                comboBoxStep.Items.Add(MyResources.GetString("YearText"));
            } 

        #endregion Public MethodsEnd

        #region Constructors

            /// <summary>
            /// Adding items in Initialize does not change SelectedIndex, so no handler reads
            /// m_graphParameters before it is assigned here.
            /// </summary>
            public DefaultParameters(GraphParameters @params)
            {
                InitializeComponent();

                Initialize();

                m_graphParameters = @params;
            }

            /// <summary>
            /// Starts from a fresh GraphParameters instead of one supplied by the caller.
            /// </summary>
            public DefaultParameters()
            {
                InitializeComponent();

                Initialize();

                m_graphParameters = new GraphParameters();
            }

        #endregion ConstructorsEnd

        /// <summary>
        /// Stores the new interval type, then repaints the period controls, so they show whatever
        /// the period object now holds; this also enables the chosen-days group only for Custom.
        /// </summary>
        private void comboBoxInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_graphParameters.m_periodOfInterest.SetIntervalType((IntervalType)comboBoxInterval.SelectedIndex);
            DecoratePeriodOfInterest();
        }

        /// <summary>
        /// Appends the begin picker's value to the chosen-days list unless an equal DateTime is
        /// already present. The comparison covers the full DateTime, including the time of day.
        /// </summary>
        private void chDaysAddButton_Click(object sender, EventArgs e)
        {
            Boolean isDateAlreadySelected = false;
            DateTime dateFormDatePikcer;
            
            Int32 i;
            
            // adding a date to the list
            for (i = 0; i < m_graphParameters.m_periodOfInterest.m_dateList.Count; i++)
            {
                dateFormDatePikcer = dateTimePickerBegin.Value;                
                DateTime savedDate = m_graphParameters.m_periodOfInterest.m_dateList[i];
                
                if (savedDate.CompareTo(dateFormDatePikcer) == 0)
                {
                    isDateAlreadySelected = true; // breakout the cycle
                    break;
                }
            }

            if (!isDateAlreadySelected)
            {
                dateFormDatePikcer = dateTimePickerBegin.Value;
                m_graphParameters.m_periodOfInterest.m_dateList.Add(dateFormDatePikcer);
            }

            DecoratePeriodOfInterest();
        }

        /// <summary>
        /// Empties the chosen-days list; the repaint then leaves the text box empty.
        /// </summary>
        private void chDaysClearButton_Click(object sender, EventArgs e)
        {
            m_graphParameters.m_periodOfInterest.m_dateList.Clear();
            DecoratePeriodOfInterest();
        }

        /// <summary>
        /// SelectAllNecessaryNodes can change the check state of other nodes, which would raise
        /// AfterCheck again, so the handler is detached around that call. The model's tags are then
        /// read back from the whole tree.
        /// </summary>
        private void tvObjects_AfterCheck(object sender, TreeViewEventArgs e)
        {
            tvObjects.AfterCheck -= 
                new TreeViewEventHandler(tvObjects_AfterCheck);

            GuiHelper.SelectAllNecessaryNodes(e.Node);

            tvObjects.AfterCheck += 
                new TreeViewEventHandler(tvObjects_AfterCheck);

            m_graphParameters.m_tags = GuiHelper.GetTags(tvObjects);
        }

        /// <summary>
        /// Expands every node each time the form's visibility changes.
        /// </summary>
        private void DefaultParameters_VisibleChanged(object sender, EventArgs e)
        {
            tvObjects.ExpandAll();
        }

        /// <summary>
        /// The graph is drawn before it is shown and becomes a child of this form's MDI parent. If
        /// DrawGraph throws, Show is never reached.
        /// </summary>
        private void GenerateNewGraph()
        {
            Graph graph = null;

            graph = new Graph(m_graphParameters);
            graph.DrawGraph();
            graph.MdiParent = MdiParent;
            graph.Show(); 
        }

        /// <summary>
        /// Stores the new step and repaints the period controls from the model.
        /// </summary>
        private void comboBoxStep_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_graphParameters.m_periodOfInterest.SetStep((StepVariants)comboBoxStep.SelectedIndex);
            DecoratePeriodOfInterest();
        }

        /// <summary>
        /// Does nothing unless GuiHelper accepts the current tags. The form closes only after the
        /// graph has been shown. An ApplicationException is shown to the user, while any other
        /// exception is only logged; in both cases the form stays open.
        /// </summary>
        private void buttonDraw_Click(object sender, EventArgs e)
        {
            if (!GuiHelper.AreTagsOK(m_graphParameters.m_tags)) 
            {
                return;
            }

            try
            {                
                GenerateNewGraph();
                Close();
            }
            catch (ApplicationException appEx)
            {
                MessageBox.Show(
                        appEx.Message, ResourcesDepository.GetString("Error"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exc)
            {
                Log.UpdateDevLog("Error in StatisticsGraphics,buttonDraw_Click " + exc.Message);
            }
        }

        /// <summary>
        /// SetStartDate returns false when it rejects the date, and a message is shown. The repaint
        /// runs in both cases, so the picker shows the start date the model holds after the
        /// attempt.
        /// </summary>
        private void dateTimePickerBegin_ValueChanged(object sender, EventArgs e)
        {
            if (dateChangeDisabledBegin)
            {
                return;
            }

            DateTime date = dateTimePickerBegin.Value;
            
            if (!m_graphParameters.m_periodOfInterest.SetStartDate(date))
            {
                MessageBox.Show(MyResources.GetString("DateErrorDescription"), 
                    MyResources.GetString("DateError"), 
                    System.Windows.Forms.MessageBoxButtons.OK);
            }

            DecoratePeriodOfInterest();
        }

        /// <summary>
        /// Mirrors the begin handler for the finish date, using SetFinishDate.
        /// </summary>
        private void dateTimePickerEnd_ValueChanged(object sender, EventArgs e)
        {
            if (dateChangeDisabledEnd) 
            {
                return;
            }

            DateTime date = dateTimePickerEnd.Value;

            if (!m_graphParameters.m_periodOfInterest.SetFinishDate(date))
            {
                MessageBox.Show(MyResources.GetString("DateErrorDescription"), 
                    MyResources.GetString("DateError"));
            }

            DecoratePeriodOfInterest();
        }

        /// <summary>
        /// Remembers the value at the moment the calendar opens and suppresses commits until it
        /// closes.
        /// </summary>
        private void dateTimePickerBegin_DropDown(object sender, EventArgs e)
        {
            dateChangeDisabledBegin = true;
            originalDateBegin = dateTimePickerBegin.Value;
        }

        /// <summary>
        /// Re-enables commits and runs the ValueChanged handler once, only if the value moved. For
        /// example, opening on the 1st, browsing, and closing on the 5th gives one SetStartDate
        /// call with the 5th.
        /// </summary>
        private void dateTimePickerBegin_CloseUp(object sender, EventArgs e)
        {
            dateChangeDisabledBegin = false;

            if (originalDateBegin != dateTimePickerBegin.Value)
            {
                dateTimePickerBegin_ValueChanged(this, null);
            }
        }

        private void dateTimePickerEnd_CloseUp(object sender, EventArgs e)
        {
            dateChangeDisabledEnd = false;

            if (originalDateEnd != dateTimePickerEnd.Value)
            {
                dateTimePickerEnd_ValueChanged(this, null);
            }
        }

        private void dateTimePickerEnd_DropDown(object sender, EventArgs e)
        {
            dateChangeDisabledEnd = true;
            originalDateEnd = dateTimePickerEnd.Value;
        }

        /// <summary>
        /// Only rbSum has a handler. Because both radio buttons sit in one group, checking
        /// rbSeparately unchecks rbSum and fires this handler, which stores false.
        /// </summary>
        private void rbSum_CheckedChanged(object sender, EventArgs e)
        {
            m_graphParameters.m_isSum = rbSum.Checked;
        }

        /// <summary>
        /// The index becomes a GraphVariants value through the item order set in Initialize.
        /// </summary>
        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_graphParameters.m_graphv = (GraphVariants)comboBoxType.SelectedIndex;
        }

        //Dispose

        private void DisposeComponents() {
            if ((components != null)) {
                components.Dispose();
            }
        }

        /// <summary>
        /// The components container is disposed only when disposing is true. The finally block runs
        /// base.Dispose even if that disposal throws.
        /// </summary>
        protected override void Dispose(Boolean disposing) {
            if (disposing) {
                try {
                    DisposeComponents();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        // InitializeComponent

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatisticsGraphics.DefaultParameters));
            this.buttonDraw = new System.Windows.Forms.Button();
            this.comboBoxInterval = new System.Windows.Forms.ComboBox();
            this.labelStep = new System.Windows.Forms.Label();
            this.dateTimePickerBegin = new System.Windows.Forms.DateTimePicker();
            this.labelBeginDate = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelType = new System.Windows.Forms.Label();
            this.chDaysTextBox = new System.Windows.Forms.TextBox();
            this.chDaysClearButton = new System.Windows.Forms.Button();
            this.chDaysAddButton = new System.Windows.Forms.Button();
            this.tvObjects = new System.Windows.Forms.TreeView();
            this.gbAgregationType = new System.Windows.Forms.GroupBox();
            this.rbSeparately = new System.Windows.Forms.RadioButton();
            this.rbSum = new System.Windows.Forms.RadioButton();
            this.gbObjects = new System.Windows.Forms.GroupBox();
            this.gbPeriodofInterest = new System.Windows.Forms.GroupBox();
            this.labelEndDate = new System.Windows.Forms.Label();
            this.gbChosenDays = new System.Windows.Forms.GroupBox();
            this.dateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxStep = new System.Windows.Forms.ComboBox();
            this.gbGraphic = new System.Windows.Forms.GroupBox();
            this.gbAgregationType.SuspendLayout();
            this.gbObjects.SuspendLayout();
            this.gbPeriodofInterest.SuspendLayout();
            this.gbChosenDays.SuspendLayout();
            this.gbGraphic.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.buttonDraw, "buttonDraw");
            this.buttonDraw.Name = "buttonDraw";
            this.buttonDraw.UseVisualStyleBackColor = true;
            this.buttonDraw.Click += new System.EventHandler(this.buttonDraw_Click);
            this.comboBoxInterval.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInterval, "comboBoxInterval");
            this.comboBoxInterval.Name = "comboBoxInterval";
            this.comboBoxInterval.SelectedIndexChanged += new System.EventHandler(this.comboBoxInterval_SelectedIndexChanged);
            resources.ApplyResources(this.labelStep, "labelStep");
            this.labelStep.Name = "labelStep";
            resources.ApplyResources(this.dateTimePickerBegin, "dateTimePickerBegin");
            this.dateTimePickerBegin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerBegin.Name = "dateTimePickerBegin";
            this.dateTimePickerBegin.ValueChanged += new System.EventHandler(this.dateTimePickerBegin_ValueChanged);
            this.dateTimePickerBegin.DropDown += new System.EventHandler(this.dateTimePickerBegin_DropDown);
            this.dateTimePickerBegin.CloseUp += new System.EventHandler(this.dateTimePickerBegin_CloseUp);
            resources.ApplyResources(this.labelBeginDate, "labelBeginDate");
            this.labelBeginDate.Name = "labelBeginDate";
            this.comboBoxType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            resources.ApplyResources(this.chDaysTextBox, "chDaysTextBox");
            this.chDaysTextBox.Name = "chDaysTextBox";
            this.chDaysTextBox.ReadOnly = true;
            resources.ApplyResources(this.chDaysClearButton, "chDaysClearButton");
            this.chDaysClearButton.Name = "chDaysClearButton";
            this.chDaysClearButton.UseVisualStyleBackColor = true;
            this.chDaysClearButton.Click += new System.EventHandler(this.chDaysClearButton_Click);
            resources.ApplyResources(this.chDaysAddButton, "chDaysAddButton");
            this.chDaysAddButton.Name = "chDaysAddButton";
            this.chDaysAddButton.UseVisualStyleBackColor = true;
            this.chDaysAddButton.Click += new System.EventHandler(this.chDaysAddButton_Click);
            this.tvObjects.CheckBoxes = true;
            resources.ApplyResources(this.tvObjects, "tvObjects");
            this.tvObjects.Name = "tvObjects";
            this.tvObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterCheck);
            this.gbAgregationType.Controls.Add(this.rbSeparately);
            this.gbAgregationType.Controls.Add(this.rbSum);
            resources.ApplyResources(this.gbAgregationType, "gbAgregationType");
            this.gbAgregationType.Name = "gbAgregationType";
            this.gbAgregationType.TabStop = false;
            resources.ApplyResources(this.rbSeparately, "rbSeparately");
            this.rbSeparately.Name = "rbSeparately";
            this.rbSeparately.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.rbSum, "rbSum");
            this.rbSum.Checked = true;
            this.rbSum.Name = "rbSum";
            this.rbSum.TabStop = true;
            this.rbSum.UseVisualStyleBackColor = true;
            this.rbSum.CheckedChanged += new System.EventHandler(this.rbSum_CheckedChanged);
            this.gbObjects.Controls.Add(this.tvObjects);
            resources.ApplyResources(this.gbObjects, "gbObjects");
            this.gbObjects.Name = "gbObjects";
            this.gbObjects.TabStop = false;
            this.gbPeriodofInterest.Controls.Add(this.labelEndDate);
            this.gbPeriodofInterest.Controls.Add(this.gbChosenDays);
            this.gbPeriodofInterest.Controls.Add(this.dateTimePickerEnd);
            this.gbPeriodofInterest.Controls.Add(this.labelBeginDate);
            this.gbPeriodofInterest.Controls.Add(this.dateTimePickerBegin);
            this.gbPeriodofInterest.Controls.Add(this.label1);
            this.gbPeriodofInterest.Controls.Add(this.labelStep);
            this.gbPeriodofInterest.Controls.Add(this.comboBoxStep);
            this.gbPeriodofInterest.Controls.Add(this.comboBoxInterval);
            resources.ApplyResources(this.gbPeriodofInterest, "gbPeriodofInterest");
            this.gbPeriodofInterest.Name = "gbPeriodofInterest";
            this.gbPeriodofInterest.TabStop = false;
            resources.ApplyResources(this.labelEndDate, "labelEndDate");
            this.labelEndDate.Name = "labelEndDate";
            this.gbChosenDays.Controls.Add(this.chDaysTextBox);
            this.gbChosenDays.Controls.Add(this.chDaysClearButton);
            this.gbChosenDays.Controls.Add(this.chDaysAddButton);
            resources.ApplyResources(this.gbChosenDays, "gbChosenDays");
            this.gbChosenDays.Name = "gbChosenDays";
            this.gbChosenDays.TabStop = false;
            resources.ApplyResources(this.dateTimePickerEnd, "dateTimePickerEnd");
            this.dateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerEnd.Name = "dateTimePickerEnd";
            this.dateTimePickerEnd.ValueChanged += new System.EventHandler(this.dateTimePickerEnd_ValueChanged);
            this.dateTimePickerEnd.DropDown += new System.EventHandler(this.dateTimePickerEnd_DropDown);
            this.dateTimePickerEnd.CloseUp += new System.EventHandler(this.dateTimePickerEnd_CloseUp);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.comboBoxStep.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStep, "comboBoxStep");
            this.comboBoxStep.Name = "comboBoxStep";
            this.comboBoxStep.SelectedIndexChanged += new System.EventHandler(this.comboBoxStep_SelectedIndexChanged);
            this.gbGraphic.Controls.Add(this.labelType);
            this.gbGraphic.Controls.Add(this.gbAgregationType);
            this.gbGraphic.Controls.Add(this.comboBoxType);
            this.gbGraphic.Controls.Add(this.gbPeriodofInterest);
            resources.ApplyResources(this.gbGraphic, "gbGraphic");
            this.gbGraphic.Name = "gbGraphic";
            this.gbGraphic.TabStop = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbGraphic);
            this.Controls.Add(this.gbObjects);
            this.Controls.Add(this.buttonDraw);
            this.Name = "DefaultParameters";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.DefaultParameters_Load);
            this.Shown += new System.EventHandler(this.DefaultParameters_Shown);
            this.VisibleChanged += new System.EventHandler(this.DefaultParameters_VisibleChanged);
            this.gbAgregationType.ResumeLayout(false);
            this.gbAgregationType.PerformLayout();
            this.gbObjects.ResumeLayout(false);
            this.gbPeriodofInterest.ResumeLayout(false);
            this.gbPeriodofInterest.PerformLayout();
            this.gbChosenDays.ResumeLayout(false);
            this.gbChosenDays.PerformLayout();
            this.gbGraphic.ResumeLayout(false);
            this.gbGraphic.PerformLayout();
            this.ResumeLayout(false);

        }

       

        private void DefaultParameters_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Connects to data access before DecorateGUI, whose FillTreeView asks GuiHelper for all
        /// tags. On an ApplicationException the message is shown and logged; any other exception is
        /// only logged. Either way the form closes.
        /// </summary>
        private void DefaultParameters_Shown(object sender, EventArgs e)
        {
            try
            {                
                GuiHelper.EstablishConnectionToDataAccess();
                
                DecorateGUI();
            }
            catch (ApplicationException appEx)
            {
                MessageBox.Show(appEx.Message,
                               ResourcesDepository.GetString("Error"),
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Error);
                Log.UpdateDevLog("Error in DefaultParameters_Shown: " + appEx);                
                Close();
            }
            catch (Exception exc)
            {
                Log.UpdateDevLog("Error in DefaultParameters_Shown: " + exc);
                Close();
            }            
        }
    }
}
