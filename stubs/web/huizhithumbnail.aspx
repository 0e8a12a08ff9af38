<%-- Stands in for the interface site's huizhithumbnail.aspx: the receipt at the link's size, drawn by the site's HzPic.aspx. --%>
<%@ Page Language="C#" Inherits="Stubs.InterfacePicture" %>
<script runat="server">protected void Page_Load(object sender, EventArgs e) { HandOn("vcode", "HzPic.aspx", null); }</script>
