/*
 * Serves shop visitor statistics for entrances: picks a time range, sums the stored passages into
 * per-entrance buckets of an hour, day, week or month, and shows them as a page, a chart view or
 * an Excel sheet. Every action that reads data first calls CheckUserShop, so a user who is no
 * Administrator is refused with HTTP 403 for shops not linked to him. GetIntervalBorders turns the
 * form's interval choice and date strings into a start and end moment, widened to whole steps.
 * GetPassages then walks that range one bucket at a time, using GetEndDateForStep to find where
 * each bucket ends.
 */
using System;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using DbAccessProvider;
using System.Web.Mvc;
using Calabonga.Xml.Exports;

namespace StatisticBrowserRole.Controllers
{
    [Authorize]
    public class StatisticController : Controller
    {
        /// <summary>
        /// One data provider serves every action and helper of this controller instance, for shops,
        /// entrances, users and raw passages.
        /// </summary>
        DbProvider _dbProvidor = new DbProvider();

        /// <summary>
        /// Callers pass DateTime.Now in both ref arguments, so the preset intervals build their
        /// borders from the current moment. The interval is set first, then widened so that it
        /// starts and ends on whole steps of timeStep.
        /// </summary>
        private void GetIntervalBorders(String timeInterval, String startDateString, String endDateString, String timeStep, ref DateTime startDate, ref DateTime endDate)
        {
            int daysInBetween;
            DateTime resultDate;
            // An empty start string defaults to seven days before now and an empty end string to
            // now; ParseDate also falls back to now on text it cannot read.
            if (timeInterval.Equals("Custom"))
            {
                if (String.IsNullOrEmpty(startDateString))
                {
                    startDate = DateTime.Now.AddDays(-7);
                }
                else
                {
                    startDate = ParseDate(startDateString);
                }
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                if (String.IsNullOrEmpty(endDateString))
                {
                    endDate = DateTime.Now;
                }
                else
                {
                    endDate = ParseDate(endDateString);
                }
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
                // A start on or after the end collapses the range to the single day of the end
                // date.
                if (startDate >= endDate)
                {
                    startDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 0, 0, 0);
                }
            }
            else if (timeInterval.Equals("ThisWeek"))
            {
                // Maps the weekday to 1 for Monday up to 7 for Sunday: Wednesday (3) gives
                // (3+6)%7+1 = 3 and Sunday (0) gives 7, so going back daysInBetween-1 days lands
                // on Monday.
                daysInBetween = ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1;
                resultDate = DateTime.Now.Subtract(TimeSpan.FromDays(daysInBetween - 1));
                startDate = new DateTime(resultDate.Year, resultDate.Month, resultDate.Day, 0, 0, 0);
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
            }
            else if (timeInterval.Equals("ThisMonth"))
            {
                // startDate still holds the caller's DateTime.Now here, so this is midnight on the
                // first of the current month.
                startDate = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
            }
            else if (timeInterval.Equals("ThisDay"))
            {
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
            }
            // An Hour step always covers exactly one day, from midnight to 23:59:59 of the start
            // day, whatever the interval asked for.
            if (timeStep.Equals("Hour"))
            {
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                endDate = startDate.AddDays(1).AddSeconds(-1);
            }
            else if (timeStep.Equals("Week"))
            {
                // Moves the start back to the Monday of its week and the end forward to the Sunday
                // of its week; both keep the time of day they already had.
                daysInBetween = ((int)startDate.DayOfWeek + 6) % 7 + 1;
                startDate = startDate.AddDays(-daysInBetween + 1);
                daysInBetween = ((int)endDate.DayOfWeek + 6) % 7 + 1;
                endDate = endDate.AddDays(-daysInBetween + 1).AddDays(6);
            }
            else if (timeStep.Equals("Month"))
            {
                // Widens to whole months: a start in the middle of one month and an end in the
                // middle of the next become the first of the start month, 00:00:00, up to the last
                // second of the end month.
                startDate = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);
                endDate = new DateTime(endDate.Year, endDate.Month, 1, 0, 0, 0);
                endDate = endDate.AddMonths(1).AddSeconds(-1);
            }
        }

        /// <summary>
        /// Reads the search form and redirects to the GET Index with the computed borders as route
        /// values, so the result page can be reloaded and bookmarked.
        /// </summary>
        [HttpPost]
        public ActionResult Index(FormCollection collection)
        {
            String[] keys = collection.AllKeys;
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;

            // The date and shop fields are found by any key that contains the given text; First
            // throws when the form has no such key.
            GetIntervalBorders(collection["TimeInterval"], collection[keys.First(s => s.Contains("StartDate"))], collection[keys.First(s => s.Contains("EndDate"))], collection["TimeStep"], ref startDate, ref endDate);

            String shopFieldName = keys.First(s => s.Contains("ShopId"));
            String shopId = collection[shopFieldName];
            String entranceId = collection["EntranceList"];
            String peopleType = collection["PeopleType"];
            String timeStep = collection["TimeStep"];

            return RedirectToAction("Index", new { shopId = shopId, entranceId = entranceId, startDate = startDate, endDate = endDate, timeStep = timeStep, peopleType = peopleType });
        }

        /// <summary>
        /// Passes the statistics for one shop, or for all of its entrances when entranceId contains
        /// "All", to the view, together with the list of shops the user may choose from.
        /// </summary>
        public ActionResult Index(String shopId, String entranceId, String timeInterval, DateTime startDate, DateTime endDate, String timeStep, String peopleType)
        {
            CheckUserShop(shopId, entranceId);
            ViewData["StartDate"] = startDate;
            ViewData["EndDate"] = endDate;
            ViewData["ShopName"] = _dbProvidor.GetShop(Convert.ToInt32(shopId)).Name;
            ViewData["Shop"] = _dbProvidor.GetShop(Convert.ToInt32(shopId));
            ViewData["EntranceName"] = entranceId.Contains("All") ? ViewRes.StatisticStrings.All : _dbProvidor.GetEntrance(Convert.ToInt32(entranceId)).Name;
            // Entrances are sorted by Channel so the view lists them in a stable order.
            ViewData["Entrances"] = (entranceId.Contains("All") ? _dbProvidor.GetShopEntrances(Convert.ToInt32(shopId)).ToArray() : new Entrance[] { _dbProvidor.GetEntrance(Convert.ToInt32(entranceId)) }).OrderBy(e => e.Channel).ToArray();
            ViewData["Passages"] = GetPassages(shopId, entranceId, startDate, endDate, timeStep);
            ViewData["ShopId"] = shopId;
            ViewData["EntranceId"] = entranceId;
            ViewData["PeopleType"] = peopleType;
            ViewData["TimeStep"] = timeStep;

            String userName = User.Identity.Name;
            // The user record is matched by name; First throws if no user has the logged-in name.
            Guid userId = _dbProvidor.GetUsers().First(u => u.UserName.Equals(userName)).UserId;
            IQueryable<Shop> shops = null;
            // Administrators are offered every shop, others only the shops linked to their user
            // id.
            if (User.IsInRole("Administrator"))
            {
                shops = _dbProvidor.GetShops();
            }
            else
            {
                shops = _dbProvidor.GetShops(userId);
            }
            ViewData["Shops"] = shops.ToList();
            return View();
        }

        /// <summary>
        /// Takes the raw form strings, computes the borders itself and renders the "Chart" view
        /// with the same data as Index, but without the shop list.
        /// </summary>
        public ViewResult ShowChartAjax(String shopId, String entranceId, String timeInterval, String startDateString, String endDateString, String timeStep, String peopleType)
        {
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;
            CheckUserShop(shopId, entranceId);
            GetIntervalBorders(timeInterval, startDateString, endDateString, timeStep, ref startDate, ref endDate);
            ViewData["StartDate"] = startDate;
            ViewData["EndDate"] = endDate;
            ViewData["ShopName"] = _dbProvidor.GetShop(Convert.ToInt32(shopId)).Name;
            ViewData["Shop"] = _dbProvidor.GetShop(Convert.ToInt32(shopId));
            ViewData["EntranceName"] = entranceId.Contains("All") ? ViewRes.StatisticStrings.All : _dbProvidor.GetEntrance(Convert.ToInt32(entranceId)).Name;
            ViewData["Entrances"] = (entranceId.Contains("All") ? _dbProvidor.GetShopEntrances(Convert.ToInt32(shopId)).ToArray() : new Entrance[] { _dbProvidor.GetEntrance(Convert.ToInt32(entranceId)) }).OrderBy(e => e.Channel).ToArray();
            ViewData["Passages"] = GetPassages(shopId, entranceId, startDate, endDate, timeStep);
            ViewData["ShopId"] = shopId;
            ViewData["EntranceId"] = entranceId;
            ViewData["PeopleType"] = peopleType;
            ViewData["TimeStep"] = timeStep;
            return View("Chart");
        }

        /// <summary>
        /// Like Index, but takes borders that are already computed and omits the shop list.
        /// </summary>
        public ActionResult Statistic(String shopId, String entranceId, DateTime startDate, DateTime endDate, String timeStep, String peopleType)
        {
            CheckUserShop(shopId, entranceId);
            ViewData["StartDate"] = startDate;
            ViewData["EndDate"] = endDate;
            ViewData["ShopName"] = _dbProvidor.GetShop(Convert.ToInt32(shopId)).Name;
            ViewData["Shop"] = _dbProvidor.GetShop(Convert.ToInt32(shopId));
            ViewData["EntranceName"] = entranceId.Contains("All") ? ViewRes.StatisticStrings.All : _dbProvidor.GetEntrance(Convert.ToInt32(entranceId)).Name;
            ViewData["Entrances"] = (entranceId.Contains("All") ? _dbProvidor.GetShopEntrances(Convert.ToInt32(shopId)).ToArray() : new Entrance[] { _dbProvidor.GetEntrance(Convert.ToInt32(entranceId)) }).OrderBy(e => e.Channel).ToArray();
            ViewData["Passages"] = GetPassages(shopId, entranceId, startDate, endDate, timeStep);
            ViewData["ShopId"] = shopId;
            ViewData["EntranceId"] = entranceId;
            ViewData["PeopleType"] = peopleType;
            ViewData["TimeStep"] = timeStep;
            return View();
        }

        /// <summary>
        /// A user who is no Administrator reads only the shops linked to him and their entrances.
        /// </summary>
        private void CheckUserShop(String shopId, String entranceId)
        {
            if (!User.IsInRole("Administrator"))
            {
                String userName = User.Identity.Name;
                Guid userId = _dbProvidor.GetUsers().First(u => u.UserName.Equals(userName)).UserId;
                int[] shopIds = _dbProvidor.GetShops(userId).Select(s => s.ID).ToArray();
                // Refused unless the shop is linked; the entrance passes when it is "All", else
                // its own ShopID must also be one of the linked shops. A non-numeric id makes
                // Convert.ToInt32 throw before any check.
                if (!shopIds.Contains(Convert.ToInt32(shopId)) || !(entranceId.Contains("All") || shopIds.Contains(_dbProvidor.GetEntrance(Convert.ToInt32(entranceId)).ShopID)))
                {
                    throw new HttpException(403, "The shop is not linked to this user.");
                }
            }
        }

        /// <summary>
        /// Reads dates written as day.month.four-digit year with dots; empty or unreadable text
        /// returns the current moment instead of throwing.
        /// </summary>
        private DateTime ParseDate(String dateString)
        {
            DateTime date = DateTime.Now;
            try
            {
                if (!String.IsNullOrEmpty(dateString))
                {
                    date = DateTime.ParseExact(dateString, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }
            return date;
        }

        /// <summary>
        /// Returns one Passage per entrance and per step, with Incoming and Outgoing summed over
        /// the raw passages inside that step. Steps with no traffic are still returned with zero
        /// counts, so every entrance has the same number of rows.
        /// </summary>
        private List<Passage> GetPassages(String shopId, String entranceId, DateTime startTime, DateTime endTime, String timeStep)
        {
            List<Passage> allPassages = new List<Passage>();
            int[] entranceIds = new int[] { };
            if (entranceId.Contains("All"))
            {
                int shop = Convert.ToInt32(shopId);
                // Raw passages are loaded once for the whole range and then split into buckets in
                // memory.
                allPassages.AddRange(_dbProvidor.GetPassages().Where(passage => passage.Entrance.ShopID == shop && passage.Time >= startTime && passage.Time <= endTime));
                entranceIds = _dbProvidor.GetShopEntrances(shop).Select(e => e.ID).ToArray();
            }
            else
            {
                int entrance = Convert.ToInt32(entranceId);
                allPassages.AddRange(_dbProvidor.GetPassages().Where(passage => passage.EntranceID == entrance && passage.Time >= startTime && passage.Time <= endTime));
                entranceIds = new int[] { entrance };
            }

            List<Passage> resultPassages = new List<Passage>();
            foreach (int entrance in entranceIds)
            {
                // Each entrance restarts at startTime; the copy drops the fractions of a second.
                DateTime incStartTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second);
                DateTime incEndTime = GetEndDateForStep(startTime, timeStep);
                // Buckets are inclusive at both ends and the next one starts one second after the
                // last ended. With the Day step a bucket runs from 00:00:00 to 23:59:59 and the
                // next begins at 00:00:00 on the following day.
                while (incStartTime < endTime)
                {
                    Passage resultPassage = new Passage { Time = incStartTime, EntranceID = entrance };
                    foreach (Passage pass in allPassages.Where(pass => pass.EntranceID == entrance && pass.Time >= incStartTime && pass.Time <= incEndTime))
                    {
                        resultPassage.Incoming += pass.Incoming;
                        resultPassage.Outgoing += pass.Outgoing;
                    }
                    resultPassage.EntranceID = entrance;
                    resultPassages.Add(resultPassage);
                    incStartTime = incEndTime.AddSeconds(1);
                    incEndTime = GetEndDateForStep(incStartTime, timeStep);
                }
            }
            // Rows are grouped by entrance in the order of entranceIds and, within each entrance,
            // sorted by time.
            return resultPassages;
        }

        /// <summary>
        /// Only computes the borders and hands the ids and dates to the "ExportLink" view; the data
        /// is read later by Export.
        /// </summary>
        public ViewResult GetExportLink(String shopId, String entranceId, String timeInterval, String startDateString, String endDateString, String timeStep)
        {
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;
            GetIntervalBorders(timeInterval, startDateString, endDateString, timeStep, ref startDate, ref endDate);
            ViewData["ShopId"] = shopId;
            ViewData["EntranceId"] = entranceId;
            ViewData["StartDate"] = startDate;
            ViewData["EndDate"] = endDate;
            ViewData["TimeStep"] = timeStep;
            return View("ExportLink");
        }

        /// <summary>
        /// Writes the bucketed passages to an Excel XML workbook, with a header row in bold italic
        /// and one row per bucket.
        /// </summary>
        public ActionResult Export(String shopId, String entranceId, DateTime startTime, DateTime endTime, String timeStep)
        {
            CheckUserShop(shopId, entranceId);
            Workbook book = new Workbook();
            book.Properties.Author = "ixnoRia";
            book.Properties.Created = DateTime.Today;
            book.Properties.LastAutor = "ixnoRia";
            book.Properties.Version = "14";
            book.ExcelWorkbook.ActiveSheet = 1;
            book.ExcelWorkbook.DisplayInkNotes = false;
            book.ExcelWorkbook.FirstVisibleSheet = 1;
            book.ExcelWorkbook.ProtectStructure = false;
            book.ExcelWorkbook.WindowHeight = 800;
            book.ExcelWorkbook.WindowTopX = 0;
            book.ExcelWorkbook.WindowTopY = 0;
            book.ExcelWorkbook.WindowWidth = 600;
            Style style = new Style("s1");
            style.Font.Bold = true;
            style.Font.Italic = true;
            style.Font.Color = "#000000";
            book.AddStyle(style);

            Worksheet worksheet = new Worksheet("Лист 1");
            // Row 0 holds the column titles, so the data rows start at index 1.
            worksheet.AddCell(0, 0, ViewRes.StatisticStrings.Entrance, 0, style.UniqueName, 0, 0);
            worksheet.AddCell(0, 1, ViewRes.StatisticStrings.Date, 0, style.UniqueName, 0, 0);
            worksheet.AddCell(0, 2, ViewRes.StatisticStrings.Incoming, 0, style.UniqueName, 0, 0);
            worksheet.AddCell(0, 3, ViewRes.StatisticStrings.Outcoming, 0, style.UniqueName, 0, 0);

            List<Passage> allPassages = GetPassages(shopId, entranceId, startTime, endTime, timeStep);
            String dateFormat = GetStringFormatForStep(timeStep);

            if (allPassages != null)
            {
                for (int i = 0; i < allPassages.Count; ++i)
                {
                    // The entrance is read again for each row to print its Channel in the first
                    // column.
                    Entrance entrance = _dbProvidor.GetEntrance(allPassages[i].EntranceID);
                    worksheet.AddCell(i + 1, 0, entrance.Channel, "", 0, "", 0, 0);
                    // The bucket start is printed with the format that suits the step, such as the
                    // time of day for Hour steps.
                    worksheet.AddCell(i + 1, 1, allPassages[i].Time.ToString(dateFormat), "", 0, "", 0, 0);
                    worksheet.AddCell(i + 1, 2, allPassages[i].Incoming, "", 0, "", 0, 0);
                    worksheet.AddCell(i + 1, 3, allPassages[i].Outgoing, "", 0, "", 0, 0);
                }
            }

            book.AddWorksheet(worksheet);
            String xmlResult = book.ExportToXML();

            // The file name joins shop id, entrance id and both borders, each formatted with the
            // current culture.
            return new ExcelResult(String.Format("{0}_{1}_{2}_{3}.xls", shopId, entranceId, startTime, endTime), xmlResult);
        }

        /// <summary>
        /// Returns the last second of the step that contains startDate. Hour gives minute 59,
        /// second 59 of its hour, Day gives 23:59:59, Week the Sunday of its Monday-based week at
        /// 23:59:59, and Month the last second of the month. Any other step returns the current
        /// moment.
        /// </summary>
        private DateTime GetEndDateForStep(DateTime startDate, String step)
        {
            DateTime endDate = DateTime.Now;
            if (step.Equals("Hour"))
            {
                endDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, 59, 59);
            }
            else if (step.Equals("Day"))
            {
                endDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59);
            }
            else if (step.Equals("Week"))
            {
                int daysInBetween = ((int)startDate.DayOfWeek + 6) % 7 + 1;
                startDate = startDate.AddDays(-daysInBetween + 1);
                DateTime end = startDate.AddDays(6);
                endDate = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
            }
            else if (step.Equals("Month"))
            {
                endDate = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);
                endDate = endDate.AddMonths(1).AddSeconds(-1);
            }
            return endDate;
        }

        /// <summary>
        /// Picks how a bucket start is shown. Day, Week and any unknown step show only the date,
        /// Hour adds hours and minutes, and Month shows the month name and year in the current
        /// culture.
        /// </summary>
        private String GetStringFormatForStep(String timeStep)
        {
            String dateFormat = "dd.MM.yyyy";
            if (timeStep.Equals("Hour"))
            {
                dateFormat = "dd.MM.yyyy HH:mm";
            }
            else if (timeStep.Equals("Day"))
            {
                dateFormat = "dd.MM.yyyy";
            }
            else if (timeStep.Equals("Week"))
            {
                dateFormat = "dd.MM.yyyy";
            }
            else if (timeStep.Equals("Month"))
            {
                dateFormat = "MMMM yyyy";
            }
            return dateFormat;
        }
    }
}
