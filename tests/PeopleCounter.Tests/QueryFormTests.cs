/*
 * Drives QueryForm through its private handlers and fields with FormDriver, over reports that the
 * Data fixture imports once and shares with every test of the class. Each test gets a new form,
 * whose tag list is set to three counters before DecorateGUI builds the controls. The helpers
 * mirror user actions: Tick chooses counters in the tree, Check a radio button, Pick the values of
 * a filter in the TimeInterval picker. Execute returns the messages the run showed, empty when it
 * succeeded, and Ys reads a curve's values at given x slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PeopleCounterFunctions;
using StatisticsGraphics;
using StatisticsGraphicsBusiness;
using Xunit;
using ZedGraph;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The query window as QueryForm_Shown leaves it once the tags are read (GetAllTags stays behind
    /// the licence check, so the tags of the imported reports are set), driven through its handlers.
    /// </summary>
    public class QueryFormTests : IClassFixture<QueryFormTests.Data>, IDisposable
    {
        public class Data : ImportedReports { }

        readonly Data data;
        readonly QueryForm form = new QueryForm();

        public QueryFormTests(Data data)
        {
            this.data = data;
            // Tags read as a shop and a counter number around '-', which Tick uses to find the
            // shop node and its counter node.
            form.m_allTags = new List<string> { "ShopA-1", "ShopA-2", "ShopB-1" };
            FormDriver.Call<object>(form, "DecorateGUI");
        }

        public void Dispose()
        {
            // Closes dialogs a test left open, so the next test's OfType<...>().Single() finds
            // only its own.
            foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                open.Dispose();
            form.Dispose();
        }

        T Control<T>(string name)
        {
            return FormDriver.Control<T>(form, name);
        }

        /// <summary>
        /// Unticks every counter, then ticks the given ones.
        /// </summary>
        void Tick(params string[] tags)
        {
            TreeNode root = Control<TreeView>("tvObjects").Nodes[0];
            root.Checked = true;
            // Checking the root and then unchecking it makes the change reach the counters even
            // when the root was already unchecked.
            root.Checked = false;
            foreach (string tag in tags)
            {
                string[] path = tag.Split('-');
                // Single throws when a shop or counter node is missing or appears twice.
                TreeNode shop = root.Nodes.Cast<TreeNode>().Single(n => n.Text == path[0]);
                shop.Nodes.Cast<TreeNode>().Single(n => n.Text == path[1]).Checked = true;
            }
        }

        void Check(string radioButton)
        {
            Control<RadioButton>(radioButton).Checked = true;
        }

        /// <summary>
        /// Opens the filter's picker, unticks "All" and ticks the values at the given positions.
        /// </summary>
        void Pick(string button, params int[] values)
        {
            FormDriver.Click(form, button);
            // The query form is disabled while the picker is open, and saving the picker enables
            // it again.
            Assert.False(form.Enabled);
            TimeInterval picker = form.m_tiForm;
            CheckedListBox list = picker.timeCheckedListBox;
            // Item 0 is "All", so filter value v sits at item v + 1. Each item is selected before
            // its check changes, as a click would do.
            list.SelectedIndex = 0;
            list.SetItemChecked(0, false);
            foreach (int value in values)
            {
                list.SelectedIndex = value + 1;
                list.SetItemChecked(value + 1, true);
            }
            FormDriver.Click(picker, "saveButton_Click");
            Assert.True(form.Enabled);
        }

        List<string> Execute()
        {
            return FormDriver.Click(form, "executeButton_Click");
        }

        static double[] Ys(CurveItem curve, params int[] slots)
        {
            return slots.Select(i => curve.Points[i].Y).ToArray();
        }

        GraphPane Pane
        {
            get { return form.zedGraphControlStatistics.GraphPane; }
        }

        QueryParameters Query(int index)
        {
            return (QueryParameters)form.m_queries[index];
        }

        string SavedData()
        {
            string file = Path.Combine(data.ReportFolder + "-saved.txt");
            FormDriver.Call<object>(form, "SaveQueryResultsToFile", file);
            return File.ReadAllText(file, Encoding.UTF32);
        }

        [Fact]
        public void QueryByHourSumsTheCountersOnTheChosenDaysOfWeek()
        {
            Tick("ShopA-1", "ShopB-1");
            Check("hourRadioButton");
            Check("sumRadioButton");
            Pick("dowsButton_Click", 0, 1);
            // Picker values 0 and 1 are shown as the range intToWeek(1)-intToWeek(2).
            Assert.Equal(TimeInterval.intToWeek(1) + "-" + TimeInterval.intToWeek(2), Control<TextBox>("dowsTextBox").Text);

            Assert.Empty(Execute());

            // The hour axis has 24 labels, one per hour.
            Assert.Equal(Enumerable.Range(0, 24).Select(TimeInterval.intToHour), Pane.XAxis.Scale.TextLabels);
            // Sunday 9 o'clock of ShopB-1 is left out.
            Assert.Equal(new double[] { 0, 24, 5, 10 }, Ys(Pane.CurveList.Single(), 9, 10, 11, 15));
            DataGridView table = Control<DataGridView>("dgvTable");
            // Row 0 of the table holds the hour labels and row 1 the sums, so column 10 is hour 10
            // with 24.
            Assert.Equal(new object[] { TimeInterval.intToHour(10), "24" }, new[] { table.Rows[0].Cells[10].Value, table.Rows[1].Cells[10].Value });
            Assert.True(Control<Button>("addButton").Enabled);
        }

        [Fact]
        public void TwoQueriesAreDrawnTogetherKeepTheirOwnChoicesAndOneIsRemoved()
        {
            Tick("ShopA-1");
            Check("hourRadioButton");
            Check("sumRadioButton");
            Assert.Empty(Execute());
            FormDriver.Click(form, "addButton_Click");
            Tick("ShopB-1");
            Check("maxRadioButton");
            // The second query takes only ShopB-1, the maximum and the week's second day, while
            // the first keeps the sum over all days.
            Pick("dowsButton_Click", 1);
            Assert.Empty(Execute());

            ComboBox queries = Control<ComboBox>("variantsComboBox");
            Assert.Equal(new[] { MyResources.GetString("QueryText") + 1, MyResources.GetString("QueryText") + 2 }, queries.Items.Cast<string>());
            Assert.Equal(2, Pane.CurveList.Count);
            Assert.Equal(new double[] { 24, 0 }, Ys(Pane.CurveList[0], 10, 15));
            // At hours 10 and 15 the first curve is 24 and 0 and the second 0 and 10, each from
            // its own counters and filters.
            Assert.Equal(new double[] { 0, 10 }, Ys(Pane.CurveList[1], 10, 15));

            // As Mono's list does when the user picks an item: the index changes, then the commit.
            queries.SelectedIndex = 0;
            FormDriver.Click(form, "variantsComboBox_SelectionChangeCommitted");
            Assert.Equal(MyResources.GetString("AllText"), Control<TextBox>("dowsTextBox").Text);
            Assert.True(Control<RadioButton>("sumRadioButton").Checked);
            Assert.Equal(new[] { "ShopA-1" }, form.m_selectedTags);
            queries.SelectedIndex = 1;
            FormDriver.Click(form, "variantsComboBox_SelectionChangeCommitted");
            Assert.Equal(TimeInterval.intToWeek(2), Control<TextBox>("dowsTextBox").Text);
            Assert.True(Control<RadioButton>("maxRadioButton").Checked);
            Assert.Equal(new[] { "ShopB-1" }, form.m_selectedTags);
            // Setting the index without the commit call already restores the first query's sum
            // choice.
            queries.SelectedIndex = 0;
            Assert.True(Control<RadioButton>("sumRadioButton").Checked);
            queries.SelectedIndex = 1;

            // Removes the selected second query and leaves the first curve alone; Remove is
            // disabled once one query is left.
            FormDriver.Click(form, "removeButton_Click");

            Assert.Equal(new[] { MyResources.GetString("QueryText") + 1 }, queries.Items.Cast<string>());
            Assert.Equal(new double[] { 24, 0 }, Ys(Pane.CurveList.Single(), 10, 15));
            Assert.False(Control<Button>("removeButton").Enabled);
        }

        [Fact]
        public void AddedQueryKeepsItsNameWhenTheOneBeforeIsRemoved()
        {
            Tick("ShopA-1");
            Assert.Empty(Execute());
            FormDriver.Click(form, "addButton_Click");
            Control<ComboBox>("variantsComboBox").SelectedIndex = 0;

            FormDriver.Click(form, "removeButton_Click");

            string name = MyResources.GetString("QueryText") + 2;
            // The remaining query keeps the name QueryText + 2 rather than being renumbered, both
            // in the list and at the start of its legend label.
            Assert.Equal(new[] { name }, Control<ComboBox>("variantsComboBox").Items.Cast<string>());
            Assert.StartsWith(name + " ", Pane.CurveList.Single().Label.Text);
        }

        [Fact]
        public void RenamedQueryShowsItsNameInTheListTheLegendAndTheSavedData()
        {
            Form parent = new Form { IsMdiContainer = true };
            // As an MDI child, the form's rename dialog disables the parent until it is saved.
            form.MdiParent = parent;
            Tick("ShopA-1", "ShopA-2");
            Check("hourRadioButton");
            Check("sumRadioButton");
            Check("rbSeparately");
            Assert.Empty(Execute());

            FormDriver.Click(form, "changeQueryDescriptionToolStripMenuItem_Click");
            ChangeNameForm rename = Application.OpenForms.OfType<ChangeNameForm>().Single();
            Assert.False(parent.Enabled);
            FormDriver.Control<TextBox>(rename, "nameTextBox").Text = "Entrances";
            FormDriver.Click(rename, "saveButton_Click");
            Assert.True(parent.Enabled);
            Assert.Equal("Entrances", Control<ComboBox>("variantsComboBox").Items[0]);
            // Each curve's label is the query name, then the counter, then the direction text.
            Assert.Equal(new[] { "Entrances ShopA-1 " + MyResources.GetString("EnterText"), "Entrances ShopA-2 " + MyResources.GetString("EnterText") },
                Pane.CurveList.Select(c => c.Label.Text));

            string[] lines = SavedData().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal("Entrances", lines[0]);
            // lines[0] holds the query name and lines[7] the column header: the hour, then one
            // column per curve. Data rows start at lines[8], so lines[18] is hour 10 with 24 and
            // 3, and all 24 rows up to the blank line have one value per column.
            string[] header = lines[7].Split('\t');
            Assert.Equal(new[] { MyResources.GetString("HourText"), Pane.CurveList[0].Label.Text, Pane.CurveList[1].Label.Text }, header);
            Assert.Equal(new[] { TimeInterval.intToHour(10), "24", "3" }, lines[8 + 10].Split('\t'));
            Assert.Equal(24, lines.Skip(8).TakeWhile(l => l != "").Count(l => l.Split('\t').Length == header.Length));
            parent.Dispose();
        }

        [Fact]
        public void SeveralQueriesWithDifferentFiltersLineUpOnTheSlotsOfTheWholeAxis()
        {
            Tick("ShopA-1");
            Check("dowRadioButton");
            Check("sumRadioButton");
            Pick("dowsButton_Click", 0, 1);
            Assert.Empty(Execute());
            Assert.Equal(new[] { TimeInterval.intToWeek(1), TimeInterval.intToWeek(2) }, Pane.XAxis.Scale.TextLabels);
            // ShopA-1 summed over the two chosen weekdays gives 21 and 8.
            Assert.Equal(new double[] { 21, 8 }, Ys(Pane.CurveList.Single(), 0, 1));

            FormDriver.Click(form, "addButton_Click");
            Tick("ShopB-1");
            Pick("dowsButton_Click", 1, 6);
            Assert.Empty(Execute());

            // The second query's days intToWeek(2) and intToWeek(7) (picker values 1 and 6) widen
            // the axis to all seven weekdays. The first query's values stay in slots 0 and 1, with
            // 0 elsewhere.
            Assert.Equal(Enumerable.Range(1, 7).Select(TimeInterval.intToWeek), Pane.XAxis.Scale.TextLabels);
            Assert.Equal(new double[] { 21, 8, 0, 0, 0, 0, 0 }, Ys(Pane.CurveList[0], 0, 1, 2, 3, 4, 5, 6));
            Assert.Equal(new double[] { 0, 10, 0, 0, 0, 0, 1 }, Ys(Pane.CurveList[1], 0, 1, 2, 3, 4, 5, 6));
            // Saved sections are separated by a blank line, and the second query's section ends
            // with only its chosen days, 10 and 1.
            string second = SavedData().Split(new[] { Environment.NewLine + Environment.NewLine }, StringSplitOptions.None)[1];
            Assert.EndsWith(TimeInterval.intToWeek(2) + "\t10" + Environment.NewLine + TimeInterval.intToWeek(7) + "\t1", second);
        }

        /// <summary>
        /// For each case, x and y name the axis and function radio buttons, and the curve's value
        /// is checked at two x slots.
        /// </summary>
        [Theory]
        [InlineData("monthRadioButton", "averageRadioButton", 0, 25, 7, 4)]
        [InlineData("dowRadioButton", "maxRadioButton", 0, 17, 1, 8)]
        [InlineData("hourRadioButton", "minRadioButton", 10, 4, 11, 5)]
        public void QueriesAggregateWithTheChosenFunctionByTheChosenAxis(string x, string y, int slot, double value, int otherSlot, double otherValue)
        {
            Tick("ShopA-1");
            Check(x);
            Check(y);
            Assert.Empty(Execute());
            Assert.Equal(new[] { value, otherValue }, Ys(Pane.CurveList.Single(), slot, otherSlot));
        }

        [Fact]
        public void ExitQueryDrawsTheOutgoingCountsAndAHeightsFilterOnlyTheChosenClasses()
        {
            Tick("ShopA-1");
            Check("hourRadioButton");
            Check("sumRadioButton");
            // The graph type list is indexed by GraphVariants, so the enum value selects the exit
            // or enter graph.
            Control<ComboBox>("typeComboBox").SelectedIndex = (int)GraphVariants.EXIT_GRAPH;
            Assert.Empty(Execute());
            Assert.Equal(new double[] { 14, 4 }, Ys(Pane.CurveList.Single(), 10, 11));
            Assert.EndsWith(MyResources.GetString("ExitText"), Pane.CurveList.Single().Label.Text);

            Control<ComboBox>("typeComboBox").SelectedIndex = (int)GraphVariants.ENTER_GRAPH;
            // Picker value 14 (item 15) keeps a single height class, and the incoming counts at
            // hours 10 and 11 drop to 5 and 5.
            Pick("heightsButton_Click", 14);
            Assert.Empty(Execute());
            Assert.Equal(new double[] { 5, 5 }, Ys(Pane.CurveList.Single(), 10, 11));
        }

        [Fact]
        public void DateRangeStartsOnTheStatisticsAndIncludesItsLastDay()
        {
            Tick("ShopA-1");
            Check("sumRadioButton");
            FormDriver.Click(form, "timeIntervalButton_Click");
            ChangeInterval range = Application.OpenForms.OfType<ChangeInterval>().Single();
            MonthCalendar start = FormDriver.Control<MonthCalendar>(range, "startCalendar");
            MonthCalendar finish = FormDriver.Control<MonthCalendar>(range, "finishCalendar");
            // The dialog opens with the first and last days of the statistics selected.
            Assert.Equal(new[] { new DateTime(2009, 1, 4), new DateTime(2009, 8, 10) }, new[] { start.SelectionStart, finish.SelectionStart });

            start.SetDate(new DateTime(2009, 1, 5));
            finish.SetDate(new DateTime(2009, 1, 6));
            FormDriver.Click(range, "saveButton_Click");
            Assert.True(form.Enabled);
            Assert.Empty(Execute());

            // Values at slots 4 and 5 and zeros at slots 3 and 9 show both chosen days counted,
            // the finish day included, and the days around them left out.
            Assert.Equal(new double[] { 0, 17, 8, 0 }, Ys(Pane.CurveList.Single(), 3, 4, 5, 9));
        }

        [Fact]
        public void QueryRunAgainIsNotAddedToItsEarlierResults()
        {
            Tick("ShopA-1", "ShopA-2");
            Check("hourRadioButton");
            Check("sumRadioButton");
            Check("rbSeparately");
            Assert.Empty(Execute());

            // Removing the only query runs it again.
            FormDriver.Click(form, "removeButton_Click");

            // Two outputs remain, one per counter run separately, and hour 10 still shows 24 and 3
            // rather than values added to the earlier run.
            Assert.Equal(2, Query(0).Output.Count);
            Assert.Equal(new[] { 24.0, 3.0 }, Pane.CurveList.Select(c => c.Points[10].Y));
        }

        [Fact]
        public void PanelButtonCollapsesTheLeftPanelAndOpensItAgain()
        {
            SplitContainer split = Control<SplitContainer>("splitContainer1");
            Button button = Control<Button>("panelButton");

            FormDriver.Click(form, "panelButton_Click");
            // Collapsed, the splitter sits at the button's width and the button shows ">"; opened
            // again, it returns to 280 and "<".
            Assert.Equal(new object[] { button.Width, ">" }, new object[] { split.SplitterDistance, button.Text });
            FormDriver.Click(form, "panelButton_Click");
            Assert.Equal(new object[] { 280, "<" }, new object[] { split.SplitterDistance, button.Text });
        }

        [Fact]
        public void ExecuteWithNoCounterOrAnEmptiedFilterShowsAllTagsUnchecked()
        {
            Tick();
            // With no counter ticked, the run stops with the AllTagsUnchecked message.
            Assert.Equal(new[] { ResourcesDepository.GetString("AllTagsUnchecked") }, Execute());

            Tick("ShopA-1");
            Pick("hoursButton_Click");
            // Picking nothing leaves the hour filter empty once "All" is unticked. That gives the
            // same message and leaves the query marked IsEmpty.
            Assert.Equal(new[] { ResourcesDepository.GetString("AllTagsUnchecked") }, Execute());
            Assert.True(Query(0).IsEmpty);
        }
    }
}
