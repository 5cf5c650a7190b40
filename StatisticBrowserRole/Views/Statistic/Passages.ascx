<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%-- The passages summed per step and entrance, as a table (Index and Statistic). --%>
<%
    Entrance[] entrances = (Entrance[])ViewData["Entrances"];
    String step = (String)ViewData["TimeStep"];
    String people = (String)ViewData["PeopleType"];
%>
<table border="1" cellpadding="3">
  <tr>
    <th><%: ViewRes.StatisticStrings.Entrance %></th>
    <th><%: ViewRes.StatisticStrings.Date %></th>
    <% if (people != "Outgoing") { %><th><%: ViewRes.StatisticStrings.Incoming %></th><% } %>
    <% if (people != "Incoming") { %><th><%: ViewRes.StatisticStrings.Outcoming %></th><% } %>
  </tr>
  <% foreach (Passage passage in (List<Passage>)ViewData["Passages"]) { Entrance entrance = entrances.First(e => e.ID == passage.EntranceID); %>
  <tr>
    <td><%: entrance.Channel %> <%: entrance.Name %></td>
    <td><%: passage.Time.ToString(step == "Hour" ? "dd.MM.yyyy HH:mm" : step == "Month" ? "MMMM yyyy" : "dd.MM.yyyy") %></td>
    <% if (people != "Outgoing") { %><td><%: passage.Incoming %></td><% } %>
    <% if (people != "Incoming") { %><td><%: passage.Outgoing %></td><% } %>
  </tr>
  <% } %>
</table>
