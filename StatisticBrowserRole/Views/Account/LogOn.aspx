<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Log on</title></head>
<body>
  <h1>Log on</h1>
  <p style="color: red"><%: ViewData["Message"] %></p>
  <form method="post" action="<%: Url.Action("LogOn", "Account") %>">
    <input type="hidden" name="returnUrl" value="<%: Request["ReturnUrl"] ?? Request["returnUrl"] %>" />
    <p>User name: <input type="text" name="userName" value="<%: Request["userName"] %>" /></p>
    <p>Password: <input type="password" name="password" /></p>
    <p><input type="submit" value="Log on" /></p>
  </form>
</body>
</html>
