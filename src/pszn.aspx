<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.pszn" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">拍摄指南</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>拍摄指南</h1>
<p>请穿深色有领上衣，正面免冠，背景整洁，光线均匀。</p>
</asp:Content>
