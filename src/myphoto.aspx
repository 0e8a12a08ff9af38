<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.myphoto" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">我的相片</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>我的相片</h1>
<p>原始相片：<span id="ytCount"><%= ytCount %></span> 张</p>
<p>证件照：<span id="zjzCount"><%= zjzCount %></span> 张 <a href="myzjz.aspx">查看</a></p>
</asp:Content>
