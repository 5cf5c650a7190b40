/*
 * A Windows Forms window where the user builds one or more people-count queries and shows them on
 * a ZedGraph chart and in a grid. The user picks tags in a checkbox tree and picks year, month,
 * day, weekday, hour and height filters in pop-up TimeInterval forms, along with axis and
 * aggregation choices. Stored queries live in m_queries at the same indexes as the
 * variantsComboBox items, and m_queriesCount tracks how many there are. Any settings change clears
 * the selected query's m_isExecute flag, so execute and remove rerun only stale queries.
 * ExecuteQuery fills each query's Output through the data-access object, and VisualizeResults then
 * turns every query's Output into curves and table rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PeopleCounterFunctions;
using StatisticsGraphicsBusiness;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace StatisticsGraphics
{
	public partial class QueryForm : Form
	{   
		/// <summary>
		/// The selection form currently open for this query form. The update callbacks clear it
		/// when they run, and FormClosing closes it if it is still set.
		/// </summary>
		public TimeInterval m_tiForm;
		/// <summary>
		/// Tags checked in tvObjects, read again from the tree after every check change.
		/// </summary>
		public List<string> m_selectedTags;
		
		public bool m_isLabels;                             //выводить или не выводить labels
		public bool m_IsLine;                               //рисуется с помощью линии или с помощью бара
		public double m_offset;                   //offset точки по y  во избежании наложения
		
		/// <summary>
		/// Set by ExecuteQuery to the graph variant of the query it ran last.
		/// </summary>
		public GraphVariants m_lastGraphv;
		
		/// <summary>
		/// Mirrors rbSum.Checked through rbSum_CheckedChanged.
		/// </summary>
		public bool m_isSum;
		
		/// <summary>
		/// Every tag known to the data source, loaded in QueryForm_Shown and used to rebuild the
		/// tree.
		/// </summary>
		public List<string> m_allTags;
		
		public ValueType m_start;                                               //выбранный интервал времени текущей формы
		public ValueType m_finish;
		
		public ValueType m_curStart;                                            //тек интервал ,в котором была сделана выборка
		public ValueType m_curFinish;
		public GraphVariants m_graphv;
		
		public axisXType m_x;
		public axisYType m_y;
		
		/// <summary>
		/// Year values, paired by index with the bool flags in m_yearsCheck; yearsToText reads both
		/// lists at the same position.
		/// </summary>
		public ArrayList m_years;
		public ArrayList m_yearsCheck;
		/// <summary>
		/// The month, day, weekday, hour and height lists hold boxed ints, 1 for chosen and 0 for
		/// not chosen, one slot per item. Slot i stands for month, day or weekday i+1 and for hour
		/// i.
		/// </summary>
		public ArrayList m_months;
		public ArrayList m_days;
		public ArrayList m_dows;
		public ArrayList m_hours;
		public ArrayList m_heights;
		
		/// <summary>
		/// Starts at 1, goes up in addButton_Click and down in Delete. At 1, results are drawn as
		/// returned; above 1, they are spread over common slots and all labels are used.
		/// </summary>
		public int m_queriesCount;
		/// <summary>
		/// QueryParameters objects at the same indexes as variantsComboBox.Items.
		/// </summary>
		public ArrayList m_queries;
		private GuiHelper guiHelper;
		private ComboBox typeComboBox;
		private ToolStripMenuItem editToolStripMenuItem1;
		private Button removeButton;
		private SaveFileDialog saveFileDialogGraphics;
		private ContextMenuStrip changeNameContextMenuStrip;
		private ToolStripMenuItem changeQueryDescriptionToolStripMenuItem;
		private GroupBox gbUsedStatistics;
		private GroupBox gbObjects;
		private TreeView tvObjects;
		private GroupBox gbAgregationType;
		private RadioButton rbSeparately;
		private RadioButton rbSum;
		private TabControl tcQuery;
		private TabPage tpGraph;
        public ZedGraphControl zedGraphControlStatistics;
        private TabPage tpTable;
        private DataGridView dgvTable;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveDataToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem fontSettingsToolStripMenuItem;
		private ToolStripMenuItem copydataToolStripMenuItem;
		private ToolStripMenuItem copyImageToolStripMenuItem;
		private Button heightsButton;
		private Label heightsLabel;
		private TextBox heightsTextBox;
		private Label typeLabel;
		private SplitContainer splitContainer1;
		private TextBox yearsTextBox;
		private GroupBox axisXGroupBox;
		private RadioButton yearRadioButton;
		private RadioButton monthRadioButton;
		private RadioButton quarterRadioButton;
		private GroupBox axisYGroupBox;
		private RadioButton maxRadioButton;
		private RadioButton minRadioButton;
		private RadioButton sumRadioButton;
		private RadioButton averageRadioButton;
		private RadioButton dowRadioButton;
		private RadioButton hourRadioButton;
		private RadioButton dayRadioButton;
		private Button panelButton;
		private Label monthsLabel;
		private TextBox monthsTextBox;
		private Button yearsButton;
		private Label dowsLabel;
		private TextBox dowsTextBox;
		private Label daysLabel;
		private TextBox daysTextBox;
		private Button hoursButton;
		private Label hoursLabel;
		private TextBox hoursTextBox;
		private Button dowsButton;
		private Button daysButton;
		private Button monthsButton;
		private Button addButton;
		private Button executeButton;
		public Button timeIntervalButton;
		private ComboBox variantsComboBox;
		private Label yearsLabel;
		private System.ComponentModel.IContainer components;

		#region checkers

		/// <summary>
		/// Returns false as soon as a node below rootNode is checked. A node with no children gives
		/// true.
		/// </summary>
		private bool isAllNodesUnchecked(TreeNode rootNode)
		{
			bool allUnchecked = true;
			foreach (TreeNode node in rootNode.Nodes)
			{
				if (node.Checked)
				{
					allUnchecked = false;
					break;
				}
				// Searches the child's own subtree before moving to the next sibling, so the first
				// checked node at any depth stops the walk.
				allUnchecked = isAllNodesUnchecked(node);
				if (!allUnchecked)
					break;
			}
			return allUnchecked;
		}

		#endregion

		#region show labels or not
        public void contextMenuStrip_Opened(object sender, EventArgs e)
        {
            // Raised each time the graph's context menu opens; Program.LocalizeContextMenu gets
            // the sender and the graph control.
            Program.LocalizeContextMenu(sender, e, zedGraphControlStatistics);
        }

        public void ShowLabels(object sender, EventArgs e)
        {
            // m_isLabels is passed by ref so the helper can flip it; m_IsLine and m_offset tell it
            // how the current curves are drawn.
            Program.ToggleValueLabels(sender, e, zedGraphControlStatistics, ref m_isLabels, m_IsLine, m_offset);
        }

        /// <summary>
        /// The menu item's Checked was set from m_IsLine when the menu was built and is not toggled
        /// by the click, so negating it flips between bars and lines.
        /// </summary>
        public void ShowLines(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            if (menuItem != null)
            {
                m_IsLine = !menuItem.Checked;
                // Bars and lines are different curve types, so every curve is built again rather
                // than restyled.
                VisualizeResults(zedGraphControlStatistics.GraphPane);
                zedGraphControlStatistics.Refresh();
                Invalidate();
            }
        }

        /// <summary>
        /// ZedGraph calls this each time it builds its context menu, so the two check marks always
        /// match the current m_IsLine and m_isLabels.
        /// </summary>
        public void MyContextMenuBuilder(ZedGraphControl control, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            ToolStripMenuItem _copyImage = null,
                              lines = null, 
                              labels = null;

            _copyImage = new ToolStripMenuItem();
            _copyImage.Name = "_copyImage";
            _copyImage.Tag = "_copyImage";
            _copyImage.Text = MyResources.GetString("CopyImage");
            _copyImage.Click += CopyImage;

            lines = new ToolStripMenuItem();
            lines.Name = "labels";
            lines.Tag = "labels";
            lines.Text = MyResources.GetString("LineText");
            lines.Checked = m_IsLine;
            lines.Click += ShowLines;

            labels = new ToolStripMenuItem();
            labels.Name = "labels";
            labels.Tag = "labels";
            labels.Text = MyResources.GetString("LabelsText");
            labels.Checked = m_isLabels;
            labels.Click += ShowLabels;

            menuStrip.Items.Add(_copyImage);
            menuStrip.Items.Add(lines);
            menuStrip.Items.Add(labels);
        }
		#endregion
		#region initialization
		//конструктор
		public QueryForm()
		{
			// Must come first: the lines below use zedGraphControlStatistics and rbSum, which
			// InitializeComponent creates.
			InitializeComponent();
			m_selectedTags = new List<string>();
			m_isSum = true;
			m_offset = 1;				                                     //смещение между labels
			
			m_queriesCount = 1;
			m_IsLine = false;
			m_isLabels = true;
			
			// The DateTime values are boxed into ValueType fields.
			m_start = new DateTime();
			m_finish = new DateTime();
			
			m_curStart = new DateTime();
			m_curFinish = new DateTime();
			
			m_years = new ArrayList();
			m_yearsCheck = new ArrayList();
			m_queries = new ArrayList();
			// These numbers are initial capacities only, and the lists start with zero elements.
			// The update callbacks assign by index, so the lists must already hold enough slots
			// when a selection form reports back.
			m_months = new ArrayList(12);
			m_days = new ArrayList(31);
			m_dows = new ArrayList(7);
			m_hours = new ArrayList(24);
			m_heights = new ArrayList(27);
			
			// Adds this form's copy-image, line and label items to every graph context menu.
			zedGraphControlStatistics.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(MyContextMenuBuilder);
			zedGraphControlStatistics.ContextMenuStrip.Opened += new EventHandler(contextMenuStrip_Opened);
		    
            zedGraphControlStatistics.IsShowPointValues = true;
            zedGraphControlStatistics.IsEnableWheelZoom = false;
		    
            // Makes the radio button agree with the m_isSum default set above.
            rbSum.Checked = m_isSum;
       
		}
		#endregion
		#region window resize event
		/// <summary>
		/// Disposes the designer container and, through it, the components registered with it, such
		/// as changeNameContextMenuStrip.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every control and wires every event handler this form uses; layout is suspended
		/// while controls are added and resumed at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryForm));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panelButton = new System.Windows.Forms.Button();
			this.axisYGroupBox = new System.Windows.Forms.GroupBox();
			this.maxRadioButton = new System.Windows.Forms.RadioButton();
			this.minRadioButton = new System.Windows.Forms.RadioButton();
			this.sumRadioButton = new System.Windows.Forms.RadioButton();
			this.averageRadioButton = new System.Windows.Forms.RadioButton();
			this.gbObjects = new System.Windows.Forms.GroupBox();
			this.tvObjects = new System.Windows.Forms.TreeView();
			this.variantsComboBox = new System.Windows.Forms.ComboBox();
			this.changeNameContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.changeQueryDescriptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gbAgregationType = new System.Windows.Forms.GroupBox();
			this.rbSeparately = new System.Windows.Forms.RadioButton();
			this.rbSum = new System.Windows.Forms.RadioButton();
			this.executeButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.typeLabel = new System.Windows.Forms.Label();
			this.removeButton = new System.Windows.Forms.Button();
			this.typeComboBox = new System.Windows.Forms.ComboBox();
			this.gbUsedStatistics = new System.Windows.Forms.GroupBox();
			this.heightsButton = new System.Windows.Forms.Button();
			this.heightsLabel = new System.Windows.Forms.Label();
			this.heightsTextBox = new System.Windows.Forms.TextBox();
			this.timeIntervalButton = new System.Windows.Forms.Button();
			this.yearsLabel = new System.Windows.Forms.Label();
			this.monthsTextBox = new System.Windows.Forms.TextBox();
			this.daysTextBox = new System.Windows.Forms.TextBox();
			this.yearsTextBox = new System.Windows.Forms.TextBox();
			this.hoursButton = new System.Windows.Forms.Button();
			this.daysLabel = new System.Windows.Forms.Label();
			this.monthsLabel = new System.Windows.Forms.Label();
			this.hoursLabel = new System.Windows.Forms.Label();
			this.dowsTextBox = new System.Windows.Forms.TextBox();
			this.dowsLabel = new System.Windows.Forms.Label();
			this.hoursTextBox = new System.Windows.Forms.TextBox();
			this.yearsButton = new System.Windows.Forms.Button();
			this.dowsButton = new System.Windows.Forms.Button();
			this.monthsButton = new System.Windows.Forms.Button();
			this.daysButton = new System.Windows.Forms.Button();
			this.axisXGroupBox = new System.Windows.Forms.GroupBox();
			this.dowRadioButton = new System.Windows.Forms.RadioButton();
			this.hourRadioButton = new System.Windows.Forms.RadioButton();
			this.dayRadioButton = new System.Windows.Forms.RadioButton();
			this.monthRadioButton = new System.Windows.Forms.RadioButton();
			this.quarterRadioButton = new System.Windows.Forms.RadioButton();
			this.yearRadioButton = new System.Windows.Forms.RadioButton();
			this.tcQuery = new System.Windows.Forms.TabControl();
			this.tpGraph = new System.Windows.Forms.TabPage();
			this.zedGraphControlStatistics = new ZedGraph.ZedGraphControl();
			this.tpTable = new System.Windows.Forms.TabPage();
			this.dgvTable = new System.Windows.Forms.DataGridView();
			this.editToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialogGraphics = new System.Windows.Forms.SaveFileDialog();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copydataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fontSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.axisYGroupBox.SuspendLayout();
			this.gbObjects.SuspendLayout();
			this.changeNameContextMenuStrip.SuspendLayout();
			this.gbAgregationType.SuspendLayout();
			this.gbUsedStatistics.SuspendLayout();
			this.axisXGroupBox.SuspendLayout();
			this.tcQuery.SuspendLayout();
			this.tpGraph.SuspendLayout();
			this.tpTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvTable)).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			this.splitContainer1.Panel1.Controls.Add(this.panelButton);
			this.splitContainer1.Panel1.Controls.Add(this.axisYGroupBox);
			this.splitContainer1.Panel1.Controls.Add(this.gbObjects);
			this.splitContainer1.Panel1.Controls.Add(this.variantsComboBox);
			this.splitContainer1.Panel1.Controls.Add(this.gbAgregationType);
			this.splitContainer1.Panel1.Controls.Add(this.executeButton);
			this.splitContainer1.Panel1.Controls.Add(this.addButton);
			this.splitContainer1.Panel1.Controls.Add(this.typeLabel);
			this.splitContainer1.Panel1.Controls.Add(this.removeButton);
			this.splitContainer1.Panel1.Controls.Add(this.typeComboBox);
			this.splitContainer1.Panel1.Controls.Add(this.gbUsedStatistics);
			this.splitContainer1.Panel1.Controls.Add(this.axisXGroupBox);
			// 
			// splitContainer1.Panel2
			this.splitContainer1.Panel2.Controls.Add(this.tcQuery);
			// 
			// panelButton
			this.panelButton.BackColor = System.Drawing.Color.DarkGray;
			resources.ApplyResources(this.panelButton, "panelButton");
			this.panelButton.FlatAppearance.BorderSize = 0;
			this.panelButton.Name = "panelButton";
			this.panelButton.UseVisualStyleBackColor = false;
			this.panelButton.Click += new System.EventHandler(this.panelButton_Click);
			// 
			// axisYGroupBox
			this.axisYGroupBox.Controls.Add(this.maxRadioButton);
			this.axisYGroupBox.Controls.Add(this.minRadioButton);
			this.axisYGroupBox.Controls.Add(this.sumRadioButton);
			this.axisYGroupBox.Controls.Add(this.averageRadioButton);
			resources.ApplyResources(this.axisYGroupBox, "axisYGroupBox");
			this.axisYGroupBox.Name = "axisYGroupBox";
			this.axisYGroupBox.TabStop = false;
			this.axisYGroupBox.Enter += new System.EventHandler(this.axisYGroupBox_Enter);
			// 
			// maxRadioButton
			resources.ApplyResources(this.maxRadioButton, "maxRadioButton");
			this.maxRadioButton.Name = "maxRadioButton";
			this.maxRadioButton.UseVisualStyleBackColor = true;
			this.maxRadioButton.CheckedChanged += new System.EventHandler(this.maxRadioButton_CheckedChanged);
			// 
			// minRadioButton
			resources.ApplyResources(this.minRadioButton, "minRadioButton");
			this.minRadioButton.Name = "minRadioButton";
			this.minRadioButton.UseVisualStyleBackColor = true;
			this.minRadioButton.CheckedChanged += new System.EventHandler(this.minRadioButton_CheckedChanged);
			// 
			// sumRadioButton
			resources.ApplyResources(this.sumRadioButton, "sumRadioButton");
			this.sumRadioButton.Name = "sumRadioButton";
			this.sumRadioButton.UseVisualStyleBackColor = true;
			this.sumRadioButton.CheckedChanged += new System.EventHandler(this.sumRadioButton_CheckedChanged);
			// 
			// averageRadioButton
			resources.ApplyResources(this.averageRadioButton, "averageRadioButton");
			this.averageRadioButton.Checked = true;
			this.averageRadioButton.Name = "averageRadioButton";
			this.averageRadioButton.TabStop = true;
			this.averageRadioButton.UseVisualStyleBackColor = true;
			this.averageRadioButton.CheckedChanged += new System.EventHandler(this.averageRadioButton_CheckedChanged);
			// 
			// gbObjects
			this.gbObjects.Controls.Add(this.tvObjects);
			resources.ApplyResources(this.gbObjects, "gbObjects");
			this.gbObjects.Name = "gbObjects";
			this.gbObjects.TabStop = false;
			// 
			// tvObjects
			this.tvObjects.CheckBoxes = true;
			resources.ApplyResources(this.tvObjects, "tvObjects");
			this.tvObjects.Name = "tvObjects";
			this.tvObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterCheck);
			// 
			// variantsComboBox
			this.variantsComboBox.ContextMenuStrip = this.changeNameContextMenuStrip;
			resources.ApplyResources(this.variantsComboBox, "variantsComboBox");
			this.variantsComboBox.FormattingEnabled = true;
			this.variantsComboBox.Name = "variantsComboBox";
			this.variantsComboBox.SelectionChangeCommitted += new System.EventHandler(this.variantsComboBox_SelectionChangeCommitted);
			this.variantsComboBox.SelectedIndexChanged += new System.EventHandler(this.variantsComboBox_SelectedIndexChanged);
			this.variantsComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.typeComboBox_KeyPress);
			this.variantsComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.typeComboBox_KeyDown);
			// 
			// changeNameContextMenuStrip
			this.changeNameContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.changeQueryDescriptionToolStripMenuItem});
			this.changeNameContextMenuStrip.Name = "changeNameContextMenuStrip";
			resources.ApplyResources(this.changeNameContextMenuStrip, "changeNameContextMenuStrip");
			// 
			// changeQueryDescriptionToolStripMenuItem
			this.changeQueryDescriptionToolStripMenuItem.Name = "changeQueryDescriptionToolStripMenuItem";
			resources.ApplyResources(this.changeQueryDescriptionToolStripMenuItem, "changeQueryDescriptionToolStripMenuItem");
			this.changeQueryDescriptionToolStripMenuItem.Click += new System.EventHandler(this.changeQueryDescriptionToolStripMenuItem_Click);
			// 
			// gbAgregationType
			this.gbAgregationType.Controls.Add(this.rbSeparately);
			this.gbAgregationType.Controls.Add(this.rbSum);
			resources.ApplyResources(this.gbAgregationType, "gbAgregationType");
			this.gbAgregationType.Name = "gbAgregationType";
			this.gbAgregationType.TabStop = false;
			// 
			// rbSeparately
			resources.ApplyResources(this.rbSeparately, "rbSeparately");
			this.rbSeparately.Name = "rbSeparately";
			this.rbSeparately.UseVisualStyleBackColor = true;
			// 
			// rbSum
			resources.ApplyResources(this.rbSum, "rbSum");
			this.rbSum.Checked = true;
			this.rbSum.Name = "rbSum";
			this.rbSum.TabStop = true;
			this.rbSum.UseVisualStyleBackColor = true;
			this.rbSum.CheckedChanged += new System.EventHandler(this.rbSum_CheckedChanged);
			// 
			// executeButton
			resources.ApplyResources(this.executeButton, "executeButton");
			this.executeButton.Name = "executeButton";
			this.executeButton.UseVisualStyleBackColor = true;
			this.executeButton.Click += new System.EventHandler(this.executeButton_Click);
			// 
			// addButton
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// typeLabel
			resources.ApplyResources(this.typeLabel, "typeLabel");
			this.typeLabel.Name = "typeLabel";
			// 
			// removeButton
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// typeComboBox
			this.typeComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.typeComboBox, "typeComboBox");
			this.typeComboBox.Name = "typeComboBox";
			this.typeComboBox.SelectedIndexChanged += new System.EventHandler(this.typeComboBox_SelectedIndexChanged);
			this.typeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.typeComboBox_KeyPress);
			this.typeComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.typeComboBox_KeyDown);
			// 
			// gbUsedStatistics
			this.gbUsedStatistics.Controls.Add(this.heightsButton);
			this.gbUsedStatistics.Controls.Add(this.heightsLabel);
			this.gbUsedStatistics.Controls.Add(this.heightsTextBox);
			this.gbUsedStatistics.Controls.Add(this.timeIntervalButton);
			this.gbUsedStatistics.Controls.Add(this.yearsLabel);
			this.gbUsedStatistics.Controls.Add(this.monthsTextBox);
			this.gbUsedStatistics.Controls.Add(this.daysTextBox);
			this.gbUsedStatistics.Controls.Add(this.yearsTextBox);
			this.gbUsedStatistics.Controls.Add(this.hoursButton);
			this.gbUsedStatistics.Controls.Add(this.daysLabel);
			this.gbUsedStatistics.Controls.Add(this.monthsLabel);
			this.gbUsedStatistics.Controls.Add(this.hoursLabel);
			this.gbUsedStatistics.Controls.Add(this.dowsTextBox);
			this.gbUsedStatistics.Controls.Add(this.dowsLabel);
			this.gbUsedStatistics.Controls.Add(this.hoursTextBox);
			this.gbUsedStatistics.Controls.Add(this.yearsButton);
			this.gbUsedStatistics.Controls.Add(this.dowsButton);
			this.gbUsedStatistics.Controls.Add(this.monthsButton);
			this.gbUsedStatistics.Controls.Add(this.daysButton);
			resources.ApplyResources(this.gbUsedStatistics, "gbUsedStatistics");
			this.gbUsedStatistics.Name = "gbUsedStatistics";
			this.gbUsedStatistics.TabStop = false;
			// 
			// heightsButton
			resources.ApplyResources(this.heightsButton, "heightsButton");
			this.heightsButton.Name = "heightsButton";
			this.heightsButton.UseVisualStyleBackColor = true;
			this.heightsButton.Click += new System.EventHandler(this.heightsButton_Click);
			// 
			// heightsLabel
			resources.ApplyResources(this.heightsLabel, "heightsLabel");
			this.heightsLabel.Name = "heightsLabel";
			// 
			// heightsTextBox
			resources.ApplyResources(this.heightsTextBox, "heightsTextBox");
			this.heightsTextBox.Name = "heightsTextBox";
			this.heightsTextBox.ReadOnly = true;
			// 
			// timeIntervalButton
			this.timeIntervalButton.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.timeIntervalButton, "timeIntervalButton");
			this.timeIntervalButton.Name = "timeIntervalButton";
			this.timeIntervalButton.UseVisualStyleBackColor = true;
			this.timeIntervalButton.Click += new System.EventHandler(this.timeIntervalButton_Click);
			// 
			// yearsLabel
			resources.ApplyResources(this.yearsLabel, "yearsLabel");
			this.yearsLabel.Name = "yearsLabel";
			// 
			// monthsTextBox
			resources.ApplyResources(this.monthsTextBox, "monthsTextBox");
			this.monthsTextBox.Name = "monthsTextBox";
			this.monthsTextBox.ReadOnly = true;
			// 
			// daysTextBox
			resources.ApplyResources(this.daysTextBox, "daysTextBox");
			this.daysTextBox.Name = "daysTextBox";
			this.daysTextBox.ReadOnly = true;
			// 
			// yearsTextBox
			resources.ApplyResources(this.yearsTextBox, "yearsTextBox");
			this.yearsTextBox.Name = "yearsTextBox";
			this.yearsTextBox.ReadOnly = true;
			// 
			// hoursButton
			resources.ApplyResources(this.hoursButton, "hoursButton");
			this.hoursButton.Name = "hoursButton";
			this.hoursButton.UseVisualStyleBackColor = true;
			this.hoursButton.Click += new System.EventHandler(this.hoursButton_Click);
			// 
			// daysLabel
			resources.ApplyResources(this.daysLabel, "daysLabel");
			this.daysLabel.Name = "daysLabel";
			// 
			// monthsLabel
			resources.ApplyResources(this.monthsLabel, "monthsLabel");
			this.monthsLabel.Name = "monthsLabel";
			// 
			// hoursLabel
			resources.ApplyResources(this.hoursLabel, "hoursLabel");
			this.hoursLabel.Name = "hoursLabel";
			// 
			// dowsTextBox
			resources.ApplyResources(this.dowsTextBox, "dowsTextBox");
			this.dowsTextBox.Name = "dowsTextBox";
			this.dowsTextBox.ReadOnly = true;
			// 
			// dowsLabel
			resources.ApplyResources(this.dowsLabel, "dowsLabel");
			this.dowsLabel.Name = "dowsLabel";
			// 
			// hoursTextBox
			resources.ApplyResources(this.hoursTextBox, "hoursTextBox");
			this.hoursTextBox.Name = "hoursTextBox";
			this.hoursTextBox.ReadOnly = true;
			// 
			// yearsButton
			resources.ApplyResources(this.yearsButton, "yearsButton");
			this.yearsButton.Name = "yearsButton";
			this.yearsButton.UseVisualStyleBackColor = true;
			this.yearsButton.Click += new System.EventHandler(this.yearsButton_Click);
			// 
			// dowsButton
			resources.ApplyResources(this.dowsButton, "dowsButton");
			this.dowsButton.Name = "dowsButton";
			this.dowsButton.UseVisualStyleBackColor = true;
			this.dowsButton.Click += new System.EventHandler(this.dowsButton_Click);
			// 
			// monthsButton
			resources.ApplyResources(this.monthsButton, "monthsButton");
			this.monthsButton.Name = "monthsButton";
			this.monthsButton.UseVisualStyleBackColor = true;
			this.monthsButton.Click += new System.EventHandler(this.monthsButton_Click);
			// 
			// daysButton
			resources.ApplyResources(this.daysButton, "daysButton");
			this.daysButton.Name = "daysButton";
			this.daysButton.UseVisualStyleBackColor = true;
			this.daysButton.Click += new System.EventHandler(this.daysButton_Click);
			// 
			// axisXGroupBox
			this.axisXGroupBox.Controls.Add(this.dowRadioButton);
			this.axisXGroupBox.Controls.Add(this.hourRadioButton);
			this.axisXGroupBox.Controls.Add(this.dayRadioButton);
			this.axisXGroupBox.Controls.Add(this.monthRadioButton);
			this.axisXGroupBox.Controls.Add(this.quarterRadioButton);
			this.axisXGroupBox.Controls.Add(this.yearRadioButton);
			resources.ApplyResources(this.axisXGroupBox, "axisXGroupBox");
			this.axisXGroupBox.Name = "axisXGroupBox";
			this.axisXGroupBox.TabStop = false;
			// 
			// dowRadioButton
			resources.ApplyResources(this.dowRadioButton, "dowRadioButton");
			this.dowRadioButton.Name = "dowRadioButton";
			this.dowRadioButton.UseVisualStyleBackColor = true;
			this.dowRadioButton.CheckedChanged += new System.EventHandler(this.dowRadioButton_CheckedChanged);
			// 
			// hourRadioButton
			resources.ApplyResources(this.hourRadioButton, "hourRadioButton");
			this.hourRadioButton.Name = "hourRadioButton";
			this.hourRadioButton.UseVisualStyleBackColor = true;
			this.hourRadioButton.CheckedChanged += new System.EventHandler(this.hourRadioButton_CheckedChanged);
			// 
			// dayRadioButton
			resources.ApplyResources(this.dayRadioButton, "dayRadioButton");
			this.dayRadioButton.Checked = true;
			this.dayRadioButton.Name = "dayRadioButton";
			this.dayRadioButton.TabStop = true;
			this.dayRadioButton.UseVisualStyleBackColor = true;
			this.dayRadioButton.CheckedChanged += new System.EventHandler(this.dayRadioButton_CheckedChanged);
			// 
			// monthRadioButton
			resources.ApplyResources(this.monthRadioButton, "monthRadioButton");
			this.monthRadioButton.Name = "monthRadioButton";
			this.monthRadioButton.UseVisualStyleBackColor = true;
			this.monthRadioButton.CheckedChanged += new System.EventHandler(this.monthRadioButton_CheckedChanged);
			// 
			// quarterRadioButton
			resources.ApplyResources(this.quarterRadioButton, "quarterRadioButton");
			this.quarterRadioButton.Name = "quarterRadioButton";
			this.quarterRadioButton.UseVisualStyleBackColor = true;
			this.quarterRadioButton.CheckedChanged += new System.EventHandler(this.quarterRadioButton_CheckedChanged);
			// 
			// yearRadioButton
			resources.ApplyResources(this.yearRadioButton, "yearRadioButton");
			this.yearRadioButton.Name = "yearRadioButton";
			this.yearRadioButton.TabStop = true;
			this.yearRadioButton.UseVisualStyleBackColor = true;
			this.yearRadioButton.CheckedChanged += new System.EventHandler(this.yearRadioButton_CheckedChanged);
			// 
			// tcQuery
			this.tcQuery.Controls.Add(this.tpGraph);
			this.tcQuery.Controls.Add(this.tpTable);
			resources.ApplyResources(this.tcQuery, "tcQuery");
			this.tcQuery.Name = "tcQuery";
			this.tcQuery.SelectedIndex = 0;
			// 
			// tpGraph
			this.tpGraph.Controls.Add(this.zedGraphControlStatistics);
			resources.ApplyResources(this.tpGraph, "tpGraph");
			this.tpGraph.Name = "tpGraph";
			this.tpGraph.UseVisualStyleBackColor = true;
			// 
			// zedGraphControlStatistics
			resources.ApplyResources(this.zedGraphControlStatistics, "zedGraphControlStatistics");
			this.zedGraphControlStatistics.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.zedGraphControlStatistics.Name = "zedGraphControlStatistics";
			this.zedGraphControlStatistics.ScrollGrace = 0D;
			this.zedGraphControlStatistics.ScrollMaxX = 0D;
			this.zedGraphControlStatistics.ScrollMaxY = 0D;
			this.zedGraphControlStatistics.ScrollMaxY2 = 0D;
			this.zedGraphControlStatistics.ScrollMinX = 0D;
			this.zedGraphControlStatistics.ScrollMinY = 0D;
			this.zedGraphControlStatistics.ScrollMinY2 = 0D;
			// 
			// tpTable
			this.tpTable.Controls.Add(this.dgvTable);
			resources.ApplyResources(this.tpTable, "tpTable");
			this.tpTable.Name = "tpTable";
			this.tpTable.UseVisualStyleBackColor = true;
			// 
			// dgvTable
			this.dgvTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dgvTable.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this.dgvTable, "dgvTable");
			this.dgvTable.Name = "dgvTable";
			this.dgvTable.ReadOnly = true;
			this.dgvTable.Paint += new System.Windows.Forms.PaintEventHandler(this.dgvTable_Paint);
			// 
			// editToolStripMenuItem1
			this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
			resources.ApplyResources(this.editToolStripMenuItem1, "editToolStripMenuItem1");
			// 
			// menuStrip1
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// fileToolStripMenuItem
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.saveDataToolStripMenuItem});
			this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.fileToolStripMenuItem.MergeIndex = 1;
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			// 
			// saveToolStripMenuItem
			this.saveToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.saveToolStripMenuItem.MergeIndex = 2;
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveImageToolStripMenuItem_Click);
			// 
			// saveDataToolStripMenuItem
			this.saveDataToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.saveDataToolStripMenuItem.MergeIndex = 2;
			this.saveDataToolStripMenuItem.Name = "saveDataToolStripMenuItem";
			resources.ApplyResources(this.saveDataToolStripMenuItem, "saveDataToolStripMenuItem");
			this.saveDataToolStripMenuItem.Click += new System.EventHandler(this.saveDataToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyImageToolStripMenuItem,
            this.copydataToolStripMenuItem,
            this.fontSettingsToolStripMenuItem});
			this.editToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.editToolStripMenuItem.MergeIndex = 1;
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
			// 
			// copyImageToolStripMenuItem
			this.copyImageToolStripMenuItem.Name = "copyImageToolStripMenuItem";
			resources.ApplyResources(this.copyImageToolStripMenuItem, "copyImageToolStripMenuItem");
			this.copyImageToolStripMenuItem.Click += new System.EventHandler(this.copyImageToolStripMenuItem_Click);
			// 
			// copydataToolStripMenuItem
			this.copydataToolStripMenuItem.Name = "copydataToolStripMenuItem";
			resources.ApplyResources(this.copydataToolStripMenuItem, "copydataToolStripMenuItem");
			this.copydataToolStripMenuItem.Click += new System.EventHandler(this.copydataToolStripMenuItem_Click);
			// 
			// fontSettingsToolStripMenuItem
			this.fontSettingsToolStripMenuItem.Name = "fontSettingsToolStripMenuItem";
			resources.ApplyResources(this.fontSettingsToolStripMenuItem, "fontSettingsToolStripMenuItem");
			this.fontSettingsToolStripMenuItem.Click += new System.EventHandler(this.fontSettingsToolStripMenuItem_Click);
			// 
			// QueryForm
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.splitContainer1);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Name = "QueryForm";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.QueryForm_Load);
			this.EnabledChanged += new System.EventHandler(this.QueryForm_EnabledChanged);
			this.Shown += new System.EventHandler(this.QueryForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryForm_FormClosing);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.axisYGroupBox.ResumeLayout(false);
			this.axisYGroupBox.PerformLayout();
			this.gbObjects.ResumeLayout(false);
			this.changeNameContextMenuStrip.ResumeLayout(false);
			this.gbAgregationType.ResumeLayout(false);
			this.gbAgregationType.PerformLayout();
			this.gbUsedStatistics.ResumeLayout(false);
			this.gbUsedStatistics.PerformLayout();
			this.axisXGroupBox.ResumeLayout(false);
			this.axisXGroupBox.PerformLayout();
			this.tcQuery.ResumeLayout(false);
			this.tpGraph.ResumeLayout(false);
			this.tpGraph.PerformLayout();
			this.tpTable.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvTable)).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Toggles the left panel. When it is collapsed to the button's width with "&gt;" shown, it
		/// opens to 280 pixels and shows "&lt;". In every other state it collapses to the button's
		/// width.
		/// </summary>
		private void panelButton_Click(object sender, EventArgs e)
		{
			if (splitContainer1.SplitterDistance == panelButton.Width && panelButton.Text == ">")
			{
				splitContainer1.SplitterDistance = 280;
				panelButton.Text = "<";
			}
			else
			{
				splitContainer1.SplitterDistance = panelButton.Width;
				panelButton.Text = ">";
			}
		}
		#endregion

		/// <summary>
		/// Both dates are filled by ref from the data source; the returned bool is the data-access
		/// result.
		/// </summary>
		public bool GetStartAndFinishDates(ref DateTime _start, ref DateTime _finish)
		{
			IDataAccess dataAccess = DataAccessFactory.Create();

			return dataAccess.GetTimeRangeOfStatistics(ref _start, ref _finish);
		}

		/// <summary>
		/// Left empty; connecting and loading tags happen in QueryForm_Shown.
		/// </summary>
		private void QueryForm_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// The same pattern is used by every filter button: mark the selected stored query stale,
		/// open a TimeInterval on this form's list with a callback, disable this form, and remember
		/// the pop-up in m_tiForm.
		/// </summary>
		private void yearsButton_Click(object sender, EventArgs e)
		{
			TimeInterval timeIntervalForm=null;
			QueryParameters q = null;

			// Without a selected query (index -1) there is nothing to mark.
			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}

			// Years are the only filter that passes both the values list and a separate flags
			// list.
			timeIntervalForm = new TimeInterval(m_years, m_yearsCheck, new UpdateYears(updateYearsChecked));
			timeIntervalForm.Text = MyResources.GetString("YearText");
			// This form stays disabled while the selection form is open; the pop-up gets a back
			// reference through m_form.
			Enabled = false;               
			
			timeIntervalForm.MdiParent = MdiParent;
			timeIntervalForm.m_form = this;
			timeIntervalForm.Show();
			// Kept so that closing this form also closes the pop-up.
			m_tiForm=timeIntervalForm;
		}

		private void daysButton_Click(object sender, EventArgs e)
		{
			TimeInterval timeIntervalForm=null;
			QueryParameters q = null;

			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}

			timeIntervalForm = new TimeInterval(m_days, new UpdateDays(updateDayChecked));
			timeIntervalForm.Text=MyResources.GetString("DayText");
			Enabled = false;               
			
			timeIntervalForm.MdiParent = MdiParent;
			timeIntervalForm.m_form = this;
			timeIntervalForm.Show();
			m_tiForm = timeIntervalForm;
		}

		private void monthsButton_Click(object sender, EventArgs e)
		{
			TimeInterval timeIntervalForm = null;
			QueryParameters q = null;

			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}

			timeIntervalForm = new TimeInterval(m_months, new UpdateMonths(updateMonthChecked));
			timeIntervalForm.Text = MyResources.GetString("MonthText");
			Enabled = false;               
			
			timeIntervalForm.MdiParent = MdiParent;
			timeIntervalForm.m_form = this;
			timeIntervalForm.Show();
			m_tiForm = timeIntervalForm;
		}

		/// <summary>
		/// Turns hour flags into text, merging runs of chosen hours into ranges. Example: hours 8,
		/// 9, 10 and 14 chosen (checkedCount 4). At 8 the next hour is chosen, so rangeStart
		/// becomes 8. At 11, which is not chosen, "08-00 - 11-00, " is written and rangeStart is
		/// reset. At 14, passed equals checkedCount, so intToHour(14) is added without a comma. No
		/// hour chosen gives ""; an empty list counts as all chosen.
		/// </summary>
		public string hoursToText(ArrayList _hours)
		{
			string text = "";

			bool allChecked = true;
			int checkedCount = 0;
			for (int i = 0; i < _hours.Count; ++i)
			{
				// Each slot must be a boxed int, or the cast throws.
				if ((int)_hours[i] == 0) allChecked = false;
				else ++checkedCount;
			}

			if (allChecked)
				text = MyResources.GetString("AllText");
			else
			{
				text = "";
				int passed = 0;
				int rangeStart = -1;
				for (int i = 0; i < _hours.Count; ++i)
				{
					if ((int)_hours[i] == 1)
					{
						++passed;

						// Within the last index, the range end is written as i+1: a run ending at
						// hour 23 prints "... - 24-00".
						if (i != _hours.Count - 1) //если не последний
						{
							// A run ends when it reaches the last chosen hour or when the next
							// slot is 0. Single hours are written here, but ranges are written
							// only when the loop reaches the 0 slot after them, or at the final
							// index.
							if (passed == checkedCount || (int)_hours[i + 1] == 0) // если последний в интервале
							{
								if (rangeStart == -1)//если это одиночный
								{
									if (passed == checkedCount) // если последний
										text += TimeInterval.intToHour(i);
									else
										text += TimeInterval.intToHour(i) + ", ";
								}
							}
							else
							{
								if (rangeStart == -1)
									rangeStart = i;
							}
						}
						else //последний
						{                                          
							if (rangeStart != -1)
								text = text + rangeStart.ToString("d2") + "-00" + " - " + (i + 1).ToString("d2") + "-00";
							else
								text = text + TimeInterval.intToHour(i);
						}
					}
					else
					{
						if (rangeStart != -1)
						{
							if (passed == checkedCount)
								text = text + rangeStart.ToString("d2") + "-00" + " - " + i.ToString("d2") + "-00";
							else
								text = text + rangeStart.ToString("d2") + "-00" + " - " + i.ToString("d2") + "-00" + ", ";
							// -1 means no open range, because 0 is a valid hour.
							rangeStart = -1;
						}
					}
				}
			}

			return text;
		}

		/// <summary>
		/// Copies the pop-up's flags into m_hours slot by slot, so m_hours needs at least as many
		/// slots as _hoursCheck.
		/// </summary>
		public void updateHourChecked(ArrayList _hoursCheck)
		{
			for (int i = 0; i < _hoursCheck.Count; ++i)
				m_hours[i] = _hoursCheck[i];

			hoursTextBox.Text = hoursToText(m_hours);
			m_tiForm = null;
		}

		public void updateHeightsChecked(ArrayList _heightsCheck)
		{
			for (int i = 0; i < _heightsCheck.Count; ++i)
				m_heights[i] = _heightsCheck[i];
			// Heights show a fixed marker instead of a range text.
			heightsTextBox.Text = "Chosen";
			m_tiForm = null;
		}
		
		/// <summary>
		/// Works like hoursToText, but weekdays are numbered from 1, so 0 marks "no open range" and
		/// range ends are inclusive. Example: slots 0, 1, 2 and 4 chosen gives intToWeek(1) + "-" +
		/// intToWeek(3) + ", " + intToWeek(5).
		/// </summary>
		public string dowsToText(ArrayList _dows)
		{
			string result = "";

			bool allChecked = true;
			int checkedCount = 0;
			for (int i = 0; i < _dows.Count; ++i)
			{
				if ((int)_dows[i] == 0)
					allChecked = false;
				else
					++checkedCount;
			}

			if (allChecked)
				return MyResources.GetString("AllText");

			int passed = 0;
			// Weekday numbers start at 1, so 0 cannot clash with a real range start.
			int rangeStart = 0;
			for (int i = 0; i < _dows.Count; ++i)
			{
				if ((int)_dows[i] == 1)
				{
					++passed;

					if (i != _dows.Count - 1) //если не последний
					{
						if (passed == checkedCount || (int)_dows[i + 1] == 0) // если последний в интервале
						{
							if (rangeStart == 0) //если это одиночный
							{
								if (passed == checkedCount)
									result += TimeInterval.intToWeek(i + 1);
								else
									result += TimeInterval.intToWeek(i + 1) + ", ";
							}
						}
						else if (rangeStart == 0)
						{
							rangeStart = i + 1;
						}
					}
					else //последний
					{
						if (rangeStart != 0)
							result += TimeInterval.intToWeek(rangeStart) + "-" + TimeInterval.intToWeek(i + 1);
						else
							result += TimeInterval.intToWeek(i + 1);
					}
				}
				else if (rangeStart != 0)
				{
					if (passed == checkedCount)
						result += TimeInterval.intToWeek(rangeStart) + "-" + TimeInterval.intToWeek(i);
					else
						result += TimeInterval.intToWeek(rangeStart) + "-" + TimeInterval.intToWeek(i) + ", ";
					rangeStart = 0;
				}
			}
			return result;
		}

		public void updateDowChecked(ArrayList _dowsCheck)
		{
			for (int i = 0; i < _dowsCheck.Count; ++i)
				m_dows[i] = _dowsCheck[i];

			dowsTextBox.Text = dowsToText(m_dows);
			m_tiForm = null;
		}

		/// <summary>
		/// Same merging as dowsToText, with plain day numbers. Example: days 1, 2, 3 and 10 chosen
		/// gives "1-3, 10". A run reaching the last slot of a 31-slot list ends in "-31".
		/// </summary>
		public string daysToText(ArrayList _days)
		{
			string text = "";

			bool allChecked=true;
			int checkedCount=0;
			for (int i = 0; i < _days.Count; ++i)
			{
				if((int)_days[i]==0)
					allChecked=false;
				else
					++checkedCount;
			}

			if (allChecked)
				text = MyResources.GetString("AllText");
			else
			{
				text = "";
				int passed = 0;
				int rangeStart = 0;
				for (int i = 0; i < _days.Count; ++i)
				{
					if ((int)_days[i] == 1)
					{
						++passed;

						if (i != _days.Count - 1) //если не последний
						{
							if (passed == checkedCount || (int)_days[i + 1] == 0) // если последний в интервале
							{
								if (rangeStart == 0)//если это одиночный
								{
									if (passed == checkedCount) // если последний
										text = text + (i+1).ToString();
									else
										text = text + (i+1).ToString() + ", ";
								}
							}
							else
							{
								if (rangeStart == 0)
									rangeStart = i+1;
							}
						}
						else //последний
						{
							if (rangeStart != 0)
								text = text + rangeStart.ToString()+"-"+(i + 1).ToString();
							else
								text = text +(i + 1).ToString();
						}
					}
					else
					{
						if (rangeStart != 0)
						{
							if (passed == checkedCount)
								text = text + rangeStart.ToString() + "-" + i.ToString();
							else
								text = text + rangeStart.ToString() + "-" + i.ToString()+", ";
							rangeStart = 0;
						}
					}
				}
			}
			return text;
		}

		public void updateDayChecked(ArrayList _daysCheck)
		{
			for (int i = 0; i < _daysCheck.Count; ++i)
				m_days[i] = _daysCheck[i];

			daysTextBox.Text = daysToText(m_days);
			m_tiForm = null;
		}

		/// <summary>
		/// Same merging as daysToText, with names from TimeInterval.intToMonth for months 1 to 12.
		/// </summary>
		public string monthsToText(ArrayList _months)
		{
			string text = "";

			bool allChecked=true;
			int checkedCount=0;
			for (int i = 0; i < _months.Count; ++i)
			{
				if((int)_months[i]==0)
					allChecked=false;
				else
					++checkedCount;
			}

			if (allChecked)
				text = MyResources.GetString("AllText");
			else
			{
				text = "";

				int passed = 0;
				int rangeStart = 0;
				for (int i = 0; i < _months.Count; ++i)
				{
					if ((int)_months[i] == 1)
					{
						++passed;

						if (i != _months.Count - 1) //если не последний
						{
							if (passed == checkedCount || (int)_months[i + 1] == 0) // если последний в интервале
							{
								if (rangeStart == 0)//если это одиночный
								{
									if (passed == checkedCount) // если последний
										text = text + TimeInterval.intToMonth(i+1);
									else
										text = text + TimeInterval.intToMonth(i+1) + ", ";
								}
							}
							else
							{
								if (rangeStart == 0)
									rangeStart = i+1;
							}
						}
						else //последний
						{
							if (rangeStart != 0)
								text = text + TimeInterval.intToMonth(rangeStart) + "-" + TimeInterval.intToMonth(i + 1) ;
							else
								text = text + TimeInterval.intToMonth(i + 1);
						}
					}
					else
					{
						if (rangeStart != 0)
						{
							if (passed == checkedCount)
								text = text + TimeInterval.intToMonth(rangeStart) + "-" + TimeInterval.intToMonth(i);
							else
								text = text + TimeInterval.intToMonth(rangeStart) + "-" + TimeInterval.intToMonth(i)+", ";
							rangeStart = 0;
						}
					}
				}
			}
			return text;
		}

		public void updateMonthChecked(ArrayList _monthsCheck)
		{
			for (int i = 0; i < _monthsCheck.Count; ++i)
				m_months[i] = _monthsCheck[i];
			monthsTextBox.Text = monthsToText(m_months);
			m_tiForm = null;
		}

		/// <summary>
		/// Lists the chosen years joined by ", ", without ranges. Example: three years with the
		/// first and third flagged gives checkedCount 2. The first is written with ", " and passed
		/// becomes 1; the third matches checkedCount-1, is written bare, and the loop stops. None
		/// flagged gives ""; empty lists give the "All" text.
		/// </summary>
		public string yearsToText(ArrayList _yearsCheck, ArrayList _years)
		{
			string text = "";

			bool allChecked = true;
			int checkedCount = 0;
			for (int i = 0; i < _yearsCheck.Count; ++i)
			{
				if (((bool)_yearsCheck[i]) == false)
					allChecked = false;
				else
					++checkedCount;
			}

			if (allChecked)
				return MyResources.GetString("AllText");
			else
			{
				int passed = 0;
				text = "";
				// The loop runs over _years but reads _yearsCheck at the same index, so
				// _yearsCheck must be at least as long.
				for (int i = 0; i < _years.Count; ++i)
				{
					if ((bool)_yearsCheck[i])
					{
						if (passed == checkedCount-1)
						{
							text = text + _years[i];
							break;
						}
						else
						{
							text = text + (_years[i]) + ", ";
							passed++;
						}
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Copies the flags into m_yearsCheck by index and refreshes the text box from both year
		/// lists.
		/// </summary>
		public void updateYearsChecked(ArrayList _yearsCheck)
		{
			for (int i = 0; i < _yearsCheck.Count; ++i)
				m_yearsCheck[i] = _yearsCheck[i];

			yearsTextBox.Text = yearsToText(m_yearsCheck, m_years);
			m_tiForm = null;
		}
		
		/// <summary>
		/// The weekday version of the filter-button pattern described at yearsButton_Click.
		/// </summary>
		private void dowsButton_Click(object sender, EventArgs e)
		{
			TimeInterval timeIntervalForm=null;
			QueryParameters q=null;
			
			if(variantsComboBox.SelectedIndex!=-1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
			
			timeIntervalForm=new TimeInterval(m_dows,new UpdateDows(updateDowChecked));
			timeIntervalForm.Text=MyResources.GetString("DowText");
			Enabled = false;               
			
			timeIntervalForm.MdiParent=MdiParent;
			timeIntervalForm.m_form=this;
			timeIntervalForm.Show();
			m_tiForm=timeIntervalForm;			
		}

		/// <summary>
		/// The hour version of the same pattern; the callback is updateHourChecked.
		/// </summary>
		private void hoursButton_Click(object sender, EventArgs e)
		{
			TimeInterval timeIntervalForm=null;
			QueryParameters q=null;
			
			if(variantsComboBox.SelectedIndex!=-1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
			
			timeIntervalForm=new TimeInterval(m_hours,new UpdateHours(updateHourChecked));
			timeIntervalForm.Text=MyResources.GetString("HourText");
			Enabled = false;               
			
			timeIntervalForm.MdiParent=MdiParent;
			timeIntervalForm.m_form=this;
			timeIntervalForm.Show();
			m_tiForm=timeIntervalForm;
		}

		/// <summary>
		/// month is 1-based: 1 maps to the January resource and 12 to December; any other value
		/// returns "".
		/// </summary>
		public string monthToLabel(int month)
		{
			string label = "";
			switch (month-1)
			{
				case 0:
					label = MyResources.GetString("JanText");
					break;
				case 1:
					label = MyResources.GetString("FebText");
					break;
				case 2:
					label = MyResources.GetString("MarText");
					break;
				case 3:
					label = MyResources.GetString("AprText");
					break;
				case 4:
					label = MyResources.GetString("MayText");
					break;
				case 5:
					label = MyResources.GetString("JunText");
					break;
				case 6:
					label = MyResources.GetString("JulText");
					break;
				case 7:
					label = MyResources.GetString("AugText");
					break;
				case 8:
					label = MyResources.GetString("SepText");
					break;
				case 9:
					label = MyResources.GetString("OctText");
					break;
				case 10:
					label = MyResources.GetString("NovText");
					break;
				case 11:
					label = MyResources.GetString("DecText");
					break;
			}
			return label;
		}

		/// <summary>
		/// _dow is 1-based, with 1 as Monday and 7 as Sunday; any other value returns "".
		/// </summary>
		public string dowToLabel(int _dow)
		{
			string label = "";
			switch (_dow-1)
			{
				case 0:
					label = MyResources.GetString("MonText");
					break;
				case 1:
					label = MyResources.GetString("TueText");
					break;
				case 2:
					label = MyResources.GetString("WedText");
					break;
				case 3:
					label = MyResources.GetString("ThuText");
					break;
				case 4:
					label = MyResources.GetString("FriText");
					break;
				case 5:
					label = MyResources.GetString("SatText");
					break;
				case 6:
					label = MyResources.GetString("SunText");
					break;
			}
			return label;
		}
		
		/// <summary>
		/// With one query the reduced labels fit the raw results; with several, results are laid
		/// out on shared slots, so the full label set is used. This must agree with the same branch
		/// in VisualizeResult.
		/// </summary>
		public string[] GetLabels(QueryParameters q)
		{
			string[] labels;
			if (m_queriesCount == 1)
				labels = GetReducedLabels(q);
			else
				labels = GetAllLabels(q);
			return labels;
		}

		/// <summary>
		/// Legend and table header for entries: the query name, a space, then the localized "Enter"
		/// word.
		/// </summary>
		public string GetLegendENTER(string queryName)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(queryName).Append(" ");
			builder.Append(MyResources.GetString("EnterText"));

			return builder.ToString();
		}

		public string GetLegendEXIT(string queryName)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(queryName).Append(" ");
			builder.Append(MyResources.GetString("ExitText"));

			return builder.ToString();
		}

		/// <summary>
		/// Leading space, the localized "sum of" word, then each tag followed by a space. For tags
		/// A and B this gives " &lt;SumOf&gt; A B ".
		/// </summary>
		public string GetSumLabel(List<string> selectedTags)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(" ").Append(MyResources.GetString("SumOf")).Append(" ");
			for (int i = 0; i < selectedTags.Count; ++i)
				builder.Append(selectedTags[i]).Append(" ");
			return builder.ToString();
		}

		/// <summary>
		/// Draws every non-empty stored query again from its Output. Axis labels and the table
		/// header come from query 0, and only if it is not empty.
		/// </summary>
		private void VisualizeResults(GraphPane graphPane)
		{
			int queryIndex;
			int curveIndex;
			QueryParameters q = null;
			// Clears the control's own pane; callers pass that same pane or the one that just
			// replaced it.
			zedGraphControlStatistics.GraphPane.CurveList.Clear();

			// One ColorWorker is shared by all queries, so colors keep advancing across queries
			// instead of restarting for each one.
			ColorWorker colorWorker = new ColorWorker();

			for (queryIndex = 0; queryIndex < m_queries.Count; ++queryIndex)
			{
				q = (QueryParameters)m_queries[queryIndex];
				if (!q.IsEmpty)
				{
					if (queryIndex == 0)
						SetUp(graphPane,GetLabels(q));
					VisualizeResult(q, graphPane, colorWorker);
				}
			}

			// Removes earlier value labels before new ones are made, so they do not pile up over
			// redraws.
			graphPane.GraphObjList.Clear();
			if (graphPane.CurveList.Count != 0 && m_isLabels && !m_IsLine)
			{
				BarItem bar = (BarItem)graphPane.CurveList[zedGraphControlStatistics.GraphPane.CurveList.Count - 1];//создает label

				// ZedGraph writes each bar's value as a label with no decimals ("f0"); false
				// places it at the bar's end rather than its center.
				BarItem.CreateBarLabels(zedGraphControlStatistics.GraphPane, false, "f0");
			} 
			else
				if (graphPane.CurveList.Count != 0 && m_isLabels && m_IsLine)
				{
					// In line mode, each curve gets point labels through Program.ShowPointLabels,
					// which may move m_offset between curves.
					for (curveIndex = 0; curveIndex < graphPane.CurveList.Count; ++curveIndex)
						Program.ShowPointLabels(graphPane, (LineItem)graphPane.CurveList[curveIndex], ref m_offset);
				}
		}

		
		/// <summary>
		/// Draws one legend entry per Output element: one per tag when shown separately, or a
		/// single summed entry.
		/// </summary>
		public void VisualizeResult(QueryParameters q, GraphPane graphPane, ColorWorker colorWorker)
		{
			double[] results = null;
			double[] secondResults = null;
			
			for (int i = 0; i < q.Output.Count; ++i)
			{
				// One query: the raw result lists are used as they are. Several queries: the
				// results are placed into GetCount(q) slots so all queries line up on the same x
				// positions.
				if (m_queriesCount == 1)
				{
					results = (double[])q.Output[i].m_firstResults.ToArray(typeof(double));
					secondResults = (double[])q.Output[i].m_secondResults.ToArray(typeof(double));
				}
				else
				{
					int slotCount = GetCount(q);
					results = new double[slotCount];
					secondResults = new double[slotCount];
					FillResultsAndSecondResults(q, i, results, secondResults);
				}
				StringBuilder builder = new StringBuilder();
				builder.Append(q.m_name);

				// When shown separately, Output[i] belongs to m_selectedTags[i], as ExecuteQuery
				// adds one output per tag in that order.
				if(!q.m_isSum)
					builder.Append(" ").Append(q.m_selectedTags[i]);
				else
					builder.Append(GetSumLabel(q.m_selectedTags));

				Show(builder.ToString(), q.m_graphv, graphPane, results, secondResults, colorWorker);
			}
			// Recomputes the axis ranges for the curves just added before the control repaints.
			zedGraphControlStatistics.AxisChange();
			zedGraphControlStatistics.Update();
			zedGraphControlStatistics.Invalidate();
		}

		private void SetUp(GraphPane graphPane, string[] labels)
		{
			SetUpGraphPane(graphPane, labels);
			SetUpTable(labels);      
		}

		/// <summary>
		/// Resets the grid to one column per x label; row 0 holds the labels, and Show adds one row
		/// per curve below it.
		/// </summary>
		private void SetUpTable(string[] labels)
		{
			dgvTable.DataSource = null;
			dgvTable.Rows.Clear();
			dgvTable.ColumnCount = labels.Length;
			dgvTable.Rows.Add(labels);
			dgvTable.Rows[0].HeaderCell.Value = MyResources.GetString("DateText");
		}
		
		/// <summary>
		/// Adds one table row and, for the enter, exit or enter-and-exit variants, one curve per
		/// series. The enter-and-exit variant takes two colors and adds a second row for the exit
		/// values.
		/// </summary>
		private void Show(string queryName, GraphVariants graphv, GraphPane graphPane, double[] results, double[] sResults, ColorWorker colorWorker)
		{
			PointPairList pointPairList = GeneratePointPairList(results);
			int index = dgvTable.Rows.Add(ConverterToStringArray<double>.Convert(results));

			if (graphv == GraphVariants.ENTER_GRAPH || graphv == GraphVariants.ENTER_EXIT_GRAPH)
			{
				Color color = colorWorker.GetColor();
				DrawNewCurve(pointPairList, graphPane, GetLegendENTER(queryName), color);
				dgvTable.Rows[index].HeaderCell.Value = GetLegendENTER(queryName);
			}
			else if (graphv == GraphVariants.EXIT_GRAPH)
			{
				Color color = colorWorker.GetColor();
				DrawNewCurve(pointPairList, graphPane, GetLegendEXIT(queryName), color);
				dgvTable.Rows[index].HeaderCell.Value = GetLegendEXIT(queryName);
			}

			if (graphv == GraphVariants.ENTER_EXIT_GRAPH)
			{
				PointPairList secondPointPairList = GeneratePointPairList(sResults);
				Color color = colorWorker.GetColor();
				DrawNewCurve(secondPointPairList, graphPane, GetLegendEXIT(queryName), color);
				int secondIndex = dgvTable.Rows.Add(ConverterToStringArray<double>.Convert(sResults));
				dgvTable.Rows[secondIndex].HeaderCell.Value= GetLegendEXIT(queryName);
			}
		}

		/// <summary>
		/// Point k has x = k and y = results[k].
		/// </summary>
		private PointPairList GeneratePointPairList(double[] results)
		{
			PointPairList pointPairList = new PointPairList();
			for (int i = 0; i < results.Length; ++i)
				pointPairList.Add(i, results[i]);
			return pointPairList;
		}

		/// <summary>
		/// Bars when m_IsLine is false; otherwise a line with filled circle markers in the curve's
		/// color.
		/// </summary>
		private void DrawNewCurve(PointPairList pointPairList, GraphPane myPane, string legend, Color color)
		{
			CurveItem curve = null;
			if (!m_IsLine) // столбчатая диаграмма
			{
				curve = myPane.AddBar(legend, pointPairList, color);
			}
			else // кривые
			{
				curve = myPane.AddCurve(legend, pointPairList, color);
				((LineItem)curve).Symbol = new Symbol(SymbolType.Circle, color); //Создает Circle с цветом, которым рисуется кривая
				((LineItem)curve).Symbol.Fill = new Fill(color);
			}
		}

		/// <summary>
		/// A text x-axis shows the labels in order, turned 90 degrees. MajorStep 1 keeps every
		/// label, and fonts keep their size when the pane is resized.
		/// </summary>
		private void SetUpGraphPane(GraphPane graphPane, string[] labels)
		{
			graphPane.XAxis.MinorTic.IsAllTics = false;
			graphPane.Chart.Fill = new Fill(Color.White, Color.LightSteelBlue, 45.0F);

			graphPane.XAxis.MajorGrid.IsVisible = true;
			graphPane.XAxis.Scale.FontSpec.Angle = 90;

			graphPane.YAxis.MinorTic.IsAllTics = false;
			graphPane.YAxis.MajorTic.IsAllTics = false;
			graphPane.YAxis.MajorTic.IsBetweenLabels = false;
			graphPane.YAxis.MajorGrid.IsVisible = true;

			graphPane.XAxis.Type = AxisType.Text;
			graphPane.XAxis.Scale.TextLabels = labels;
			graphPane.IsFontsScaled = false;
			graphPane.XAxis.Scale.MajorStep = 1;
		}
		/// <summary>
		/// Copies the values whose key in keys equals key into slot i. If no key matches, the slot
		/// is set to 0. keys must hold boxed ints, and firstValues and secondValues must hold boxed
		/// doubles at the same positions as keys.
		/// </summary>
		private void FillingResultsAndSecondResults(int i, int key, int slotCount, ArrayList keys, ArrayList firstValues, ArrayList secondValues, double[] results, double[] secondResults)
		{
			bool notFound = true;
			for (int j = 0; j < keys.Count; ++j)
			{
				// The first match wins; later duplicates of the same key are ignored. Example:
				// keys [3, 5] with key 5 copies position 1.
				if (key == (int)keys[j])
				{
					notFound = false;
					secondResults[i] = (double)secondValues[j];
					results[i] = (double)firstValues[j];
					break;
				}
			}
			if (notFound)
			{
				secondResults[i] = 0;
				results[i] = 0;
			}
		}

		#region execute

		/// <summary>
		/// Runs one query against the data source. Each selected tag adds one Output entry, and in
		/// sum mode the entries are then folded into one.
		/// </summary>
		private void ExecuteQuery(QueryParameters q)
		{
			int i;
			StatisticsGraphicsBusiness.QueryParametersOutput qpResult;
			double firstSum, secondSum;
			string aTag = null;
			IDataAccess dataAccess = null;
			qpResult = null;

			try
			{
				// Recorded before the data call, so it changes even if the query then fails.
				m_lastGraphv = q.m_graphv;
				dataAccess = DataAccessFactory.Create();
				// A query run again starts from no output, so its earlier results are not added to.
				q.Output.Clear();

				for (i = 0; i < q.m_selectedTags.Count; ++i)
				{
					aTag = q.m_selectedTags[i];
					StatisticsGraphicsBusiness.QueryParametersOutput output = dataAccess.GetQueryData(aTag, q.Input);
					q.Output.Add(output);
				}

				if (q.m_isSum)
				{
					qpResult = new QueryParametersOutput();
					int resultCount = q.Output[0].m_firstResults.Count;
					// Sums position by position over every tag, with the first tag's count as the
					// length. Example: [1, 2] and [3, 4] give [4, 6]. Every other tag needs at
					// least that many results.
					for (i = 0; i < resultCount; i++)
					{
						firstSum = 0;
						secondSum = 0;

						for (int j = 0; j < q.Output.Count; ++j)
						{
							firstSum += (double)q.Output[j].m_firstResults[i];
							secondSum += (double)q.Output[j].m_secondResults[i];
						}

						qpResult.m_firstResults.Add(firstSum);
						qpResult.m_secondResults.Add(secondSum);
					}

					// After this, a summed query has exactly one Output entry.
					q.Output.Clear();
					q.Output.Add(qpResult);
				}

				// Set only when every step above succeeded; on an exception the flag keeps its
				// earlier value.
				q.m_isExecute = true;
			}
			catch (Exception ex) // если проблема в соединении
			{
				MessageBox.Show(PeopleCounterFunctions.ResourcesDepository.GetString("DataLoadingError"),
					PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The failure is logged and reported, not rethrown, so the callers go on to draw
				// whatever Output holds.
				Log.UpdateDevLog("Error in QueryForm::ExecuteQuery: " + ex.Message + ". Stack trace: " + ex.StackTrace);
			}
		}

		private void executeButton_Click(object sender, EventArgs e)
		{
			bool nothingToQuery = true;
			bool filterEmpty;
			QueryParameters q;

			// nothingToQuery ends up true if no tree node is checked, or if any one of hours,
			// weekdays, years, days, months or heights has nothing selected. An empty filter list
			// counts as nothing selected, because filterEmpty stays true.
			foreach (TreeNode rootNode in tvObjects.Nodes)
				if (!isAllNodesUnchecked(rootNode))
				{
					nothingToQuery = false;
					break;
				}

			filterEmpty = true;
			// The lists hold boxed ints (bools for years), and foreach unboxes them with these
			// types.
			foreach (int hour in m_hours)
			{
				if (hour != 0)
				{
					filterEmpty = false;
					break;
				}
			}

			nothingToQuery = filterEmpty || nothingToQuery;
			
			filterEmpty = true;
			foreach (int dow in m_dows)
			{
				if (dow != 0)
				{
					filterEmpty = false;
					break;
				}
			}

			nothingToQuery = filterEmpty || nothingToQuery;

			filterEmpty = true;
			foreach (bool year in m_yearsCheck)
			{
				if (year)
				{
					filterEmpty = false;
					break;
				}
			}

			nothingToQuery = filterEmpty || nothingToQuery;

			filterEmpty = true;
			foreach (int day in m_days)
			{
				if (day != 0)
				{
					filterEmpty = false;
					break;
				}
			}

			nothingToQuery = filterEmpty || nothingToQuery;

			filterEmpty = true;
			foreach (int month in m_months)
			{
				if (month != 0)
				{
					filterEmpty = false;
					break;
				}
			}

			nothingToQuery = filterEmpty || nothingToQuery;

			filterEmpty = true;
			foreach (int height in m_heights)
			{
				if (height != 0)
				{
					filterEmpty = false;
					break;
				}
			}

			nothingToQuery = filterEmpty || nothingToQuery;

			if (nothingToQuery)
			{
				MessageBox.Show(PeopleCounterFunctions.ResourcesDepository.GetString("AllTagsUnchecked"),
				PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK
				, MessageBoxIcon.Error);
				return;
			}

			try
			{
				// The current query is rebuilt from the controls each time, not updated in place.
				q = new QueryParameters();
				

				SaveParameters(q);

				// Needs a valid selection; the new query takes the name shown in the combo box.
				q.m_name = (string)variantsComboBox.Items[variantsComboBox.SelectedIndex];

				ExecuteQuery(q);//выполни query

				// Replaces the stored query at the selected slot, dropping its earlier results.
				m_queries[variantsComboBox.SelectedIndex] = q;

				GraphPane graphPane = zedGraphControlStatistics.GraphPane;

				// prepare graph
				Graph.SetFonts(zedGraphControlStatistics.GraphPane);
				zedGraphControlStatistics.GraphPane.CurveList.Clear();

				// Other queries are rerun only if something marked them stale since their last
				// run.
				if (m_queries.Count != 1)
				{
					for (int i = 0; i < m_queries.Count; i++)
					{
						if (i == variantsComboBox.SelectedIndex) // skip current query
							continue;

						QueryParameters _q = (QueryParameters)m_queries[i];

						if (!_q.m_isExecute)
							ExecuteQuery(_q);
					}
				}

				VisualizeResults(graphPane);

				// After the first successful execution, more queries can be added and picked.
				if (m_queriesCount == 1)
				{
					addButton.Enabled = true;
					variantsComboBox.Enabled = true;
				}
			}
			catch (ApplicationException ex)
			{
				// показываем ошибку
				MessageBox.Show(ex.Message, PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				Log.UpdateDevLog("Error in StatisticsGraphics,executeButton_Click " + ex.Message);
			}
		}
		#endregion

		/// <summary>
		/// Closes the open selection form, which would otherwise stay open after this form is gone.
		/// </summary>
		private void QueryForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (m_tiForm != null)
				m_tiForm.Close();
		}

		/// <summary>
		/// Opens the font settings window on this graph as a sibling MDI child.
		/// </summary>
		private void fontSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FontSettings fontSettings = new FontSettings(zedGraphControlStatistics);
			fontSettings.MdiParent = MdiParent;
			fontSettings.Show();
		}

		/// <summary>
		/// SaveAs shows a file dialog, which can change the process's working directory, so the
		/// earlier directory is put back.
		/// </summary>
		private void saveImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string currentDirectory = Directory.GetCurrentDirectory();
			zedGraphControlStatistics.SaveAs();
			Directory.SetCurrentDirectory(currentDirectory);
		}

		/// <summary>
		/// Adds a query named with the localized "Query" word plus the new count, taking its
		/// parameters from the current controls. Example: count 1 becomes 2; m_queries holds 1
		/// entry, so the query is appended. Choosing the new combo item raises
		/// SelectedIndexChanged, which loads this query into the controls.
		/// </summary>
		private void addButton_Click(object sender, EventArgs e)
		{
			++m_queriesCount;
			removeButton.Enabled = true;
			// The x-axis choice is locked while more than one query exists and unlocked again in
			// Delete.
			axisXGroupBox.Enabled = false;
			QueryParameters q = new QueryParameters();
			q.m_name = MyResources.GetString("QueryText") + m_queriesCount;
			SaveParameters(q);

			if (m_queries.Count != m_queriesCount)
				m_queries.Add(q);
			else
				m_queries[m_queriesCount - 1] = q;
			variantsComboBox.Items.Add(MyResources.GetString("QueryText") + m_queriesCount);
			variantsComboBox.SelectedIndex = variantsComboBox.Items.Count - 1;
		}

		#region radiobuttons
		/// <summary>
		/// Checks the radio button matching the enum value; any other value leaves the radios as
		/// they are.
		/// </summary>
		private void SetRBY(axisYType _y)
		{
			if (_y == axisYType.Avg)
				averageRadioButton.Checked = true;
			else if (_y == axisYType.Sum)
				sumRadioButton.Checked = true;
			else if (_y == axisYType.Min)
				minRadioButton.Checked = true;
			else if (_y == axisYType.Max)
				maxRadioButton.Checked = true;
		}

		/// <summary>
		/// The x-axis counterpart of SetRBY.
		/// </summary>
		private void SetRBX(axisXType _x)
		{
			if (_x == axisXType.Year)
				yearRadioButton.Checked = true;
			else if (_x == axisXType.Quarter)
				quarterRadioButton.Checked = true;
			else if (_x == axisXType.Month)
				monthRadioButton.Checked = true;
			else if (_x == axisXType.Day)
				dayRadioButton.Checked = true;
			else if (_x == axisXType.Dow)
				dowRadioButton.Checked = true;
			else if (_x == axisXType.Hour)
				hourRadioButton.Checked = true;
		}
		#endregion

		private void variantsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			// Removing the selected item raises this with no selection.
			if (variantsComboBox.SelectedIndex == -1)
				return;
			// Puts the chosen query's stored settings back into the controls.
			q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
			LoadParameters(q);
		}

		/// <summary>
		/// Rebuilds the tree from every known tag, with m_selectedTags checked.
		/// </summary>
		public void UpdateTreeView()
		{
			tvObjects.Nodes.Clear();
			GuiHelper.FillingTreeViewInFileMode(tvObjects, m_allTags, m_selectedTags);
		}

		/// <summary>
		/// Saves the current controls into the query whose name equals SelectedText, the
		/// highlighted text of the combo's edit part. If no item matches, index stays 0 and the
		/// first query receives them.
		/// </summary>
		private void variantsComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			try{
				int index=0;
				for (int i = 0; i < variantsComboBox.Items.Count; ++i)
				{
					if (variantsComboBox.SelectedText == (string)variantsComboBox.Items[i])
					{
						index = i;
						break;
					}
				}

				SaveParameters((QueryParameters)m_queries[index]);
			}
			catch (Exception ex)
			{
				Log.UpdateDevLog("Error in StatisticsGraphics,variantsComboBox_SelectionChangeCommitted " + ex.Message);
			}
		}

		/// <summary>
		/// With several queries, removes the query and its item at index, renames the items from
		/// the queries' m_name, and selects the first. Example: deleting index 1 of 3 leaves two
		/// queries, count 2, and removing still enabled. With one query, nothing is removed and it
		/// is only marked stale.
		/// </summary>
		private void Delete(int index)
		{
			int i;
			if (m_queries.Count != 1)
			{
				m_queries.RemoveAt(index);
				variantsComboBox.Items.RemoveAt(index);
				for (i = 0; i < variantsComboBox.Items.Count;++i )
				{ 
					variantsComboBox.Items[i] = ((QueryParameters)m_queries[i]).m_name;
				}

				// Setting the index raises SelectedIndexChanged, which loads query 0 into the
				// controls.
				variantsComboBox.SelectedIndex = 0;
				--m_queriesCount;
				if (m_queriesCount == 1)//когда 1 to enable all components which were disabled
				{
					removeButton.Enabled = false;
					axisXGroupBox.Enabled=true;
				}
			}
			else
			{
				QueryParameters q = ((QueryParameters)m_queries[index]);
				q.m_isExecute = false;
			}
		}

		/// <summary>
		/// Deletes the selected query, then swaps in a fresh pane of the same size with localized
		/// titles, reruns stale queries and draws the rest.
		/// </summary>
		private void removeButton_Click(object sender, EventArgs e)
		{
			int i;
			QueryParameters q = null;
			Delete(variantsComboBox.SelectedIndex);
			RectangleF tempRect = zedGraphControlStatistics.GraphPane.Rect;
			zedGraphControlStatistics.GraphPane = new GraphPane(tempRect, null,MyResources.GetString("DateText"), MyResources.GetString("PeopleCountText"));
			GraphPane graphPane = zedGraphControlStatistics.GraphPane;

			for (i = 0; i < m_queries.Count; ++i)
			{
				q = (QueryParameters)m_queries[i];
				if (!q.m_isExecute)
					ExecuteQuery(q);
			}

			VisualizeResults(graphPane);
		}

		/// <summary>
		/// Writes every non-empty query as tab-separated text to the file the user picks.
		/// </summary>
		private void saveDataToolStripMenuItem_Click(object sender, EventArgs e)
		{
			saveFileDialogGraphics.Filter = MyResources.GetString("CSVFilter");
			saveFileDialogGraphics.RestoreDirectory = true;
			if (saveFileDialogGraphics.ShowDialog() == DialogResult.OK)
				SaveQueryResultsToFile(saveFileDialogGraphics.FileName);
		}

		private void SaveQueryResultsToFile(string fileName)
		{
			StreamWriter writer = null;

			try
			{
				// Overwrites the file (append is false) in UTF-32; if it cannot be opened, the
				// error is logged and shown.
				writer = new StreamWriter(fileName, false, Encoding.UTF32);
			}
			catch (Exception ex)
			{
				Log.UpdateDevLog("Error in StatisticsGraphics,saveDataToolStripMenuItem_Click " + ex.Message);
				MessageBox.Show(MyResources.GetString("FileOpenError"));
				return;
			}

			writer.Write(GetTextRepresentationOfData("\t"));
			writer.Close();

		}
	
		/// <summary>
		/// For each non-empty query: the header block, the legend from GetQueryLegend, the data
		/// rows, then a blank line.
		/// </summary>
		private string GetTextRepresentationOfData(string separator)
		{
			StringBuilder builder = new StringBuilder("");
			QueryParameters q = null;

			for (int i = 0; i < m_queries.Count; ++i)
			{
				q = (QueryParameters)m_queries[i];
				if (q.IsEmpty)
					continue;
				builder.Append(GetQueryHeader(q, separator));

				builder.Append(GetQueryLegend(q, separator));

				builder.Append(GetQueryData(q, separator));

				builder.AppendLine("");

			}
			return builder.ToString();
		}

		/// <summary>
		/// Writes the name, then one line per filter using the same text as the text boxes, then
		/// the query's date range as "(start;finish)" in short-date form.
		/// </summary>
		private string GetQueryHeader(QueryParameters q, string separator)
		{
			StringBuilder builder = new StringBuilder("");

			builder.AppendLine(q.m_name);
			
			builder.AppendLine(MyResources.GetString("YearText") + separator + yearsToText(q.m_yearsCheck, q.m_years));
			builder.AppendLine(MyResources.GetString("MonthText") + separator + monthsToText(q.m_months));
			builder.AppendLine(MyResources.GetString("DayText") + separator + daysToText(q.m_days));
			builder.AppendLine(MyResources.GetString("DowText") + separator + dowsToText(q.m_dows));
			builder.AppendLine(MyResources.GetString("HourText") + separator + hoursToText(q.m_hours));
			builder.AppendLine(MyResources.GetString("DateText") + separator + "("+q.m_curStart.ToString("d")+";"+q.m_curFinish.ToString("d")+")");

			return builder.ToString();
		}

		/// <summary>
		/// One row per result of Output[0], labelled with the reduced labels. Each row holds one
		/// value per Output entry, or entry-then-exit pairs for the enter-and-exit variant. Example
		/// with two tags: label, A1, A2, B1, B2.
		/// </summary>
		private string GetQueryData(QueryParameters q, string separator)
		{
			string[] labels = GetReducedLabels(q);
			StringBuilder builder = new StringBuilder();
			
			for (int j = 0; j < q.Output[0].m_firstResults.Count; ++j)
			{
				builder.Append(labels[j]);
				
				if (q.m_graphv != GraphVariants.ENTER_EXIT_GRAPH)
					for (int k = 0; k < q.Output.Count; ++k)
					{
						builder.Append(separator);
						builder.Append(q.Output[k].m_firstResults[j].ToString());
					}
				else
					for (int k = 0; k < q.Output.Count; ++k)
					{
						builder.Append(separator);
						builder.Append(q.Output[k].m_firstResults[j].ToString());
						builder.Append(separator);
						builder.Append(q.Output[k].m_secondResults[j].ToString());
					}

				builder.AppendLine("");
			}
			return builder.ToString();
		}

		#region copy
		private void CopyImage(object sender, EventArgs e)
		{
			// false copies the graph image to the clipboard without ZedGraph's confirmation
			// message.
			zedGraphControlStatistics.Copy(false);
		}
		#endregion
		
		#region type changed

		/// <summary>
		/// This and the radio handlers below mark the selected stored query stale, so the next
		/// execute or remove runs it again. CheckedChanged fires both for the button that gains the
		/// check and for the one that loses it.
		/// </summary>
		private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{

			QueryParameters q = null;
			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}
		}

		private void averageRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}
		}

		private void sumRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;

			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}
		}

		private void minRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
		}

		private void maxRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			if (variantsComboBox.SelectedIndex!=-1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}
		}

		private void yearRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q=null;
			if( variantsComboBox.SelectedIndex!=-1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}
		}

		private void quarterRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			if(variantsComboBox.SelectedIndex!=-1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
		}

		private void monthRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}
		}

		private void dayRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q = null;
			if (variantsComboBox.SelectedIndex != -1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
		}

		private void dowRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q=null;
			if(variantsComboBox.SelectedIndex!=-1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
		}

		private void hourRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			QueryParameters q=null;
			if(variantsComboBox.SelectedIndex!=-1)
			{
				q=(QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute=false;
			}
		}
		#endregion

		#region Disable IndexChange
		/// <summary>
		/// Only Up and Down reach the combo box; every other key is swallowed. Together with
		/// KeyPress, this keeps typed text out of both combo boxes.
		/// </summary>
		private void typeComboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				return;
			}
			else
			{
				e.Handled = true;
			}
		}

		private void typeComboBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}
		#endregion

		/// <summary>
		/// Opens the rename form with the current name and disables the MDI parent; the form
		/// reports back through UpdateQueryDescription.
		/// </summary>
		private void changeQueryDescriptionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ChangeNameForm changeNameForm = new ChangeNameForm(this);
			changeNameForm.m_name = (string)variantsComboBox.Items[variantsComboBox.SelectedIndex];
			changeNameForm.m_parForm = MdiParent;
			changeNameForm.m_update = new SetNewDescription(UpdateQueryDescription);
			MdiParent.Enabled = false;
			
			changeNameForm.Show();
		}

		public void UpdateQueryDescription(string name)
		{
			// A null name leaves the combo box and the query unchanged.
			if (name != null)
			{
				variantsComboBox.Items[variantsComboBox.SelectedIndex] = name;
				((QueryParameters)m_queries[variantsComboBox.SelectedIndex]).m_name = name;
				// The legend and the table rows carry the name, so they are drawn again.
				VisualizeResults(zedGraphControlStatistics.GraphPane);
				zedGraphControlStatistics.Refresh();
			}
		}

		private void axisYGroupBox_Enter(object sender, EventArgs e)
		{

		}

		private void tvObjects_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Detached while SelectAllNecessaryNodes changes check marks, so those changes do not
			// call this handler again, then attached again.
			this.tvObjects.AfterCheck -= new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterCheck);
			GuiHelper.SelectAllNecessaryNodes(e.Node);
			this.tvObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterCheck);

			//selected tags
			m_selectedTags = GuiHelper.GetTags(tvObjects);
		}

		private void dgvTable_Paint(object sender, PaintEventArgs e)
		{
			// Widens the row headers on every paint so the legend text set in Show fits.
			this.dgvTable.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
		}

		private void rbSum_CheckedChanged(object sender, EventArgs e)
		{
			m_isSum = rbSum.Checked;
		}

		/// <summary>
		/// On first show: connects to the data source, loads all tags and builds the controls. On
		/// failure the form shows a message, logs and closes itself; an ApplicationException shows
		/// its own message, and any other error shows a generic one.
		/// </summary>
		private void QueryForm_Shown(object sender, EventArgs e)
		{
			try
			{
				GuiHelper.EstablishConnectionToDataAccess();

				m_allTags = GuiHelper.GetAllTags();

				DecorateGUI();
			}
			catch (ApplicationException ex)
			{
				MessageBox.Show(ex.Message, PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				Log.UpdateDevLog("Error in QueryForm_Shown: " + ex.ToString());
				Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(PeopleCounterFunctions.ResourcesDepository.GetString("InternalError"), PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				Log.UpdateDevLog("Error in QueryForm_Shown: " + ex.ToString());
				Close();
			}

		}

		private void copydataToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DataObject dataObject = new DataObject();
			// Puts the same tab-separated text that is saved to file onto the clipboard.
			dataObject.SetData(GetTextRepresentationOfData("\t"));
			Clipboard.SetDataObject(dataObject);
		}

		private void copyImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.zedGraphControlStatistics.Copy(false);
		}

		/// <summary>
		/// The heights version of the filter-button pattern; its callback only sets a fixed marker
		/// text.
		/// </summary>
		private void heightsButton_Click(object sender, EventArgs e)
		{
			TimeInterval timeIntervalForm = null;
			QueryParameters q = null;

			if (variantsComboBox.SelectedIndex != -1)
			{
				q = (QueryParameters)m_queries[variantsComboBox.SelectedIndex];
				q.m_isExecute = false;
			}

			timeIntervalForm = new TimeInterval(m_heights, new UpdateHeights(updateHeightsChecked));
			timeIntervalForm.Text = MyResources.GetString("HeightText");
			Enabled = false;

			timeIntervalForm.MdiParent = MdiParent;
			timeIntervalForm.m_form = this;
			timeIntervalForm.Show();
			m_tiForm = timeIntervalForm;
		}
	}
}
