<%@ WebHandler Language="C#" Class="ZenroLin.Server.ProvisionDatabase, ZenroLin.Server" %>
