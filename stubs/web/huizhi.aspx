<%-- Stands in for the interface site's huizhi.aspx: the receipt, drawn by the site's HzPic.aspx. --%>
<%@ Page Language="C#" Inherits="Stubs.InterfacePicture" %>
<script runat="server">protected void Page_Load(object sender, EventArgs e) { HandOn("pcode", "HzPic.aspx", null); }</script>
