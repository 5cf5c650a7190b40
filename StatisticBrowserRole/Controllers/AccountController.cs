/*
 * Logs users on and off with forms authentication checked against the membership provider. A new
 * or already valid log-on goes to a local return address other than the root if one was given, and
 * otherwise to the statistics of the user's first shop. A user with no shop is signed out again.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using DbAccessProvider;
using Roles = System.Web.Security.Roles;

namespace StatisticBrowserRole.Controllers
{
    /// <summary>
    /// Log-on and log-off of the statistics pages (forms authentication over the membership provider).
    /// </summary>
    public class AccountController : Controller
    {
        public ActionResult LogOn()
        {
            return Request.IsAuthenticated ? StatisticsEntry(User.Identity.Name) : View();
        }

        [HttpPost]
        public ActionResult LogOn(String userName, String password, String returnUrl)
        {
            if (!Membership.ValidateUser(userName, password))
            {
                ViewData["Message"] = "The user name or password is wrong.";
                return View();
            }
            FormsAuthentication.SetAuthCookie(userName, false);
            // IsLocalUrl rejects addresses outside this site, and a return address of "/" falls
            // through to the shop entry.
            if (Url.IsLocalUrl(returnUrl) && returnUrl != "/")
            {
                return Redirect(returnUrl);
            }
            return StatisticsEntry(userName);
        }

        public ActionResult LogOff()
        {
            FormsAuthentication.SignOut();
            return RedirectToAction("LogOn");
        }

        /// <summary>
        /// The statistics page of the user's first shop: all entrances, this week, by day.
        /// </summary>
        private ActionResult StatisticsEntry(String userName)
        {
            DbProvider dbProvider = new DbProvider();
            // Administrators get every shop and other users only their own; First throws if the
            // name has no user row.
            IQueryable<Shop> shops = Roles.IsUserInRole(userName, "Administrator") ? dbProvider.GetShops() : dbProvider.GetShops(dbProvider.GetUsers().First(u => u.UserName.Equals(userName)).UserId);
            Shop shop = shops.FirstOrDefault();
            if (shop == null)
            {
                FormsAuthentication.SignOut();
                ViewData["Message"] = "No shop is linked to this user.";
                return View("LogOn");
            }
            // DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of days back to Monday:
            // on a Wednesday (3 + 6) % 7 = 2, and on a Sunday (0 + 6) % 7 = 6.
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            // The range ends at 23:59:59 today.
            return RedirectToAction("Index", "Statistic", new { shopId = shop.ID, entranceId = "All", startDate = monday, endDate = DateTime.Today.AddDays(1).AddSeconds(-1), timeStep = "Day", peopleType = "All" });
        }
    }
}
