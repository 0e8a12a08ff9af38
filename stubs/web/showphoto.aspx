<%-- Stands in for the interface site's showphoto.aspx: the photo, as the site's ShowPhoto.aspx draws it (the one size the site asks for, 30x45, is its ORDER size). --%>
<%@ Page Language="C#" Inherits="Stubs.InterfacePicture" %>
<script runat="server">protected void Page_Load(object sender, EventArgs e) { HandOn("vcode", "ShowPhoto.aspx?rtype=" + (Request["width"] == null ? "GETPHOTO" : "ORDER"), null); }</script>
