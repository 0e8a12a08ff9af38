<%-- Stands in for the interface site's showtemplate.aspx: the print template at the link's size, drawn by the site's PicDownload_new.aspx. --%>
<%@ Page Language="C#" Inherits="Stubs.InterfacePicture" %>
<script runat="server">protected void Page_Load(object sender, EventArgs e) { HandOn("vcode", "PicDownload_new.aspx", null); }</script>
