<%-- Stands in for the interface site's downloadphoto.aspx: the photo to download, from the site's DownloadPhoto.aspx. --%>
<%@ Page Language="C#" Inherits="Stubs.InterfacePicture" %>
<script runat="server">protected void Page_Load(object sender, EventArgs e) { HandOn("vcode", "DownloadPhoto.aspx", "DownloadKey"); }</script>
