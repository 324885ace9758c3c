<%@ WebHandler Language="C#" Class="ZenroLin.Server.Shape, ZenroLin.Server" %>
