<%@ WebService Language="C#" Class="ZenroLin.Server.Mobile, ZenroLin.Server" %>
