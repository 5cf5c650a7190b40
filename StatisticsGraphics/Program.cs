/*
 * Starts the statistics graphics application and holds the static chart helpers that its form
 * uses. Main sets the culture and working directory, passes a native log setting to NativeLog.dll
 * and frees that buffer, prepares graphics settings, then runs Form1. Three predicates test
 * whether a CountsSequence's step and date range cover exactly one day, month or year. The other
 * helpers localize the chart's context menu, toggle value labels and copy stored fonts onto a
 * GraphPane.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using StatisticsGraphicsBusiness;
using ZedGraph;

namespace StatisticsGraphics
{
    internal static unsafe class Program
    {
        [DllImport("NativeLog.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetNativeDevLog(sbyte* settings);

        [DllImport("msvcr100.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
        private static extern void FreeNative(void* memory);

        /// <summary>
        /// True only for an hourly step whose start and finish share year and month and whose
        /// finish day number is one past the start's, e.g. 5 March to 6 March. Only day numbers are
        /// compared, so times of day are ignored.
        /// </summary>
        internal static bool IsDaySplitByHours(CountsSequence seq)
        {
            if (seq.m_stepv == StepVariants.HOUR &&
                    seq.m_startDate.Year == seq.m_finishDate.Year &&
                    seq.m_startDate.Month == seq.m_finishDate.Month)
            {
                if (seq.m_startDate.AddDays(1).Day == seq.m_finishDate.Day)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for a weekly or daily step when both dates share a year and the finish equals the
        /// start plus exactly one calendar month, e.g. 1 March 00:00 to 1 April 00:00.
        /// </summary>
        internal static bool IsMonthSplitByWeeksOrDays(CountsSequence seq)
        {
            if ((seq.m_stepv == StepVariants.WEEK) ||
                    (seq.m_stepv == StepVariants.DAY))
            {
                if (seq.m_startDate.Year == seq.m_finishDate.Year)
                {
                    if ((seq.m_startDate.AddMonths(1)).CompareTo(seq.m_finishDate) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True for a monthly or quarterly step when the finish equals the start plus exactly one
        /// year; no same-year test is made here.
        /// </summary>
        internal static bool IsYearSplitByQuartersOrMonths(CountsSequence seq)
        {
            if ((seq.m_stepv == StepVariants.MONTH) ||
                    (seq.m_stepv == StepVariants.QUARTER))
            {
                if ((seq.m_startDate.AddYears(1)).CompareTo(seq.m_finishDate) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        [STAThread]
        internal static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Culture is set before any resource string is read below, so later culture-dependent
            // lookups on this thread use it.
            PeopleCounterFunctions.CultureManager.SetCurrentThreadCulture(System.Threading.Thread.CurrentThread);
            // Makes relative paths resolve against the executable's folder, however the process
            // was launched.
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            sbyte* developerNativeLogSettings = PeopleCounterFunctions.CvtFunctions.ConvertToCharArray(PeopleCounterFunctions.ResourcesDepository.GetString("DeveloperNativeLog"));
            // The converted buffer is released through the C runtime's free as soon as the native
            // call returns, so it must not be used afterwards.
            SetNativeDevLog(developerNativeLogSettings);
            FreeNative(developerNativeLogSettings);
            PeopleCounterFunctions.OfficeSettings officeSettings = null;

            // Graphics settings are recreated and their file permissions adjusted before the form
            // is created.
            officeSettings = PeopleCounterFunctions.OfficeSettings.Create();
            officeSettings.RecreateGraphicsSettings();
            PeopleCounterFunctions.FilePermissions.FixGraphicsSettingsPermissions();
            Application.Run(new Form1());
            return 0;
        }

        /// <summary>
        /// Walks the chart's context menu by Tag: items tagged copy or set_default are removed, six
        /// other tags get localized text, and remaining items are left alone. A Tag that is not a
        /// string makes the cast throw InvalidCastException.
        /// </summary>
        internal static void LocalizeContextMenu(object sender, EventArgs e, ZedGraphControl zedGraphControlStatistics)
        {
            for (int a = 0; a < zedGraphControlStatistics.ContextMenuStrip.Items.Count; a++)
            {
                if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "copy" || (string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "set_default")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items.Remove(zedGraphControlStatistics.ContextMenuStrip.Items[a]);
                    // Removal shifts later items down one slot, so the index steps back to recheck
                    // that slot; e.g. with copy, set_default, print, both removals happen at index
                    // 0 before print is relabeled.
                    a--;
                }
                else if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "save_as")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items[a].Text = MyResources.GetString("SaveAs");
                }
                else if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "page_setup")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items[a].Text = MyResources.GetString("PageSetup");
                }
                else if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "print")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items[a].Text = MyResources.GetString("Print");
                }
                else if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "undo_all")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items[a].Text = MyResources.GetString("UndoAll");
                }
                else if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "show_val")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items[a].Text = MyResources.GetString("ShowVal");
                }
                else if ((string)zedGraphControlStatistics.ContextMenuStrip.Items[a].Tag == "unzoom")
                {
                    zedGraphControlStatistics.ContextMenuStrip.Items[a].Text = MyResources.GetString("UnZoom");
                }
            }
        }

        /// <summary>
        /// The sender is cast to ToolStripMenuItem, and _isLabels becomes the inverse of its
        /// current Checked value.
        /// </summary>
        internal static void ToggleValueLabels(object sender, EventArgs e, ZedGraphControl zedGraphControlStatistics, ref bool _isLabels, bool _line, double _offset)
        {
            ToolStripMenuItem t = null;
            t = (ToolStripMenuItem)sender;
            if (t != null)
            {
                _isLabels = !t.Checked;
                if (!_isLabels)
                {
                    // Clearing GraphObjList removes every graph object on the pane, not only value
                    // labels.
                    zedGraphControlStatistics.GraphPane.GraphObjList.Clear();
                }
                else
                {
                    BarItem _bBar;
                    // Bar mode labels all bars with whole-number text; line mode casts every curve
                    // to LineItem and labels each point. With no curves nothing is added, but the
                    // pane still refreshes.
                    if (zedGraphControlStatistics.GraphPane.CurveList.Count != 0 && !_line)
                    {
                        _bBar = (BarItem)zedGraphControlStatistics.GraphPane.CurveList[zedGraphControlStatistics.GraphPane.CurveList.Count - 1];
                        BarItem.CreateBarLabels(zedGraphControlStatistics.GraphPane, false, "f0");
                    }
                    else if (zedGraphControlStatistics.GraphPane.CurveList.Count != 0 && _line == true)
                    {
                        for (int a = 0; a < zedGraphControlStatistics.GraphPane.CurveList.Count; a++)
                        {
                            // _offset is a by-value parameter here, so the offset each curve
                            // computes goes no further than this method.
                            ShowPointLabels(zedGraphControlStatistics.GraphPane, (LineItem)zedGraphControlStatistics.GraphPane.CurveList[a], ref _offset);
                        }
                    }
                }
                zedGraphControlStatistics.Refresh();
            }
        }

        /// <summary>
        /// Adds one vertical label per point showing Y to two decimals, raised above the point by
        /// 3% of the value axis range, e.g. Min 0 and Max 200 give an offset of 6.
        /// </summary>
        internal static void ShowPointLabels(GraphPane myPane, LineItem line, ref double offset)
        {
            Scale xScale = line.ValueAxis(myPane).Scale;
            TextObj tObj;
            offset = (xScale.Max - xScale.Min) * 0.03f;
            PointPair pt;
            tObj = null;
            for (int a = 0; a < line.Points.Count; a++)
            {
                pt = line.Points[a];
                // The x coordinate is the point's 1-based index, not pt.X.
                tObj = new TextObj(pt.Y.ToString("f2"), a + 1, pt.Y + offset, CoordType.AxisXYScale, AlignH.Left, AlignV.Center);
                tObj.ZOrder = ZOrder.A_InFront;
                tObj.FontSpec.Border.IsVisible = false;
                tObj.FontSpec.Fill.IsVisible = false;
                tObj.FontSpec.Angle = 90.0F;
                myPane.GraphObjList.Add(tObj);
            }
            // Extra grace at the top of the Y scale leaves room for labels above the tallest
            // point.
            myPane.YAxis.Scale.MaxGrace = 0.2;
        }

        internal static void ApplyFont(FontSpec font, PeopleCounterFunctions.OfficeSettings.Font fontSrc)
        {
            font.Family = fontSrc.Family;
            // The saved size is a whole number of points.
            font.Size = fontSrc.Size;
            font.IsBold = fontSrc.IsBold;
            font.IsItalic = fontSrc.IsItalic;
            font.IsUnderline = fontSrc.IsUnderline;
        }

        /// <summary>
        /// Reads a fresh OfficeSettings on each call and copies its six stored fonts onto the
        /// pane's title, axis tick labels, axis titles and legend.
        /// </summary>
        internal static void ApplyGraphFonts(GraphPane myPane)
        {
            PeopleCounterFunctions.OfficeSettings officeSettings = null;
            officeSettings = PeopleCounterFunctions.OfficeSettings.Create();
            PeopleCounterFunctions.OfficeSettings.Font font = officeSettings.Title;
            ApplyFont(myPane.Title.FontSpec, font);
            PeopleCounterFunctions.OfficeSettings.Font xLabels = officeSettings.XLabels;
            ApplyFont(myPane.XAxis.Scale.FontSpec, xLabels);
            PeopleCounterFunctions.OfficeSettings.Font yLabels = officeSettings.YLabels;
            ApplyFont(myPane.YAxis.Scale.FontSpec, yLabels);
            PeopleCounterFunctions.OfficeSettings.Font xTitle = officeSettings.XTitle;
            ApplyFont(myPane.XAxis.Title.FontSpec, xTitle);
            PeopleCounterFunctions.OfficeSettings.Font yTitle = officeSettings.YTitle;
            ApplyFont(myPane.YAxis.Title.FontSpec, yTitle);
            PeopleCounterFunctions.OfficeSettings.Font legend = officeSettings.Legend;
            ApplyFont(myPane.Legend.FontSpec, legend);
        }
    }
}
