/*
 * Drives the StatisticsGraphics desktop forms without showing them, through FormDriver. FormDriver
 * calls private handlers by name, reads private controls and fields, and its Click returns a list
 * of texts that the tests compare with the message resources. Each test runs in a fresh TestFolder
 * with the ImportedReports data and newly created graphics settings. Parameters fills
 * GraphParameters as the parameter form would, Drawn turns them into a drawn Graph, and Values,
 * TableRow and Pane read the ZedGraph pane and the table back. Tests cover choosing and caching
 * the data source, drawing, copy and paste of series, chart options, CSV export, fonts and error
 * messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PeopleCounterFunctions;
using StatisticsGraphics;
using StatisticsGraphicsBusiness;
using StatisticsGraphicsInfrastructure;
using Xunit;
using ZedGraph;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// StatisticsGraphics through its forms' own handlers, on the reports ImportedReports loads
    /// (ShopA-1: 12 in / 7 out at 2009-01-05 10:00, 5/4 at 11:00, 8/6 at 2009-01-06 10:00;
    /// ShopA-2: 3/2 at 2009-01-05 10:00). Drawing starts behind the licence check of the counters
    /// tree, with the tags set as the tree sets them.
    /// </summary>
    public class StatisticsGraphicsTests : TestFolder, IClassFixture<StatisticsGraphicsTests.Data>
    {
        /// <summary>
        /// Reuses the imported reports fixture, so the passages listed in the class summary are
        /// loaded once for the class.
        /// </summary>
        public class Data : ImportedReports { }

        /// <summary>
        /// The day of the ShopA passages at 10:00 and 11:00.
        /// </summary>
        static readonly DateTime Day = new DateTime(2009, 1, 5);

        public StatisticsGraphicsTests(Data data)
        {
            // As Program.Main: fresh graphics settings in this program folder.
            OfficeSettings.Create().Dispose();
            OfficeSettings.Create().RecreateGraphicsSettings();
        }

        /// <summary>
        /// Localised texts are read from the program's resources, so the assertions hold in any UI
        /// language.
        /// </summary>
        static string Text(string name)
        {
            return MyResources.GetString(name);
        }

        /// <summary>
        /// Writes the chosen data source and folder into the office settings before a form reads
        /// them; Save must succeed or the test stops here.
        /// </summary>
        static void UseSource(OfficeSettings.DataAccessType source, string folder)
        {
            OfficeSettings settings = OfficeSettings.Create();
            settings.DataAccess = source;
            settings.ReportFolder = folder;
            Assert.True(settings.Save());
        }

        /// <summary>
        /// Tags are given as the counters tree sets them, such as "ShopA-1"; the step is set before
        /// the start and finish dates.
        /// </summary>
        static GraphParameters Parameters(StepVariants step, DateTime start, DateTime finish, GraphVariants variant, bool isSum, params string[] tags)
        {
            GraphParameters parameters = new GraphParameters { m_graphv = variant, m_isSum = isSum, m_tags = tags.ToList() };
            parameters.m_periodOfInterest.SetStep(step);
            parameters.m_periodOfInterest.SetStartDate(start);
            parameters.m_periodOfInterest.SetFinishDate(finish);
            return parameters;
        }

        static Graph Drawn(GraphParameters parameters)
        {
            // The Graph form is never shown here; DrawGraph fills the chart and the table on its
            // controls directly.
            Graph graph = new Graph(parameters);
            graph.DrawGraph();
            return graph;
        }

        static GraphPane Pane(Graph graph)
        {
            // The chart control is found by its designer name.
            return FormDriver.Control<ZedGraphControl>(graph, "zedGraphControlStatistics").GraphPane;
        }

        // the chart as it is drawn, as PNG
        static byte[] Picture(Graph graph)
        {
            // The stream and the rendered image are both disposed; ToArray copies the bytes out
            // before that happens.
            using (MemoryStream png = new MemoryStream())
            using (System.Drawing.Image image = Pane(graph).GetImage())
            {
                image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        static double[] Values(Graph graph, int curve)
        {
            CurveItem item = Pane(graph).CurveList[curve];
            // Returns the Y of every point of one curve, in order; curves are indexed in the order
            // they were added.
            return Enumerable.Range(0, item.Points.Count).Select(i => item.Points[i].Y).ToArray();
        }

        static string[] TableRow(Graph graph, int row)
        {
            DataGridViewRow cells = FormDriver.Control<DataGridView>(graph, "dgv").Rows[row];
            // Cell values are cast to string, so rows are compared as text such as "12" or
            // "10:00".
            return cells.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray();
        }

        /// <summary>
        /// Expected hourly series for one day: all 24 hours are zero except 10:00 and 11:00; for
        /// example, Hours(12, 5) is ShopA-1 incoming.
        /// </summary>
        static double[] Hours(int hour10, int hour11)
        {
            double[] values = new double[24];
            values[10] = hour10;
            values[11] = hour11;
            return values;
        }

        /// <summary>
        /// Encrypted reports in a shared folder, as the counters send them.
        /// </summary>
        string SharedFolder()
        {
            // The reports are encrypted with "pw", the key written as the decode password, so
            // building the cache can decrypt them.
            SetDecodeKeys("pw");
            Directory.CreateDirectory("shared");
            File.WriteAllText(Path.Combine("shared", "Shop-1__20090101_100000__20090101_110000.dat"),
                Encrypt("pw", "Shop-1_2009-01-01:10-00-00_2009-01-01:11-00-00\r\n2009-01-01:10-30-00 5 3\r\n"));
            File.WriteAllText(Path.Combine("shared", "Shop-2__20090102_100000__20090102_110000.dat"),
                Encrypt("pw", "Shop-2_2009-01-02:10-00-00_2009-01-02:11-00-00\r\n2009-01-02:10-30-00 4 1\r\n"));
            // An absolute path, as the location form and the settings store it.
            return Path.Combine(Folder, "shared");
        }

        static List<string> Start(Form1 form)
        {
            // Starting means running the form's Shown handler, where the data source is checked;
            // the returned list holds the messages shown meanwhile.
            return FormDriver.Click(form, "Form1_Shown");
        }

        static bool IsReady(Form1 form)
        {
            return FormDriver.Control<bool>(form, "m_isDataSourceReady");
        }

        [Fact]
        public void StartFindsTheOnlineSourceReadyAndBuildsTheCacheOfASharedFolder()
        {
            using (Form1 form = new Form1())
            {
                // With default settings the online source is ready at once and no message is
                // shown.
                Assert.Empty(Start(form));
                Assert.True(IsReady(form));
            }

            string shared = SharedFolder();
            UseSource(OfficeSettings.DataAccessType.Cache, shared);
            using (Form1 form = new Form1())
            {
                Assert.Empty(Start(form));
                Assert.True(IsReady(form));
                // The cache has one file per report, with the tags in lower case; the shared
                // folder keeps its own files.
                Assert.Equal(new[] { "shop-1", "shop-2" }, form.m_cacheFiles.Cast<FileStruct>().Select(f => f.m_tag).OrderBy(t => t));
                Assert.Equal(2, Directory.GetFiles(shared, "*.dat").Length);
            }
        }

        [Fact]
        public void ChosenLocationIsSavedCheckedAndCachedAndGivesItsKindOfDataAccess()
        {
            string shared = SharedFolder();
            using (Form1 form = new Form1())
            {
                Start(form);
                // The menu opens StatisticLocation as an MDI child of the main form.
                FormDriver.Click(form, "chooseLocationToolStripMenuItem_Click");
                Form location = form.MdiChildren.Single(f => f is SharedForms.StatisticLocation);
                FormDriver.Control<RadioButton>(location, "sharedRadioButton").Checked = true;
                FormDriver.Control<TextBox>(location, "folderTextBox").Text = shared;
                // OK saves the choice, checks the folder and builds the cache in one step; after
                // that the factory returns StatsAccess.
                FormDriver.Click(location, "okButton_Click");

                Assert.Equal(OfficeSettings.DataAccessType.Cache, OfficeSettings.Create().DataAccess);
                Assert.Equal(shared, OfficeSettings.Create().ReportFolder);
                Assert.True(IsReady(form));
                Assert.Equal(2, form.m_cacheFiles.Count);
                Assert.IsType<StatsAccess>(DataAccessFactory.Create());

                FormDriver.Click(form, "chooseLocationToolStripMenuItem_Click");
                location = form.MdiChildren.Single(f => f is SharedForms.StatisticLocation);
                // Choosing online switches to the database: the settings read DB and the factory
                // creates DBAccess.
                FormDriver.Control<RadioButton>(location, "onlineRadioButton").Checked = true;
                FormDriver.Click(location, "okButton_Click");
                Assert.Equal(OfficeSettings.DataAccessType.DB, OfficeSettings.Create().DataAccess);
                Assert.IsType<DBAccess>(DataAccessFactory.Create());
            }
        }

        [Fact]
        public void DrawOpensAGraphOfTheCountsOfEachTagWithItsTable()
        {
            using (Form1 form = new Form1())
            {
                DefaultParameters parameters = new DefaultParameters();
                parameters.MdiParent = form;
                // Setting these controls can open message boxes; ClosingMessageBoxes closes them
                // so the test is not blocked.
                FormDriver.ClosingMessageBoxes(() =>
                {
                    // Combo indexes are taken from the enum values, so the test relies on the
                    // combo entries following the enum order.
                    FormDriver.Control<ComboBox>(parameters, "comboBoxStep").SelectedIndex = (int)StepVariants.HOUR;
                    FormDriver.Control<DateTimePicker>(parameters, "dateTimePickerBegin").Value = Day;
                    FormDriver.Control<DateTimePicker>(parameters, "dateTimePickerEnd").Value = Day.AddDays(1);
                    FormDriver.Control<ComboBox>(parameters, "comboBoxType").SelectedIndex = (int)GraphVariants.ENTER_EXIT_GRAPH;
                    FormDriver.Control<RadioButton>(parameters, "rbSeparately").Checked = true;
                });
                // The tags are set straight on the parameters, as the counters tree would set
                // them.
                parameters.m_graphParameters.m_tags = new List<string> { "ShopA-1", "ShopA-2" };

                Assert.Empty(FormDriver.Click(parameters, "buttonDraw_Click"));

                Graph graph = (Graph)form.MdiChildren.Single(f => f is Graph);
                // Drawn separately, each tag gets an enter curve and an exit curve, in tag order:
                // ShopA-1 in 12/5 and out 7/4, then ShopA-2 in 3/0 and out 2/0.
                Assert.Equal(new[] { Hours(12, 5), Hours(7, 4), Hours(3, 0), Hours(2, 0) }, Enumerable.Range(0, 4).Select(i => Values(graph, i)));
                Assert.Equal(new[] { Text("EnterText") + " ShopA-1", Text("ExitText") + " ShopA-1", Text("EnterText") + " ShopA-2", Text("ExitText") + " ShopA-2" },
                    Pane(graph).CurveList.Select(c => c.Label.Text));
                // Table row 0 holds the time labels, followed by one row per curve, so row 1 is
                // ShopA-1 enter and row 4 is ShopA-2 exit; column 10 is 10:00.
                Assert.Equal("10:00", TableRow(graph, 0)[10]);
                Assert.Equal(new[] { "12", "5" }, TableRow(graph, 1).Skip(10).Take(2));
                Assert.Equal(new[] { "2", "0" }, TableRow(graph, 4).Skip(10).Take(2));
            }
        }

        [Fact]
        public void SetParametersReopensTheParametersOfTheGraph()
        {
            using (Form1 form = new Form1())
            {
                GraphParameters parameters = Parameters(StepVariants.DAY, Day, Day.AddDays(2), GraphVariants.ENTER_GRAPH, true, "ShopA-1");
                Graph graph = Drawn(parameters);
                graph.MdiParent = form;
                graph.Show();

                // The graph's menu closes the graph and opens DefaultParameters holding the very
                // same GraphParameters object.
                FormDriver.Click(graph, "SetParametersToolStripMenuItem_Click");

                Assert.Same(parameters, ((DefaultParameters)form.MdiChildren.Single(f => f is DefaultParameters)).m_graphParameters);
                Assert.DoesNotContain(graph, form.MdiChildren);
            }
        }

        [Fact]
        public void PastedSeriesJoinAGraphOfTheSameTimelineOnly()
        {
            Graph first = Drawn(Parameters(StepVariants.HOUR, Day, Day.AddDays(1), GraphVariants.ENTER_GRAPH, true, "ShopA-1"));
            Graph second = Drawn(Parameters(StepVariants.HOUR, Day, Day.AddDays(1), GraphVariants.ENTER_GRAPH, true, "ShopA-2"));
            Graph other = Drawn(Parameters(StepVariants.DAY, Day, Day.AddDays(2), GraphVariants.ENTER_GRAPH, true, "ShopA-2"));

            // Copying from one graph and pasting into another with the same hourly timeline adds
            // the copied curve after the existing one.
            FormDriver.Click(first, "Copy");
            Assert.Empty(FormDriver.Click(second, "Paste"));
            Assert.Equal(new[] { Hours(3, 0), Hours(12, 5) }, new[] { Values(second, 0), Values(second, 1) });
            // A second paste still leaves two curves.
            FormDriver.Click(second, "Paste");
            Assert.Equal(2, Pane(second).CurveList.Count);

            // A daily graph over two days does not match the copied 24 hours in length, so the
            // paste is refused with the lengths message and the graph keeps its one curve.
            Assert.Equal(new[] { Text("LengthsErrorText") }, FormDriver.Click(other, "Paste"));
            Assert.Single(Pane(other).CurveList);
        }

        [Fact]
        public void ChartShowsBarsOrLinesWithValueLabelsHintsAndALocalisedMenu()
        {
            Graph graph = Drawn(Parameters(StepVariants.HOUR, Day, Day.AddDays(1), GraphVariants.ENTER_GRAPH, true, "ShopA-1"));
            ZedGraphControl chart = FormDriver.Control<ZedGraphControl>(graph, "zedGraphControlStatistics");
            // By default the chart draws bars, with value label objects on the pane.
            Assert.IsType<BarItem>(Pane(graph).CurveList[0]);
            Assert.NotEmpty(Pane(graph).GraphObjList);

            // The handlers read the sender's Checked state: an unchecked ShowLines switches to
            // lines and still keeps one label per hour, 24 in all.
            FormDriver.Call<object>(graph, "ShowLines", new ToolStripMenuItem { Checked = false }, EventArgs.Empty);
            Assert.IsType<LineItem>(Pane(graph).CurveList[0]);
            Assert.Equal(24, Pane(graph).GraphObjList.Count);
            byte[] labelled = Picture(graph);
            // A checked ShowLabels removes the labels, and the rendered PNG changes with them.
            FormDriver.Call<object>(graph, "ShowLabels", new ToolStripMenuItem { Checked = true }, EventArgs.Empty);
            Assert.Empty(Pane(graph).GraphObjList);
            Assert.NotEqual(labelled, Picture(graph));
            // The hint for point 10 of the first curve is its value, 12.
            Assert.Equal("12", FormDriver.Call<string>(graph, "MouseHintHandler", chart, Pane(graph), Pane(graph).CurveList[0], 10));

            // ZedGraph's own private Opening handler builds its default menu items first; the
            // graph's Opened handler then adjusts them.
            typeof(ZedGraphControl).GetMethod("contextMenuStrip1_Opening", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(chart, new object[] { chart.ContextMenuStrip, new System.ComponentModel.CancelEventArgs() });
            FormDriver.Call<object>(graph, "contextMenuStrip_Opened", chart.ContextMenuStrip, EventArgs.Empty);
            List<ToolStripItem> items = chart.ContextMenuStrip.Items.Cast<ToolStripItem>().ToList();
            // The copy and set-default items are removed, save-as and unzoom are relabelled from
            // the resources, and a paste item is added.
            Assert.DoesNotContain(items, i => (string)i.Tag == "copy" || (string)i.Tag == "set_default");
            Assert.Equal(Text("SaveAs"), items.Single(i => (string)i.Tag == "save_as").Text);
            Assert.Equal(Text("UnZoom"), items.Single(i => (string)i.Tag == "unzoom").Text);
            Assert.Contains(items, i => i.Text == Text("PastText"));
        }

        [Fact]
        public void SavedDataIsTheTableWithItsTimeColumn()
        {
            // Not summed, two tags, daily: rows run from the start day to the day before the
            // finish, with one column per tag after the date.
            Graph graph = Drawn(Parameters(StepVariants.DAY, new DateTime(2009, 1, 4), new DateTime(2009, 1, 8), GraphVariants.ENTER_GRAPH, false, "ShopA-1", "ShopA-2"));

            // ExportCSV writes tab-separated Unicode text; its header line ends with a tab, and
            // its data lines do not.
            FormDriver.Call<object>(graph, "ExportCSV", "data.csv");

            Assert.Equal(new[]
            {
                Text("DateText") + "\t" + Text("EnterText") + " ShopA-1\t" + Text("EnterText") + " ShopA-2\t",
                "04.01.2009\t0\t0", "05.01.2009\t17\t3", "06.01.2009\t8\t0", "07.01.2009\t0\t0",
            }, File.ReadAllLines("data.csv", System.Text.Encoding.Unicode));
        }

        [Fact]
        public void ChosenFontIsSavedAndOnTheChartAfterARestart()
        {
            Graph graph = Drawn(Parameters(StepVariants.HOUR, Day, Day.AddDays(1), GraphVariants.ENTER_GRAPH, true, "ShopA-1"));
            // The font form edits the chart it is given. Load fills its list of chart texts, and
            // entry 5 must be the legend, because the legend font set on the pane next is what
            // gets saved.
            FontSettings fonts = new FontSettings(FormDriver.Control<ZedGraphControl>(graph, "zedGraphControlStatistics"));
            FormDriver.Click(fonts, "FontSettings_Load");
            FormDriver.Control<ListBox>(fonts, "lbChooseFontSpec").SelectedIndex = 5;
            Pane(graph).Legend.FontSpec.Family = "DejaVu Serif";
            Pane(graph).Legend.FontSpec.Size = 12;

            // Change opens the font dialog, which ClosingFontDialog answers with OK, and the
            // chosen font is saved.
            ClosingFontDialog(() => FormDriver.Click(fonts, "btnChange_Click"));

            // Disposing the settings and creating them again imitates a restart, so the legend
            // font is read back from the saved settings.
            OfficeSettings.Create().Dispose();
            OfficeSettings.Font legend = OfficeSettings.Create().Legend;
            Assert.Equal("DejaVu Serif 12 False False False", legend.Family + " " + legend.Size + " " + legend.IsBold + " " + legend.IsItalic + " " + legend.IsUnderline);
            // A newly drawn graph takes up the saved legend font.
            Graph restarted = Drawn(Parameters(StepVariants.HOUR, Day, Day.AddDays(1), GraphVariants.ENTER_GRAPH, true, "ShopA-1"));
            Assert.Equal("DejaVu Serif", Pane(restarted).Legend.FontSpec.Family);
            Assert.Equal(12, Pane(restarted).Legend.FontSpec.Size);
        }

        /// <summary>
        /// Runs the action, answering the font dialog it opens with OK.
        /// </summary>
        static void ClosingFontDialog(Action action)
        {
            // A WinForms timer ticks through the UI thread's message loop, which keeps running
            // inside a modal dialog, so it can close the dialog while action is still waiting on
            // it.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Setting DialogResult on a modal form ends its ShowDialog with that result.
                    dialog.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            // The timer is stopped and disposed even if action throws, so it never answers dialogs
            // opened later.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
        }
        [Fact]
        public void AnUpToDateCacheIsNotRebuiltAndAnEmptyFolderIsRefused()
        {
            string shared = SharedFolder();
            UseSource(OfficeSettings.DataAccessType.Cache, shared);
            using (Form1 form = new Form1())
            {
                Start(form);
            }
            // A cached file gets a fixed write time; if starting rebuilt the cache, the file would
            // be rewritten and its time would change.
            string cached = Directory.GetFiles(Path.Combine("Cache"), "*.dat", SearchOption.AllDirectories).First();
            File.SetLastWriteTimeUtc(cached, new DateTime(2010, 1, 1));

            using (Form1 form = new Form1())
            {
                Assert.Empty(Start(form));
                Assert.True(IsReady(form));
                Assert.Equal(2, form.m_cacheFiles.Count);
            }
            Assert.Equal(new DateTime(2010, 1, 1), File.GetLastWriteTimeUtc(cached));
            Assert.Equal(2, Directory.GetFiles(shared, "*.dat").Length);

            Directory.CreateDirectory("empty");
            // A folder with no reports gives the folder-empty message and leaves the source not
            // ready.
            UseSource(OfficeSettings.DataAccessType.Cache, Path.Combine(Folder, "empty"));
            using (Form1 form = new Form1())
            {
                Assert.Equal(new[] { Text("FolderEmptyAddition") }, Start(form));
                Assert.False(IsReady(form));
            }
        }

        /// <summary>
        /// Labels depend on the step and the span. A one-day hourly graph shows times only, while
        /// two days add the date. A month of days shows day and month, and a few days show the full
        /// date. Months show month and year.
        /// </summary>
        [Theory]
        [InlineData(StepVariants.HOUR, "2009-01-05", "2009-01-06", "00:00", "01:00")]
        [InlineData(StepVariants.HOUR, "2009-01-05", "2009-01-07", "05.01.09 00:00", "05.01.09 01:00")]
        [InlineData(StepVariants.DAY, "2009-01-01", "2009-02-01", "01.01", "02.01")]
        [InlineData(StepVariants.DAY, "2009-01-04", "2009-01-08", "04.01.2009", "05.01.2009")]
        [InlineData(StepVariants.MONTH, "2009-01-01", "2010-01-01", "01.2009", "02.2009")]
        public void TimeColumnHasTheLabelsOfTheXAxisForEachStep(StepVariants step, string start, string finish, string first, string second)
        {
            Graph graph = Drawn(Parameters(step, DateTime.Parse(start), DateTime.Parse(finish), GraphVariants.ENTER_GRAPH, true, "ShopA-1"));

            FormDriver.Call<object>(graph, "ExportCSV", "data.csv");

            string[] labels = Pane(graph).XAxis.Scale.TextLabels;
            Assert.Equal(new[] { first, second }, labels.Take(2));
            // Each CSV data line starts with the matching X-axis label, so the export and the
            // chart share one time column.
            Assert.Equal(labels, File.ReadAllLines("data.csv", System.Text.Encoding.Unicode).Skip(1).Select(l => l.Split('\t')[0]));
        }

        [Fact]
        public void SummedTagsGiveOneSeriesPerDirection()
        {
            // Summed, the two tags add up hour by hour: 12+3=15 and 5+0=5 in, 7+2=9 and 4+0=4 out,
            // with one curve per direction.
            Graph graph = Drawn(Parameters(StepVariants.HOUR, Day, Day.AddDays(1), GraphVariants.ENTER_EXIT_GRAPH, true, "ShopA-1", "ShopA-2"));

            Assert.Equal(new[] { Hours(15, 5), Hours(9, 4) }, new[] { Values(graph, 0), Values(graph, 1) });
            Assert.Equal(new[] { Text("EnterText") + " " + Text("SumOf") + " ShopA-1, ShopA-2", Text("ExitText") + " " + Text("SumOf") + " ShopA-1, ShopA-2" },
                Pane(graph).CurveList.Select(c => c.Label.Text));
        }

        [Fact]
        public void ChosenDaysOfTheOtherIntervalAreDrawnHourByHour()
        {
            using (Form1 form = new Form1())
            {
                DefaultParameters parameters = new DefaultParameters();
                parameters.MdiParent = form;
                DateTimePicker begin = FormDriver.Control<DateTimePicker>(parameters, "dateTimePickerBegin");
                FormDriver.ClosingMessageBoxes(() =>
                {
                    // A Custom interval enables the chosen-days list, and each add takes the date
                    // in the begin picker.
                    FormDriver.Control<ComboBox>(parameters, "comboBoxInterval").SelectedIndex = (int)IntervalType.Custom;
                    begin.Value = Day;
                    FormDriver.Click(parameters, "chDaysAddButton_Click");
                    begin.Value = Day.AddDays(1);
                    FormDriver.Click(parameters, "chDaysAddButton_Click");
                });
                Assert.True(FormDriver.Control<GroupBox>(parameters, "gbChosenDays").Enabled);
                parameters.m_graphParameters.m_tags = new List<string> { "ShopA-1" };

                FormDriver.Click(parameters, "buttonDraw_Click");

                Graph graph = (Graph)form.MdiChildren.Single(f => f is Graph);
                // Each chosen day becomes its own hourly curve: the first day has 12 and 5, the
                // next has 8 at 10:00.
                Assert.Equal(new[] { Hours(12, 5), Hours(8, 0) }, new[] { Values(graph, 0), Values(graph, 1) });
            }
        }

        [Fact]
        public void HeightsIntervalKeepsBothDatesAsTheOtherIntervalDoes()
        {
            PeriodOfInterest period = new PeriodOfInterest();

            // The Heights interval must keep both dates set after it as they are, without clearing
            // or moving them.
            period.SetIntervalType(IntervalType.Heights);

            Assert.True(period.SetStartDate(Day));
            Assert.True(period.SetFinishDate(Day.AddDays(2)));
            Assert.Equal(new[] { Day, Day.AddDays(2) }, new[] { period.GetStartDate(), period.GetFinishDate() });
        }

        [Fact]
        public void DrawFromATurnedOffSourceSaysSoAndOpensNoGraph()
        {
            using (Form1 form = new Form1())
            {
                DefaultParameters parameters = new DefaultParameters();
                parameters.MdiParent = form;
                parameters.m_graphParameters.m_tags = new List<string> { "ShopA-1" };
                // There are no cache files, and the access settings turn the cache off while the
                // source is Cache, so drawing has no usable source.
                DataAccessFactory.SetCacheFiles(null);
                UseSource(OfficeSettings.DataAccessType.Cache, Folder);
                File.WriteAllText(ResourcesDepository.GetString("DataAccessSettingsFullPath"),
                    "<DataAccessSettings><IsCacheEnabled>false</IsCacheEnabled><IsDBEnabled>true</IsDBEnabled></DataAccessSettings>");

                List<string> shown = FormDriver.Click(parameters, "buttonDraw_Click");

                // Two messages in this order, loading failed and then choose a valid source, and
                // no Graph is opened.
                Assert.Equal(new[] { ResourcesDepository.GetString("DataLoadingError"), ResourcesDepository.GetString("ChooseValidDataSource") }, shown);
                Assert.DoesNotContain(form.MdiChildren, f => f is Graph);
            }
        }
    }
}
