/*
 * Runs the web StatisticController against the shared imported data, using a fake HttpContext
 * whose principal sets the user and roles and whose response collects the written text and
 * headers. Controller builds a controller for each call and sets the user on the single context of
 * the test instance. Results are read from ViewData, from redirect route values or from the
 * captured response. Tests cover the POST that turns a form into a redirect with widened dates,
 * hourly and daily sums, the spreadsheet export and the 403 refusals for shops not linked to the
 * user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using DbAccessProvider;
using StatisticBrowserRole.Controllers;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The web page's StatisticController with its DbProvider over the imported reports (ShopA with
    /// channels 1 and 2, ShopB with channel 1), an Administrator and a user linked to ShopA.
    /// </summary>
    public class StatisticControllerTests : IClassFixture<StatisticControllerTests.Data>
    {
        /// <summary>
        /// Reuses the DbProviderTests fixture unchanged, so the same shops, entrances and passages
        /// are loaded once for this class.
        /// </summary>
        public class Data : DbProviderTests.Data { }

        /// <summary>
        /// Captures only content type, encoding, headers and written text; any other member falls
        /// through to HttpResponseBase, which throws NotImplementedException.
        /// </summary>
        class Response : HttpResponseBase
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
            public override string ContentType { get; set; }
            public override Encoding ContentEncoding { get; set; }
            /// <summary>
            /// For a repeated header name the last value wins.
            /// </summary>
            public override void AddHeader(string name, string value) { Headers[name] = value; }
            public override void Write(string s) { Text.Append(s); }
        }

        /// <summary>
        /// Exposes only a settable User and the capturing response; every other member keeps the
        /// base behaviour.
        /// </summary>
        class Context : HttpContextBase
        {
            public readonly Response Answer = new Response();
            public override IPrincipal User { get; set; }
            public override HttpResponseBase Response { get { return Answer; } }
        }

        /// <summary>
        /// Used to look up shop and entrance IDs, because the database assigns them and the tests
        /// cannot hard-code them.
        /// </summary>
        readonly DbProvider provider = new DbProvider();
        /// <summary>
        /// A new instance per test, so captured text and headers never carry over between tests.
        /// </summary>
        readonly Context context = new Context();

        /// <summary>
        /// Taking the fixture makes xUnit load the data before the first test.
        /// </summary>
        public StatisticControllerTests(Data data) { }

        /// <summary>
        /// Each call replaces the principal on the shared context, so a later call also changes the
        /// user seen by controllers built earlier in the same test.
        /// </summary>
        StatisticController Controller(string user, params string[] roles)
        {
            StatisticController controller = new StatisticController();
            context.User = new GenericPrincipal(new GenericIdentity(user), roles);
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            return controller;
        }

        string ShopId(string name)
        {
            return provider.GetShops().Single(s => s.Name == name).ID.ToString();
        }

        /// <summary>
        /// Posts a form for the fixed shop "7" and returns the redirect's route values; this
        /// controller has no context, so this path must not touch the user or the response.
        /// </summary>
        static RouteValueDictionary Post(string interval, string start, string end, string step)
        {
            FormCollection form = new FormCollection { { "ShopId", "7" }, { "EntranceList", "All" }, { "TimeInterval", interval }, { "StartDate", start }, { "EndDate", end }, { "TimeStep", step }, { "PeopleType", "Incoming" } };
            return ((RedirectToRouteResult)new StatisticController().Index(form)).RouteValues;
        }

        static int[] Counts(IEnumerable<Passage> passages, Func<Passage, int> count)
        {
            return passages.Select(count).ToArray();
        }

        [Fact]
        public void ThePostRedirectsToIndexWithTheChosenShopEntranceIntervalStepAndPeople()
        {
            // A Custom interval with a Day step keeps midnight of the first date as the start and
            // widens the end to 23:59:59 of the last date.
            RouteValueDictionary values = Post("Custom", "05.01.2009", "06.01.2009", "Day");

            Assert.Equal("Index", values["action"]);
            Assert.Equal(new object[] { "7", "All", new DateTime(2009, 1, 5), new DateTime(2009, 1, 6, 23, 59, 59), "Day", "Incoming" },
                new[] { values["shopId"], values["entranceId"], values["startDate"], values["endDate"], values["timeStep"], values["peopleType"] });
        }

        [Fact]
        public void IndexSumsEachHourOfOneEntranceAndEachDayOfAllEntrancesAndListsTheUsersShops()
        {
            string shopA = ShopId("ShopA");
            Entrance channel1 = provider.GetShopEntrances(int.Parse(shopA)).Single(e => e.Channel == 1);
            StatisticController controller = Controller("user");

            // One entrance, one day, hourly: the result has 24 rows starting at 00:00, with zeros
            // for hours without passages; a user with no roles is still allowed into ShopA.
            controller.Index(shopA, channel1.ID.ToString(), null, new DateTime(2009, 1, 5), new DateTime(2009, 1, 5, 23, 59, 59), "Hour", "All");

            List<Passage> hours = (List<Passage>)controller.ViewData["Passages"];
            Assert.Equal(Enumerable.Range(0, 24).Select(h => new DateTime(2009, 1, 5, h, 0, 0)), hours.Select(p => p.Time));
            // ShopA channel 1 has 12 in at 10:00 and 5 in at 11:00 that day.
            Assert.Equal(Enumerable.Range(0, 24).Select(h => h == 10 ? 12 : h == 11 ? 5 : 0), Counts(hours, p => p.Incoming));
            Assert.Equal(Enumerable.Range(0, 24).Select(h => h == 10 ? 7 : h == 11 ? 4 : 0), Counts(hours, p => p.Outgoing));
            // A user who is not an administrator sees only the shops linked to him.
            Assert.Equal(new[] { "ShopA" }, ((List<Shop>)controller.ViewData["Shops"]).Select(s => s.Name));

            controller = Controller("admin", "Administrator");
            // An administrator over three days, all entrances; the rows are grouped by channel
            // through the Entrances array in ViewData.
            controller.Index(shopA, "All", null, new DateTime(2009, 1, 4), new DateTime(2009, 1, 6, 23, 59, 59), "Day", "All");

            Entrance[] entrances = (Entrance[])controller.ViewData["Entrances"];
            ILookup<int, Passage> days = ((List<Passage>)controller.ViewData["Passages"]).ToLookup(p => entrances.Single(e => e.ID == p.EntranceID).Channel);
            // Channel 1 on the middle day has 12+5=17 in and 7+4=11 out, and on the last day 8 in
            // and 6 out; the first day has 0 out.
            Assert.Equal(new[] { 17, 8 }, Counts(days[1], p => p.Incoming).Skip(1));
            Assert.Equal(new[] { 0, 11, 6 }, Counts(days[1], p => p.Outgoing));
            Assert.Equal(new[] { 0, 3, 0 }, Counts(days[2], p => p.Incoming));
            // Daily rows run through the end date's day even for a channel with no data on it.
            Assert.Equal(new DateTime(2009, 1, 6), days[2].Last().Time);
            // An administrator's shop list holds every shop; it is sorted first because its order
            // is not checked.
            Assert.Equal(new[] { "ShopA", "ShopB" }, ((List<Shop>)controller.ViewData["Shops"]).Select(s => s.Name).OrderBy(n => n));
        }

        [Fact]
        public void ExportDownloadsASpreadsheetWithARowPerStepAndEntrance()
        {
            string shopA = ShopId("ShopA");
            StatisticController controller = Controller("admin", "Administrator");

            // ExecuteResult writes through the captured response, so the content type, headers and
            // body can be read back from the context.
            controller.Export(shopA, "All", new DateTime(2009, 1, 4), new DateTime(2009, 1, 6, 23, 59, 59), "Day").ExecuteResult(controller.ControllerContext);

            Assert.Equal("application/vnd.ms-excel", context.Answer.ContentType);
            // Only the start of the file name is fixed: the shop ID and the entrance, then an
            // underscore.
            Assert.StartsWith("attachment; filename=\"" + shopA + "_All_", context.Answer.Headers["Content-Disposition"]);
            // The body is SpreadsheetML, the XML spreadsheet format with this namespace; the cells
            // of each Row are joined with spaces.
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            string[] rows = XDocument.Parse(context.Answer.Text.ToString()).Descendants(ss + "Row")
                .Select(r => string.Join(" ", r.Elements(ss + "Cell").Select(c => c.Value))).ToArray();
            // The header row stays first and the data rows are sorted, because their order is not
            // checked; channel 2 has only its 3/2 passages on the middle day.
            Assert.Equal(new[] { "Entrance Date Incoming Outgoing", "1 04.01.2009 0 0", "1 05.01.2009 17 11", "1 06.01.2009 8 6", "2 04.01.2009 0 0", "2 05.01.2009 3 2", "2 06.01.2009 0 0" },
                rows.Take(1).Concat(rows.Skip(1).OrderBy(r => r)));
        }

        /// <summary>
        /// With an Hour step only the first chosen day is kept. A Week step widens back to Monday
        /// and on to Sunday, so a single Sunday gives the week that ends on it. A Month step widens
        /// to the first of the start month and the last second of the end month.
        /// </summary>
        [Theory]
        [InlineData("Custom", "05.01.2009", "06.01.2009", "Hour", "2009-01-05 00:00:00", "2009-01-05 23:59:59")]
        [InlineData("Custom", "04.01.2009", "04.01.2009", "Week", "2008-12-29 00:00:00", "2009-01-04 23:59:59")]
        [InlineData("Custom", "15.01.2009", "03.02.2009", "Month", "2009-01-01 00:00:00", "2009-02-28 23:59:59")]
        public void CustomIntervalsWidenToWholeStepsAndHoursCoverOneDay(string interval, string start, string end, string step, string expectedStart, string expectedEnd)
        {
            RouteValueDictionary values = Post(interval, start, end, step);

            Assert.Equal(DateTime.Parse(expectedStart, CultureInfo.InvariantCulture), values["startDate"]);
            Assert.Equal(DateTime.Parse(expectedEnd, CultureInfo.InvariantCulture), values["endDate"]);
        }

        [Fact]
        public void ThisDayWeekAndMonthEndTodayAndStartAtTodayMondayAndTheFirst()
        {
            // DayOfWeek counts Sunday as 0, so (d + 6) % 7 gives the number of days since Monday:
            // Monday gives 0 and Sunday gives 6. The end is the last second of today.
            DateTime today = DateTime.Today, monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), end = today.AddDays(1).AddSeconds(-1);

            Assert.Equal(new object[] { today, end }, new[] { Post("ThisDay", "", "", "Day")["startDate"], Post("ThisDay", "", "", "Day")["endDate"] });
            Assert.Equal(new object[] { monday, end }, new[] { Post("ThisWeek", "", "", "Day")["startDate"], Post("ThisWeek", "", "", "Day")["endDate"] });
            // Only the start is checked for ThisMonth: the first of the current month.
            Assert.Equal(new DateTime(today.Year, today.Month, 1), Post("ThisMonth", "", "", "Day")["startDate"]);
        }

        [Fact]
        public void AWeekStepStartingOnASundayEndsThatSunday()
        {
            StatisticController controller = Controller("admin", "Administrator");
            string shopB = ShopId("ShopB");

            // A Week step starting on a Sunday: the first row is that single Sunday and the next
            // row starts on Monday, so weeks are counted from Monday and a partial first week
            // stands alone.
            controller.Statistic(shopB, "All", new DateTime(2009, 1, 4), new DateTime(2009, 1, 11, 23, 59, 59), "Week", "All");

            List<Passage> weeks = (List<Passage>)controller.ViewData["Passages"];
            Assert.Equal(new[] { new DateTime(2009, 1, 4), new DateTime(2009, 1, 5) }, weeks.Select(p => p.Time));
            Assert.Equal(new[] { 1, 10 }, Counts(weeks, p => p.Incoming));
        }

        [Fact]
        public void AUserReadsAndExportsNoShopOrEntranceNotLinkedToHim()
        {
            string shopA = ShopId("ShopA"), shopB = ShopId("ShopB");
            // ShopB's only entrance; it is used below under the permitted ShopA to check that an
            // entrance from another shop is also refused.
            string entranceB = provider.GetShopEntrances(int.Parse(shopB)).Single().ID.ToString();
            DateTime start = new DateTime(2009, 1, 4), end = new DateTime(2009, 1, 6, 23, 59, 59);
            StatisticController controller = Controller("user");

            // Every action refuses with HTTP 403 through HttpException before filling ViewData, as
            // the Null check at the end shows.
            Assert.Equal(403, Assert.Throws<HttpException>(() => controller.Index(shopB, "All", null, start, end, "Day", "All")).GetHttpCode());
            Assert.Equal(403, Assert.Throws<HttpException>(() => controller.Statistic(shopA, entranceB, start, end, "Day", "All")).GetHttpCode());
            Assert.Equal(403, Assert.Throws<HttpException>(() => controller.ShowChartAjax(shopB, "All", "Custom", "04.01.2009", "06.01.2009", "Day", "All")).GetHttpCode());
            Assert.Equal(403, Assert.Throws<HttpException>(() => controller.Export(shopB, "All", start, end, "Day")).GetHttpCode());
            Assert.Null(controller.ViewData["Passages"]);
        }
    }
}
