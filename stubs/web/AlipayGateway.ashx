<%@ WebHandler Language="C#" Class="Stubs.AlipayGateway" %>
