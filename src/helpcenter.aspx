<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.helpcenter" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">帮助中心</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>帮助中心</h1>
<p>意见反馈：邮箱 <input id="fbEmail" /> 手机 <input id="fbPhone" /></p>
<p><textarea id="fbText"></textarea></p>
<button onclick="call('RespondRequest', { type: 'YJFK', email: val('fbEmail'), phone: val('fbPhone'), text: val('fbText') }, answer('fbMsg'))">提交</button>
<span id="fbMsg"></span>
</asp:Content>
