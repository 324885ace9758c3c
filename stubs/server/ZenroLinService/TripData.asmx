<%@ WebService Language="C#" Class="ZenroLin.Server.TripData, ZenroLin.Server" %>
