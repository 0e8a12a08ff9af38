<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.fwxy" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">服务协议</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>服务协议</h1>
<p>使用本站服务即表示您同意本协议：您上传的相片只用于办理证件，付款后的订单按所选服务处理。</p>
</asp:Content>
