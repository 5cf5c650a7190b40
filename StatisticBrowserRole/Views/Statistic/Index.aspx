<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%
    DateTime start = (DateTime)ViewData["StartDate"];
    DateTime end = (DateTime)ViewData["EndDate"];
    var choice = new { shopId = ViewData["ShopId"], entranceId = ViewData["EntranceId"], timeInterval = "Custom", startDateString = start.ToString("dd.MM.yyyy"), endDateString = end.ToString("dd.MM.yyyy"), timeStep = ViewData["TimeStep"], peopleType = ViewData["PeopleType"] };
%>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: ViewData["ShopName"] %></title></head>
<body>
  <p><%: Page.User.Identity.Name %> | <%: Html.ActionLink("Log off", "LogOff", "Account") %></p>
  <form method="post" action="<%: Url.Action("Index", "Statistic") %>">
    <p>Shop:
      <select name="ShopId">
        <% foreach (Shop shop in (List<Shop>)ViewData["Shops"]) { %>
        <option value="<%: shop.ID %>" <%: shop.ID.ToString() == (String)ViewData["ShopId"] ? "selected" : "" %>><%: shop.Name %></option>
        <% } %>
      </select>
      <%: ViewRes.StatisticStrings.Entrance %>:
      <select name="EntranceList">
        <option value="All"><%: ViewRes.StatisticStrings.All %></option>
        <% foreach (Entrance entrance in (Entrance[])ViewData["Entrances"]) { %>
        <option value="<%: entrance.ID %>" <%: entrance.ID.ToString() == (String)ViewData["EntranceId"] ? "selected" : "" %>><%: entrance.Channel %> <%: entrance.Name %></option>
        <% } %>
      </select>
    </p>
    <p>Interval:
      <select name="TimeInterval">
        <% foreach (String interval in new[] { "Custom", "ThisDay", "ThisWeek", "ThisMonth" }) { %><option><%: interval %></option><% } %>
      </select>
      from <input type="text" name="StartDate" value="<%: start.ToString("dd.MM.yyyy") %>" size="10" />
      to <input type="text" name="EndDate" value="<%: end.ToString("dd.MM.yyyy") %>" size="10" />
      Step:
      <select name="TimeStep">
        <% foreach (String step in new[] { "Hour", "Day", "Week", "Month" }) { %><option <%: step == (String)ViewData["TimeStep"] ? "selected" : "" %>><%: step %></option><% } %>
      </select>
      People:
      <select name="PeopleType">
        <% foreach (String people in new[] { "All", "Incoming", "Outgoing" }) { %><option <%: people == (String)ViewData["PeopleType"] ? "selected" : "" %>><%: people %></option><% } %>
      </select>
      <input type="submit" value="Show" />
    </p>
  </form>
  <h2><%: ViewData["ShopName"] %>, <%: ViewData["EntranceName"] %>: <%: start.ToString("dd.MM.yyyy HH:mm") %> – <%: end.ToString("dd.MM.yyyy HH:mm") %></h2>
  <p>
    <a href="<%: Url.Action("ShowChartAjax", choice) %>">Chart</a> |
    <a href="<%: Url.Action("Statistic", new { shopId = ViewData["ShopId"], entranceId = ViewData["EntranceId"], startDate = start, endDate = end, timeStep = ViewData["TimeStep"], peopleType = ViewData["PeopleType"] }) %>">Statistic</a> |
    <a href="<%: Url.Action("GetExportLink", choice) %>">Export</a>
  </p>
  <% Html.RenderPartial("Passages"); %>
</body>
</html>
