<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%-- The passages summed per step and entrance as bars (green: incoming, blue: outgoing). --%>
<%
    List<Passage> passages = (List<Passage>)ViewData["Passages"];
    Entrance[] entrances = (Entrance[])ViewData["Entrances"];
    String step = (String)ViewData["TimeStep"];
    String people = (String)ViewData["PeopleType"];
    int most = Math.Max(1, passages.Select(p => Math.Max(p.Incoming, p.Outgoing)).DefaultIfEmpty(0).Max());
%>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: ViewData["ShopName"] %></title></head>
<body>
  <h2><%: ViewData["ShopName"] %>, <%: ViewData["EntranceName"] %>: <%: ((DateTime)ViewData["StartDate"]).ToString("dd.MM.yyyy HH:mm") %> – <%: ((DateTime)ViewData["EndDate"]).ToString("dd.MM.yyyy HH:mm") %></h2>
  <table>
    <% foreach (Passage passage in passages) { Entrance entrance = entrances.First(e => e.ID == passage.EntranceID); %>
    <tr>
      <td><%: entrance.Channel %> <%: entrance.Name %></td>
      <td><%: passage.Time.ToString(step == "Hour" ? "dd.MM.yyyy HH:mm" : step == "Month" ? "MMMM yyyy" : "dd.MM.yyyy") %></td>
      <td>
        <% if (people != "Outgoing") { %><div><span style="display: inline-block; background: green; height: 10px; width: <%: passage.Incoming * 400 / most %>px"></span> <%: passage.Incoming %></div><% } %>
        <% if (people != "Incoming") { %><div><span style="display: inline-block; background: blue; height: 10px; width: <%: passage.Outgoing * 400 / most %>px"></span> <%: passage.Outgoing %></div><% } %>
      </td>
    </tr>
    <% } %>
  </table>
</body>
</html>
