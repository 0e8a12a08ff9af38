<%@ WebService Language="C#" Class="Stubs.WSIF" %>
