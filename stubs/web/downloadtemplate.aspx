<%-- Stands in for the interface site's downloadtemplate.aspx: the whole print template to download, from the site's PicDownload_new.aspx. --%>
<%@ Page Language="C#" Inherits="Stubs.InterfacePicture" %>
<script runat="server">protected void Page_Load(object sender, EventArgs e) { HandOn("vcode", "PicDownload_new.aspx", "SignKey"); }</script>
