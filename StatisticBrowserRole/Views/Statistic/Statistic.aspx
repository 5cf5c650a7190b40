<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: ViewData["ShopName"] %></title></head>
<body>
  <h2><%: ViewData["ShopName"] %>, <%: ViewData["EntranceName"] %>: <%: ((DateTime)ViewData["StartDate"]).ToString("dd.MM.yyyy HH:mm") %> – <%: ((DateTime)ViewData["EndDate"]).ToString("dd.MM.yyyy HH:mm") %></h2>
  <% Html.RenderPartial("Passages"); %>
</body>
</html>
