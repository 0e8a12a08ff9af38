<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.aboutUs" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">关于我们</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>关于我们</h1>
<p>我的幸福相馆提供证件照采集、处理、冲印和回执服务。</p>
</asp:Content>
