<%@ Application Codebehind="src/Global.asax.cs" Inherits="StatisticBrowserRole.MvcApplication" Language="C#" %>
