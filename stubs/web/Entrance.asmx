<%@ WebService Language="C#" Class="Stubs.Entrance" %>
