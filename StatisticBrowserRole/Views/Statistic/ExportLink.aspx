<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Export</title></head>
<body>
  <a href="<%: Url.Action("Export", new { shopId = ViewData["ShopId"], entranceId = ViewData["EntranceId"], startTime = ViewData["StartDate"], endTime = ViewData["EndDate"], timeStep = ViewData["TimeStep"] }) %>">Excel: <%: ((DateTime)ViewData["StartDate"]).ToString("dd.MM.yyyy HH:mm") %> – <%: ((DateTime)ViewData["EndDate"]).ToString("dd.MM.yyyy HH:mm") %></a>
</body>
</html>
