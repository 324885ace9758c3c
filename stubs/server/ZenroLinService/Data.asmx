<%@ WebService Language="C#" Class="ZenroLin.Server.DataService, ZenroLin.Server" %>
