<%@ Page Language="C#" %>
<%@ Register TagPrefix="site" Namespace="WebSite" %>
<html>
<body>
<h1><site:LocalizedLabel id="Loading" ResourceString="GPVLoading" runat="server" /></h1>
<p>UI: <span id="ui"><%= System.Threading.Thread.CurrentThread.CurrentUICulture.Name %></span>
Formats: <span id="formats"><%= System.Threading.Thread.CurrentThread.CurrentCulture.Name %></span></p>
</body>
</html>
