<%@ Application Codebehind="Global.asax.cs" Inherits="StatisticBrowserRole.MvcApplication" Language="C#" %>
