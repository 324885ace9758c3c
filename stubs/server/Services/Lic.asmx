<%@ WebService Language="C#" Class="ZenroLin.Server.Lic, ZenroLin.Server" %>
