<%@ WebService Language="C#" Class="AltaNixServer.AttendanceMethods, AltaNixServer" %>
