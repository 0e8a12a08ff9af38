<%@ WebService Language="C#" Class="Stubs.torlatec_ws" %>
