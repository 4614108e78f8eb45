<%@ WebService Language="C#" Class="AltaNixServer.SecurityMethods, AltaNixServer" %>
