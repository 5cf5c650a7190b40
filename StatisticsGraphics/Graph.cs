/*
 * Loads people-count sequences per tag through IDataAccess, then shows them as a ZedGraph bar or
 * line chart and as a read-only grid, and exports them as tab-separated text to a file or the
 * clipboard. The constructor fills m_countersSeqList, summing across tags when asked, but draws
 * nothing; DrawGraph builds the X labels once and then redraws the chart and refills the grid from
 * them. The context menu and middle-button drag-and-drop move sequences between Graph windows
 * through two static buffers shared by every instance, and a merge only happens when the first
 * sequences' timelines match. After every change the form redraws through DrawGraph, and m_IsLine,
 * m_isLabels and m_offset carry the display mode from one redraw to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using StatisticsGraphicsBusiness;
using ZedGraph;
using System.Text;
using PeopleCounterFunctions;

namespace   StatisticsGraphics
{
    public partial class Graph : Form {
        IContainer components;
        /// <summary>
        /// Offset handed by ref to Program.ShowPointLabels and Program.ToggleValueLabels; it is set
        /// to 1 in the constructor and those calls may change it.
        /// </summary>
        Double m_offset;
        /// <summary>
        /// True draws each sequence as a line with filled circles, false as bars; it starts false.
        /// </summary>
        Boolean m_IsLine;
        GraphParameters m_graphParameters;
        /// <summary>
        /// Whether value labels are drawn; Program.ToggleValueLabels flips it by ref, and it starts
        /// true.
        /// </summary>
        private Boolean m_isLabels;
        /// <summary>
        /// Static, so a drag started in one Graph window can be dropped on another; the drag itself
        /// carries only an empty string.
        /// </summary>
        static List<CountsSequence> m_bufferDND = null;
        /// <summary>
        /// Static clipboard for the context menu's Copy and Paste, shared by all Graph windows;
        /// while it is null the Paste item is disabled.
        /// </summary>
        static List<CountsSequence> m_bufferMenu = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private SaveFileDialog saveFileDialogGraphics;
        private ToolStripMenuItem editToolStripMenuItem;

        private ToolStripMenuItem copyImageToolStripMenuItem;
        private ToolStripMenuItem copydataToolStripMenuItem;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem setparametersToolStripMenuItem;
        private FontDialog fontDialog1;
        private ToolStripMenuItem fontSettingsToolStripMenuItem;
        private TabControl tcGraph;
        private TabPage tpGraph;
        private TabPage tpTable;
        private DataGridView dgv;
        /// <summary>
        /// The plotted sequences. Chart curves, grid rows and export columns all follow this order,
        /// and most methods read element 0 as the reference timeline, so it must not be empty when
        /// drawing.
        /// </summary>
        List<CountsSequence> m_countersSeqList;
        private ToolStripMenuItem saveDataToolStripMenuItem;
        private ZedGraphControl zedGraphControlStatistics;

        /// <summary>
        /// Prefixes the tag with the localized enter or exit text and a space, so with isIn true it
        /// gives EnterText + " " + tag.
        /// </summary>
        private string GetPlainLabel(string tag, Boolean isIn) {
            string strRet;
            if (isIn) {
                strRet=MyResources.GetString("EnterText")+" "+tag;
            }
            else {
                strRet = MyResources.GetString("ExitText") + " " + tag;
            }
            return strRet;
        }

        /// <summary>
        /// Joins m_graphParameters.m_tags with ", " after the SumOf text, then wraps the result
        /// with GetPlainLabel; tags A and B with isIn true give EnterText + " " + SumOf + " A, B".
        /// </summary>
        private string GetSumLabel(List<string> tags, Boolean isIn) {
            string strRet=null;
            strRet = MyResources.GetString("SumOf") + " ";
            string tag=null;
            for (int i = 0; i < m_graphParameters.m_tags.Count; i++) {
                tag = m_graphParameters.m_tags[i];
                strRet += tag;
                    if (i != m_graphParameters.m_tags.Count-1)
                        strRet += ", ";
            }
            strRet = GetPlainLabel(strRet, isIn);
            return strRet;
        }

        void contextMenuStrip_Opened(object sender, EventArgs e)
        {
            // Program.LocalizeContextMenu does the localizing of the ZedGraph context menu each
            // time it opens.
            Program.LocalizeContextMenu(sender, e,zedGraphControlStatistics);
        }
        
        //is called by graph(every mouse move)
        string MouseHintHandler(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt) {
            PointPair pt = null;
            pt = new PointPair(curve[iPt]);
            // The tooltip text is only the Y count of the hovered point, with no X value or curve
            // name.
            return pt.Y.ToString();
        }

        /// <summary>
        /// Keeps the Y range that was shown before the zoom or pan and takes only the X range from
        /// the new state. It expects the first curve to be a bar.
        /// </summary>
        void ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            if (oldState == null)
                return;
            //it is necessary to reset the GraphObjList before the AxisChange call or
            //the ApplyState method will restore the old scales before the GraphObjs
            //are scaled.  This makes the labels stay in the same place when zooming and panning
            sender.GraphPane.GraphObjList.Clear();
            // The old state is applied only so its Y scale limits can be read back; the new state
            // then replaces it and the saved Y limits are written over it.
            oldState.ApplyState(sender.GraphPane);
            double ymax = sender.GraphPane.YAxis.Scale.Max;
            double ymin = sender.GraphPane.YAxis.Scale.Min;
            newState.ApplyState(sender.GraphPane);
            sender.GraphPane.YAxis.Scale.Max = ymax;
            sender.GraphPane.YAxis.Scale.Min = ymin;
            // AxisChange must run after the scales are set and before the bar labels are rebuilt,
            // so that the labels are placed against the final scales.
            sender.AxisChange();
            BarItem bi = (BarItem)sender.GraphPane.CurveList[0];
            // Recreates value labels on every bar, formatted with "f0", which shows whole numbers.
            BarItem.CreateBarLabels(sender.GraphPane, false, "f0");

            sender.Refresh();

        }
        void ShowLabels(Object sender, EventArgs e)
        {
            // ShowLabels passes m_isLabels by ref so that the toggle it makes is kept on the form.
            Program.ToggleValueLabels(sender, e, zedGraphControlStatistics, ref m_isLabels, m_IsLine, m_offset);
        }

        void CopyImage(Object sender, EventArgs e)
        {
            // Passing false copies the chart image to the clipboard without ZedGraph's
            // confirmation message.
            zedGraphControlStatistics.Copy(false);
        }

        void Copy(Object sender, EventArgs e) {
            // Stores the result of SequenceProcessor.GetFullCopy in the static buffer, so any
            // Graph window can later paste it.
            m_bufferMenu = SequenceProcessor.GetFullCopy(m_countersSeqList);
        }

        void Paste(Object sender, EventArgs e) {
            if (m_bufferMenu == null)
                return;
            // Only the first sequence of each list is compared, so both lists must be non-empty.
            // On a mismatch the user is told and nothing is redrawn.
            if (SequenceProcessor.CheckTimelineIdentity(m_countersSeqList[0], m_bufferMenu[0])) {
                // The list is passed by ref, so AppendUniqueItems may replace m_countersSeqList
                // itself.
                SequenceProcessor.AppendUniqueItems(m_bufferMenu, ref m_countersSeqList);
            }
            else {
                MessageBox.Show(MyResources.GetString("LengthsErrorText"));
                return;
            }
            DrawGraph();
        }

        void ShowLines(Object sender, EventArgs e)
        {
            ToolStripMenuItem mi = null;
            mi = (ToolStripMenuItem)sender;
            if (mi != null)
            {
                //menu item status resolving
                m_IsLine = (!mi.Checked);
                DrawGraph();
                zedGraphControlStatistics.Refresh();
                this.Invalidate();
            }
        }
        /// 
        /// callback function for creation context menu
        void MyContextMenuBuilder(ZedGraphControl control, ContextMenuStrip menuStrip,
                                  Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {

            ToolStripMenuItem itemLabels = null;
            ToolStripMenuItem itemLines = null;
            ToolStripMenuItem itemCopy = null;
            ToolStripMenuItem itemPast = null;

            // The five items below are appended after ZedGraph's own entries each time the builder
            // runs, and their checked and enabled states come from the current fields.
            ToolStripMenuItem copyFromMenu = new ToolStripMenuItem();
            copyFromMenu.Name = "_copyImage";
            copyFromMenu.Tag = "_copyImage";
            copyFromMenu.Text = MyResources.GetString("CopyImage");
            copyFromMenu.Click += new EventHandler(CopyImage);
           
            menuStrip.Items.Add(copyFromMenu);

            itemLines = new ToolStripMenuItem();
            itemLines.Name = "labels";
            itemLines.Tag = "labels";
            itemLines.Text = MyResources.GetString("LineText");
            itemLines.Checked = m_IsLine;
            itemLines.Click += new EventHandler(ShowLines);
            menuStrip.Items.Add(itemLines);

            //Labels
            itemLabels = new ToolStripMenuItem();
            itemLabels.Name = "labels";
            itemLabels.Tag = "labels";
            itemLabels.Text = MyResources.GetString("LabelsText");
            itemLabels.Checked = m_isLabels;
            itemLabels.Click += new EventHandler(ShowLabels);
            menuStrip.Items.Add(itemLabels);

            itemCopy = new ToolStripMenuItem();
            itemCopy.Name = "_copy";
            itemCopy.Tag = "_copy";
            itemCopy.Text = MyResources.GetString("CopyText");
            itemCopy.Click += new EventHandler(Copy);
            menuStrip.Items.Add(itemCopy);

            itemPast = new ToolStripMenuItem();
            itemPast.Name = "_past";
            itemPast.Tag = "_past";
            // Paste is offered only after some window has filled the static menu buffer; Paste
            // also checks for null itself.
            itemPast.Enabled = m_bufferMenu != null;
            itemPast.Text = MyResources.GetString("PastText"); 
            itemPast.Click += new EventHandler(Paste);
            menuStrip.Items.Add(itemPast);
        }

        /// <summary>
        /// Returns one X label per point of the first sequence. When all sequences share start and
        /// finish dates, the labels are formatted dates stepped by that sequence's own step, for
        /// example "00:00", "01:00" and so on for a day split by hours. Otherwise the labels are
        /// just 1..n.
        /// </summary>
        string[] ConvertToLabels() {
            int i;
            string[] labels = null;
            int quantity;
            quantity = m_countersSeqList[0].m_counters.Count;
            labels = new string[quantity];

            if (!AreDatesSame(m_countersSeqList)) {
                for (i = 0; i < quantity; i++) {
                    labels[i] = (i + 1).ToString();
                }
                // With differing dates the X axis no longer tells the sequences apart, so each
                // legend label gets its own start date instead.
                InsertStartDateIntoLabels();
            }
            else {
                DateTime currentDate;
                StepVariants currentStep;
                string format=null;

                // The first sequence stands for all of them because AreDatesSame has confirmed
                // that they share start and finish.
                currentDate = m_countersSeqList[0].m_startDate;
                currentStep = m_countersSeqList[0].m_stepv;
                format = GetLabelFormat();
                for (i = 0; i < quantity; i++) {
                    labels[i] = currentDate.ToString(format);
                    // Advances by the sequence's own step, for example one hour for
                    // StepVariants.HOUR, so the labels match the points.
                    currentDate = CountsSequence.GetNewDate(currentDate, currentStep);
                }
            }
            return labels;
        }

        /// <summary>
        /// Turns one sequence into a curve: point j takes the date reached after j steps from
        /// m_startDate and the count m_counters[j]. The curve goes into the given pane with the
        /// given color.
        /// </summary>
        void DrawLine(CountsSequence seq, GraphPane myPane, Color col) {
            int j;
            CurveItem curve=null;
            PointPairList list=null;
            list = new PointPairList();
            DateTime date;
            date=seq.m_startDate;

            for (j=0; j<seq.m_counters.Count; j++){
                XDate xdate=new XDate(date);
                list.Add(xdate, seq.m_counters[j]);
                date=CountsSequence.GetNewDate(date, seq.m_stepv);
            }

            if (m_IsLine == true) {
                curve = myPane.AddCurve(seq.Label, list, col);
                // AddCurve returns a LineItem, so the cast holds; the circle symbols are filled
                // with the curve color.
                LineItem li = (LineItem)curve;
                li.Symbol = new Symbol(SymbolType.Circle, col);
                li.Symbol.Fill = new Fill(col);
            }
            else {
                curve = myPane.AddBar(seq.Label, list, col);
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch: row 0 holds the X labels under the DateText header, then
        /// row i+1 holds the counts of sequence i under its label. The column count comes from the
        /// labels, which means from the first sequence.
        /// </summary>
        void TableFilling(string[] labels) {
            int i;
            // Detaching the data source and clearing the rows keeps repeated DrawGraph calls from
            // stacking rows.
            dgv.DataSource = null;
            dgv.Rows.Clear();
            dgv.ColumnCount = labels.Length;
            dgv.Rows.Add(labels);
            dgv.Rows[0].HeaderCell.Value = MyResources.GetString("DateText");


            for (i = 0; i < m_countersSeqList.Count; i++) {
                dgv.Rows.Add(ConverterToStringArray<int>.Convert(m_countersSeqList[i].m_counters));
                dgv.Rows[i + 1].HeaderCell.Value = m_countersSeqList[i].Label;
            }
        }


        /// <summary>
        /// Reopens the parameter form with the same GraphParameters under the same MDI parent, then
        /// closes this chart.
        /// </summary>
        private void SetParametersToolStripMenuItem_Click(object sender, EventArgs e) {
            DefaultParameters dp = null;
            dp = new DefaultParameters(m_graphParameters);
            dp.MdiParent = this.MdiParent;
            dp.Show();
            this.Close();
        }

        Boolean GraphMouseDown(ZedGraphControl sender, MouseEventArgs e) {
            Boolean retVal;
            // Start dragging the data if the middle mouse button is pressed
            if (e.Button == MouseButtons.Middle) {
                // The payload goes through the static buffer and not the drag data, so only Graph
                // windows can make use of a drop.
                m_bufferDND = SequenceProcessor.GetFullCopy(m_countersSeqList);
                // Returning true below tells ZedGraph that the middle-button press is handled, so
                // its own handling of that press is skipped.
                zedGraphControlStatistics.DoDragDrop("", DragDropEffects.Copy);
                retVal = true;
            }
            else
                retVal = false;
            return retVal;
        }

        private void Graph_Load(object sender, EventArgs e)
        {
            // The PointValueEvent tooltips work because IsShowPointValues is set to true in the
            // constructor.
            zedGraphControlStatistics.PointValueEvent += new
                               ZedGraphControl.PointValueHandler(this.MouseHintHandler);
            zedGraphControlStatistics.MouseDownEvent +=
                                new ZedGraphControl.ZedMouseEventHandler(GraphMouseDown);
        }

        private void fontSettingsToolStripMenuItem_Click(object sender, EventArgs e) {
            FontSettings fs = null;
            // The font settings form gets this chart control and opens under the same MDI parent,
            // while this window stays open.
            fs = new FontSettings(zedGraphControlStatistics);
            fs.MdiParent = this.MdiParent;
            fs.Show();
        }

        private void Graph_DragEnter(object sender, DragEventArgs e) {
            // When the buffer is empty or the timelines differ, Effect keeps its default, so the
            // cursor shows that no drop is allowed and DragDrop does not fire.
            if (m_bufferDND != null && SequenceProcessor.CheckTimelineIdentity(m_bufferDND[0], m_countersSeqList[0])) {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void Graph_DragDrop(object sender, DragEventArgs e) {
            SequenceProcessor.AppendUniqueItems(m_bufferDND, ref m_countersSeqList);
            DrawGraph();
            // After a merge the shown sequences no longer match m_graphParameters, so reopening
            // the parameter form from here is turned off.
            setparametersToolStripMenuItem.Enabled = false;
        }
        
        private void dgv_Paint(object sender, PaintEventArgs e) {
            dgv.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            // Runs only once: it sizes the row headers to their labels on the first paint and then
            // unsubscribes itself.
            dgv.Paint -= new PaintEventHandler(dgv_Paint);
        }
        /// <summary>
        /// Replaces the whole GraphPane, which drops old curves, labels and zoom, then adds one
        /// curve per sequence and the chosen value labels.
        /// </summary>
        void Draw(string[] labels) {
            GraphPane myPane;
            int i;
            ColorWorker col=null;
            Boolean datesAreSame;
            // The old pane's rectangle is kept so that the new pane takes the same place in the
            // control.
            RectangleF rf = zedGraphControlStatistics.GraphPane.Rect;
            zedGraphControlStatistics.GraphPane = new GraphPane(rf, null, MyResources.GetString("DateText"),
                            MyResources.GetString("PeopleCountText"));
            myPane = zedGraphControlStatistics.GraphPane;
            SetFonts(myPane);
            datesAreSame=AreDatesSame(m_countersSeqList);
            ModifyDefaultGraphPane(myPane, labels, datesAreSame);
            // A fresh ColorWorker for each draw, with one GetColor call per sequence in list
            // order.
            col=new ColorWorker();
            for (i = 0; i < m_countersSeqList.Count; i++) {
                DrawLine(m_countersSeqList[i], myPane, col.GetColor());
            }
            // Bar mode labels every bar through CreateBarLabels, line mode labels each curve
            // through Program.ShowPointLabels, and with m_isLabels false no labels are drawn.
            if ((m_isLabels == true) && (m_IsLine == false)) {
                zedGraphControlStatistics.GraphPane.GraphObjList.Clear();
                if (zedGraphControlStatistics.GraphPane.CurveList.Count > 0) {
                    BarItem bi1 = (BarItem)zedGraphControlStatistics.GraphPane.CurveList[zedGraphControlStatistics.GraphPane.CurveList.Count - 1]; ;
                    BarItem.CreateBarLabels(zedGraphControlStatistics.GraphPane, false, "f0");
                }
            }
            else {
                if (m_isLabels == true) {

                    for (i = 0; i < myPane.CurveList.Count; i++) {
                        Program.ShowPointLabels(myPane, (LineItem)myPane.CurveList[i], ref m_offset);
                    }
                }
            }
            // AxisChange recomputes the scales after all curves are in place, and before the
            // repaint.
            zedGraphControlStatistics.AxisChange();
            zedGraphControlStatistics.Invalidate();
            this.Invalidate();
        }

        void ModifyDefaultGraphPane(GraphPane myPane, string[] labels, Boolean areDatesSame) {
            if (!areDatesSame) {
                // With differing dates no single period applies, so the title is left blank.
                myPane.Title.Text = "";
            }
            else {
                myPane.Title.Text = GetTitle();
            }

            myPane.Chart.Fill = new Fill(Color.White, Color.LightSteelBlue, 45F);
            myPane.XAxis.MinorTic.IsAllTics = false;
            myPane.XAxis.MajorGrid.IsVisible = true;
            myPane.XAxis.Scale.FontSpec.Angle = 90;
            myPane.YAxis.MinorTic.IsAllTics = false;
            myPane.YAxis.MajorTic.IsAllTics = false;
            myPane.YAxis.MajorTic.IsBetweenLabels = false;
            myPane.YAxis.MajorGrid.IsVisible = true;

            // The X axis is a text axis that shows the given labels; MajorStep 1 shows every
            // label, turned 90 degrees so that long ones fit.
            myPane.XAxis.Type = AxisType.Text;
            myPane.XAxis.Scale.TextLabels = labels;
            myPane.IsFontsScaled = false;
            myPane.XAxis.Scale.MajorStep = 1;
        }

        /// <summary>
        /// Builds the title from the first sequence's period: one day for a day split by hours,
        /// month and year for a month split, a month-year range for a year split, and otherwise a
        /// day range. The range collapses to a single day when both ends format the same.
        /// </summary>
        string GetTitle() {
            CountsSequence csFirst;
            string strRet=null;
            string start=null;
            string finish = null;
            csFirst = m_countersSeqList[0];

            if (Program.IsDaySplitByHours(csFirst)) {
                strRet = csFirst.m_startDate.ToString("d MMMM yyyy");
            }
            else if (Program.IsMonthSplitByWeeksOrDays(csFirst)) {
                strRet = csFirst.m_startDate.ToString("MMMM yyyy");
            }
            else if (Program.IsYearSplitByQuartersOrMonths(csFirst)) {
                strRet = csFirst.m_startDate.ToString("MMMM yyyy") + " - " + csFirst.m_finishDate.ToString("MMMM yyyy");
            }
            else {
                start=csFirst.m_startDate.ToString("d MMMM yyyy");
                finish=csFirst.m_finishDate.ToString("d MMMM yyyy");
                if (start==finish){
                    strRet=start;
                }
                else {
                    strRet = start + " - " + finish;
                }

            }

            return strRet;
        }

        /// <summary>
        /// The branch order matters: the three split checks come before the plain step test. Other
        /// DAY to YEAR steps show the full date only, and any remaining step shows the date with
        /// hours and minutes.
        /// </summary>
        string GetLabelFormat() {
            CountsSequence csFirst;
            string strRet;
            csFirst = m_countersSeqList[0];

            if (Program.IsDaySplitByHours(csFirst)) {
                strRet = "HH:mm";
            }
            else if (Program.IsMonthSplitByWeeksOrDays(csFirst)) {
                strRet = "dd.MM";
            }
            else if (Program.IsYearSplitByQuartersOrMonths(csFirst)) {
                strRet = "MM.yyyy";
            }
            else if ((csFirst.m_stepv == StepVariants.DAY) ||
                     (csFirst.m_stepv == StepVariants.WEEK) ||
                     (csFirst.m_stepv == StepVariants.MONTH) ||
                     (csFirst.m_stepv == StepVariants.QUARTER) ||
                     (csFirst.m_stepv == StepVariants.YEAR)
             )
                strRet = "dd.MM.yyyy";
            else
                strRet = "dd.MM.yy HH:mm";

            return strRet;
        }



        /// <summary>
        /// True when the list has fewer than two sequences, or when every sequence has the same
        /// m_startDate and m_finishDate as the first one.
        /// </summary>
        static Boolean AreDatesSame(List<CountsSequence> seqList) {
            Boolean retVal=true;
            if (seqList.Count < 2)
                return retVal;
            DateTime startDate;
            DateTime finishDate;
            startDate = seqList[0].m_startDate;
            finishDate = seqList[0].m_finishDate;
            for (int i = 1; i < seqList.Count; i++) {
                if (seqList[i].m_startDate != startDate) {
                    retVal = false;
                    break;
                }
                if (seqList[i].m_finishDate != finishDate) {
                    retVal = false;
                    break;
                }
            }
            return retVal;
        }

        private void InsertStartDateIntoLabels() {
            int i;
            string format=null;
            format = "dd.MM.yyyy";

            for (i = 0; i < m_countersSeqList.Count; i++) {
                // The check for "(" keeps repeated redraws from adding the date twice; label "X"
                // becomes "X (dd.MM.yyyy)" with that sequence's start date.
                if (m_countersSeqList[i].Label.IndexOf("(") == -1) {
                    m_countersSeqList[i].Label = m_countersSeqList[i].Label + (" (" + m_countersSeqList[i].m_startDate.ToString(format) + ")");
                }
            }
        }


        private void saveToolStripMenuItem_Click(object sender, EventArgs e) {
            string dir=null;
            // The current directory is saved before SaveAs and restored after it, so that the save
            // dialog cannot leave the process in another directory.
            dir = Directory.GetCurrentDirectory();
            zedGraphControlStatistics.SaveAs();
            Directory.SetCurrentDirectory(dir);
        }

        private void copyImageToolStripMenuItem_Click(object sender, EventArgs e) {
            zedGraphControlStatistics.Copy(false);
        }

        private void ExportCSV(string csvName) {
            TextWriter tw = null;
            try {
                // Append is false, so an existing file is overwritten, and the text is written as
                // UTF-16. When the file cannot be opened, the error is logged, the user is told,
                // and nothing is written.
                tw = new StreamWriter(csvName, false, Encoding.Unicode);
            }
            catch(Exception ex) {
                Log.UpdateDevLog("Error in StatisticsGraphics,saveDataToolStripMenuItem_Click "+ex.Message);
                MessageBox.Show(MyResources.GetString("FileOpenError"));
                return;
            }

            // The separator is a tab even though the file is named CSV.
            tw.Write(GetTextRepresentationOfData("\t"));
            tw.Close();
        }

        /// <summary>
        /// The first line holds the time caption and then every label, each followed by the
        /// separator. Then comes one line per point of the first sequence: the timestamp, then the
        /// separator and a count for each sequence. Two sequences of three points give four lines.
        /// </summary>
        private string GetTextRepresentationOfData(string separator){
            StringBuilder sb = null;
            string row = null;
            string header = null;
            int i;
            int j;
            sb = new StringBuilder();
            header = GetTimeUnit(m_countersSeqList) + separator;

            for (i = 0; i < m_countersSeqList.Count; i++) {
                header = header + m_countersSeqList[i].Label + separator;
            }
            sb.AppendLine(header);
            int quantity=m_countersSeqList[0].m_counters.Count;

            for (i = 0; i < quantity; i++) {
                row = GetTimeStamp(m_countersSeqList, i);
                for (j = 0; j < m_countersSeqList.Count; j++) {
                    row += (separator + m_countersSeqList[j].m_counters[i].ToString());
                }
                sb.AppendLine(row);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Caption of the time column: the title of the chart's X axis.
        /// </summary>
        private string GetTimeUnit(List<CountsSequence> seqList) {
            return MyResources.GetString("DateText");
        }

        /// <summary>
        /// Time of point i as the chart's X axis labels it (see ConvertToLabels).
        /// </summary>
        private string GetTimeStamp(List<CountsSequence> seqList, int i) {
            if (!AreDatesSame(seqList))
                return (i + 1).ToString();
            DateTime date = seqList[0].m_startDate;
            // The date is rebuilt from the start on each call, so stamp i costs i steps.
            for (int j = 0; j < i; j++)
                date = CountsSequence.GetNewDate(date, seqList[0].m_stepv);
            return date.ToString(GetLabelFormat());
        }

        private void saveDataToolStripMenuItem_Click(object sender, EventArgs e) {
            saveFileDialogGraphics.Filter = MyResources.GetString("CSVFilter");
            saveFileDialogGraphics.RestoreDirectory = true;
            // ExportCSV runs only when the user confirms the dialog.
            if (saveFileDialogGraphics.ShowDialog() == DialogResult.OK) //<--this givens the "save as dialog box"
            {
                ExportCSV(saveFileDialogGraphics.FileName);
            }
        }

        private void copydataToolStripMenuItem_Click(object sender, EventArgs e) {
            DataObject dataobject=null;
            dataobject = new DataObject();
            // The same tab-separated text as the export, put on the clipboard as a string.
            dataobject.SetData(GetTextRepresentationOfData("\t"));
            Clipboard.SetDataObject(dataobject);
        }

        /// <summary>
        /// Loads one In and/or Out sequence per tag, depending on m_graphv. With no date list it
        /// loads one sequence over the whole period using its step. Otherwise it loads one hourly
        /// (HOUR) sequence per listed day, from that day to the next. Per tag, In is always added
        /// before Out.
        /// </summary>
        public Graph(GraphParameters @params) {
            CountsSequence csCurrent;
            string strTag;
            int i;
            int j;
            IDataAccess da = null;
            csCurrent = null;
            strTag = null;

            try {
                // Any failure while loading or summing is shown to the user and logged, then
                // rethrown, so the form is not created and InitializeComponent never runs.
                da = DataAccessFactory.Create();
                m_graphParameters = @params;

                m_countersSeqList = new List<CountsSequence>();

                for (j = 0; j < m_graphParameters.m_tags.Count; j++) {
                    strTag = m_graphParameters.m_tags[j];
                    // ENTER_GRAPH adds only In sequences, EXIT_GRAPH only Out sequences, and any
                    // other value adds both. Two tags over three listed days with both directions
                    // make 2 × 3 × 2 = 12 sequences.
                    if (m_graphParameters.m_periodOfInterest.m_dateList.Count == 0) {
                        if (m_graphParameters.m_graphv != GraphVariants.EXIT_GRAPH) {

                            DateTime finishDate = m_graphParameters.m_periodOfInterest.GetFinishDate();
                            DateTime startDate = m_graphParameters.m_periodOfInterest.GetStartDate();
                            csCurrent = da.GetGraphData(strTag, true, startDate, finishDate,
                                                                          m_graphParameters.m_periodOfInterest.GetStep());
                            csCurrent.Label = GetPlainLabel(strTag, true);
                            m_countersSeqList.Add(csCurrent);
                        }
                        if (m_graphParameters.m_graphv != GraphVariants.ENTER_GRAPH) {

                            DateTime finishDate = m_graphParameters.m_periodOfInterest.GetFinishDate();
                            DateTime startDate = m_graphParameters.m_periodOfInterest.GetStartDate();
                            csCurrent = da.GetGraphData(strTag, false, startDate, finishDate,
                                                             m_graphParameters.m_periodOfInterest.GetStep());
                            csCurrent.Label = GetPlainLabel(strTag, false);
                            m_countersSeqList.Add(csCurrent);
                        }
                    }
                    else {
                        for (i = 0; i < m_graphParameters.m_periodOfInterest.m_dateList.Count; i++) {
                            DateTime dtFinish;
                            DateTime dtStart;
                            if (m_graphParameters.m_graphv != GraphVariants.EXIT_GRAPH) {
                                // Each listed day is loaded as the 24 hours from its DateTime,
                                // with an HOUR step no matter what GetStep returns.
                                dtFinish = m_graphParameters.m_periodOfInterest.m_dateList[i].AddDays(1);
                                dtStart = m_graphParameters.m_periodOfInterest.m_dateList[i];
                                csCurrent = da.GetGraphData(strTag, true, dtStart, dtFinish, StepVariants.HOUR);
                                csCurrent.Label = GetPlainLabel(strTag, true);
                                m_countersSeqList.Add(csCurrent);
                            }
                            if (m_graphParameters.m_graphv != GraphVariants.ENTER_GRAPH) {

                                dtFinish = m_graphParameters.m_periodOfInterest.m_dateList[i].AddDays(1);
                                dtStart = m_graphParameters.m_periodOfInterest.m_dateList[i];
                                csCurrent = da.GetGraphData(strTag, false, dtStart, dtFinish, StepVariants.HOUR);
                                csCurrent.Label = GetPlainLabel(strTag, false);
                                m_countersSeqList.Add(csCurrent);
                            }
                        }
                    }
                }
                // Summing only happens for more than one tag; with a date list the sums are made
                // by day, and then every resulting sequence is relabelled from its m_isIn.
                if (m_graphParameters.m_isSum) {
                    if (m_graphParameters.m_tags.Count > 1) {
                        if (m_graphParameters.m_periodOfInterest.m_dateList.Count != 0) {
                            SequenceProcessor.SumListByDays(ref m_countersSeqList, m_graphParameters.m_periodOfInterest.m_dateList);
                        }
                        else {
                            SequenceProcessor.SumList(ref m_countersSeqList);
                        }
                        for (j = 0; j < m_countersSeqList.Count; j++) {
                            m_countersSeqList[j].Label = GetSumLabel(m_graphParameters.m_tags, m_countersSeqList[j].m_isIn);
                        }
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ResourcesDepository.GetString("DataLoadingError"), ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.UpdateDevLog("Error in Graph ctor: "+ex.Message + ". Stack trace: " + ex.StackTrace);
                throw;
            }

            // These display defaults take effect when DrawGraph first runs: an offset of 1, bars
            // rather than lines, and labels on.
            m_offset = 1;

            m_IsLine = false;

            InitializeComponent();

            // The handlers are attached after InitializeComponent, because the chart control only
            // exists from that point.
            zedGraphControlStatistics.ContextMenuStrip.Opened += contextMenuStrip_Opened;
            zedGraphControlStatistics.IsShowPointValues = true;
            zedGraphControlStatistics.IsEnableWheelZoom = false;
            m_isLabels = true;
            zedGraphControlStatistics.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(this.MyContextMenuBuilder);
        }

        /// <summary>
        /// ConvertToLabels must run first, because it may add start dates to sequence labels, and
        /// Draw and TableFilling both use those labels and the X labels it returns.
        /// </summary>
        public void DrawGraph() {
            string[] strLabels = null;
            strLabels = ConvertToLabels();
            Draw(strLabels);
            TableFilling(strLabels);
        }
        /// <summary>
        /// A failure while applying fonts is logged and otherwise ignored, so the chart is still
        /// drawn.
        /// </summary>
        public static void SetFonts(GraphPane myPane) {
            try {
                Program.ApplyGraphFonts(myPane);
            }
            catch (Exception ex) {
                Log.UpdateDevLog("Error in StatisticsGraphics,SetFonts "+ex.Message);
            }
        }

        /// <summary>
        /// Builds the File, Options and Edit menus with MDI merge settings, and a two-tab control
        /// holding the chart and the read-only grid. It wires the menu, load, paint and drag
        /// handlers, and AllowDrop lets the form receive drops.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = null;
            this.components = new System.ComponentModel.Container();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(Graph));
            this.zedGraphControlStatistics = new ZedGraph.ZedGraphControl();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setparametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copydataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fontSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialogGraphics = new System.Windows.Forms.SaveFileDialog();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.tcGraph = new System.Windows.Forms.TabControl();
            this.tpGraph = new System.Windows.Forms.TabPage();
            this.tpTable = new System.Windows.Forms.TabPage();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.menuStrip1.SuspendLayout();
            this.tcGraph.SuspendLayout();
            this.tpGraph.SuspendLayout();
            this.tpTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // zedGraphControlStatistics
            // 
            this.zedGraphControlStatistics.AccessibleDescription = null;
            this.zedGraphControlStatistics.AccessibleName = null;
            resources.ApplyResources(this.zedGraphControlStatistics, "zedGraphControlStatistics");
            this.zedGraphControlStatistics.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.zedGraphControlStatistics.BackgroundImage = null;
            this.zedGraphControlStatistics.Font = null;
            this.zedGraphControlStatistics.Name = "zedGraphControlStatistics";
            this.zedGraphControlStatistics.ScrollGrace = 0D;
            this.zedGraphControlStatistics.ScrollMaxX = 0D;
            this.zedGraphControlStatistics.ScrollMaxY = 0D;
            this.zedGraphControlStatistics.ScrollMaxY2 = 0D;
            this.zedGraphControlStatistics.ScrollMinX = 0D;
            this.zedGraphControlStatistics.ScrollMinY = 0D;
            this.zedGraphControlStatistics.ScrollMinY2 = 0D;
            // 
            // menuStrip1
            // 
            this.menuStrip1.AccessibleDescription = null;
            this.menuStrip1.AccessibleName = null;
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.BackgroundImage = null;
            this.menuStrip1.Font = null;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.editToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.AccessibleDescription = null;
            this.fileToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.BackgroundImage = null;
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.saveDataToolStripMenuItem});
            this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.fileToolStripMenuItem.MergeIndex = 1;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.AccessibleDescription = null;
            this.saveToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.BackgroundImage = null;
            this.saveToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.saveToolStripMenuItem.MergeIndex = 2;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveDataToolStripMenuItem
            // 
            this.saveDataToolStripMenuItem.AccessibleDescription = null;
            this.saveDataToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.saveDataToolStripMenuItem, "saveDataToolStripMenuItem");
            this.saveDataToolStripMenuItem.BackgroundImage = null;
            this.saveDataToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.saveDataToolStripMenuItem.MergeIndex = 2;
            this.saveDataToolStripMenuItem.Name = "saveDataToolStripMenuItem";
            this.saveDataToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.saveDataToolStripMenuItem.Click += new System.EventHandler(this.saveDataToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.AccessibleDescription = null;
            this.optionsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
            this.optionsToolStripMenuItem.BackgroundImage = null;
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setparametersToolStripMenuItem});
            this.optionsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.optionsToolStripMenuItem.MergeIndex = 1;
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // setparametersToolStripMenuItem
            // 
            this.setparametersToolStripMenuItem.AccessibleDescription = null;
            this.setparametersToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.setparametersToolStripMenuItem, "setparametersToolStripMenuItem");
            this.setparametersToolStripMenuItem.BackgroundImage = null;
            this.setparametersToolStripMenuItem.Name = "setparametersToolStripMenuItem";
            this.setparametersToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.setparametersToolStripMenuItem.Click += new System.EventHandler(this.SetParametersToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.AccessibleDescription = null;
            this.editToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            this.editToolStripMenuItem.BackgroundImage = null;
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyImageToolStripMenuItem,
            this.copydataToolStripMenuItem,
            this.fontSettingsToolStripMenuItem});
            this.editToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.editToolStripMenuItem.MergeIndex = 1;
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // copyImageToolStripMenuItem
            // 
            this.copyImageToolStripMenuItem.AccessibleDescription = null;
            this.copyImageToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.copyImageToolStripMenuItem, "copyImageToolStripMenuItem");
            this.copyImageToolStripMenuItem.BackgroundImage = null;
            this.copyImageToolStripMenuItem.Name = "copyImageToolStripMenuItem";
            this.copyImageToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.copyImageToolStripMenuItem.Click += new System.EventHandler(this.copyImageToolStripMenuItem_Click);
            // 
            // copydataToolStripMenuItem
            // 
            this.copydataToolStripMenuItem.AccessibleDescription = null;
            this.copydataToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.copydataToolStripMenuItem, "copydataToolStripMenuItem");
            this.copydataToolStripMenuItem.BackgroundImage = null;
            this.copydataToolStripMenuItem.Name = "copydataToolStripMenuItem";
            this.copydataToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.copydataToolStripMenuItem.Click += new System.EventHandler(this.copydataToolStripMenuItem_Click);
            // 
            // fontSettingsToolStripMenuItem
            // 
            this.fontSettingsToolStripMenuItem.AccessibleDescription = null;
            this.fontSettingsToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.fontSettingsToolStripMenuItem, "fontSettingsToolStripMenuItem");
            this.fontSettingsToolStripMenuItem.BackgroundImage = null;
            this.fontSettingsToolStripMenuItem.Name = "fontSettingsToolStripMenuItem";
            this.fontSettingsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.fontSettingsToolStripMenuItem.Click += new System.EventHandler(this.fontSettingsToolStripMenuItem_Click);
            // 
            // saveFileDialogGraphics
            // 
            resources.ApplyResources(this.saveFileDialogGraphics, "saveFileDialogGraphics");
            // 
            // tcGraph
            // 
            this.tcGraph.AccessibleDescription = null;
            this.tcGraph.AccessibleName = null;
            resources.ApplyResources(this.tcGraph, "tcGraph");
            this.tcGraph.BackgroundImage = null;
            this.tcGraph.Controls.Add(this.tpGraph);
            this.tcGraph.Controls.Add(this.tpTable);
            this.tcGraph.Font = null;
            this.tcGraph.Multiline = true;
            this.tcGraph.Name = "tcGraph";
            this.tcGraph.SelectedIndex = 0;
            // 
            // tpGraph
            // 
            this.tpGraph.AccessibleDescription = null;
            this.tpGraph.AccessibleName = null;
            resources.ApplyResources(this.tpGraph, "tpGraph");
            this.tpGraph.BackgroundImage = null;
            this.tpGraph.Controls.Add(this.zedGraphControlStatistics);
            this.tpGraph.Font = null;
            this.tpGraph.Name = "tpGraph";
            this.tpGraph.UseVisualStyleBackColor = true;
            // 
            // tpTable
            // 
            this.tpTable.AccessibleDescription = null;
            this.tpTable.AccessibleName = null;
            resources.ApplyResources(this.tpTable, "tpTable");
            this.tpTable.BackgroundImage = null;
            this.tpTable.Controls.Add(this.dgv);
            this.tpTable.Font = null;
            this.tpTable.Name = "tpTable";
            this.tpTable.UseVisualStyleBackColor = true;
            // 
            // dgv
            // 
            this.dgv.AccessibleDescription = null;
            this.dgv.AccessibleName = null;
            resources.ApplyResources(this.dgv, "dgv");
            this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv.BackgroundImage = null;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Font = null;
            this.dgv.Name = "dgv";
            this.dgv.ReadOnly=true;
            this.dgv.Paint += new System.Windows.Forms.PaintEventHandler(this.dgv_Paint);
            // 
            // Graph
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.tcGraph);
            this.Controls.Add(this.menuStrip1);
            this.Icon = null;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Graph";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.Graph_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Graph_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Graph_DragEnter);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tcGraph.ResumeLayout(false);
            this.tpGraph.ResumeLayout(false);
            this.tpGraph.PerformLayout();
            this.tpTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // The finally block makes base.Dispose(true) run even if ReleaseResources throws.
                try 
	            {
                    ReleaseResources();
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

        private void ReleaseResources() {
        }
    }
}
