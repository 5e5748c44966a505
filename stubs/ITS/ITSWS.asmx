<%@ WebService Language="C#" Class="ITS.ITSWS" %>
