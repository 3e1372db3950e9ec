<%@ Control Language="C#" Inherits="CMS.Util.CMSModule" %>
<ul>
<% foreach (string key in ModuleParameters) { %>
    <li><%= key %>: <%= Server.HtmlEncode(ModuleParameters[key]) %></li>
<% } %>
</ul>
