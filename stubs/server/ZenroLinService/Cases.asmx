<%@ WebService Language="C#" Class="ZenroLin.Server.Cases, ZenroLin.Server" %>
