<%@ WebService Language="C#" Class="AltaNixServer.ImportMethods, AltaNixServer" %>
