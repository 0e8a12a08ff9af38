<%@ WebService Language="C#" Class="Stubs.sendemail_ws" %>
