<%@ WebService Language="C#" Class="ZenroLin.Server.DeviceSetup, ZenroLin.Server" %>
