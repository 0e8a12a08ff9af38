<%@ Page Language="C#" MasterPageFile="~/XF.Master" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">重置密码</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>重置密码</h1>
<% if (Request["ekey"] != null) { %>
<p>重置密码的邮件已发送到 <%= HttpUtility.HtmlEncode(Request["email"]) %>。</p>
<button onclick="call('RespondRequest', { type: 'CFFJMMYJ', email: '<%= HttpUtility.JavaScriptStringEncode(Request["email"]) %>', ekey: '<%= HttpUtility.JavaScriptStringEncode(Request["ekey"]) %>' }, function (r) { show('rpMsg', r.charAt(0) == '1' ? '邮件已重新发送' : message(r)); })">重发邮件</button>
<% } else { %>
<p>新密码 <input id="rpPwd" type="password" /></p>
<button onclick="call('RespondRequest', { type: 'SZMM', accountType: 1, token: '<%= HttpUtility.JavaScriptStringEncode(Request["verify"]) %>', uid: '<%= HttpUtility.JavaScriptStringEncode(Request["uid"]) %>', pwd: hash('rpPwd') }, answer('rpMsg'))">设置密码</button>
<% } %>
<span id="rpMsg"></span>
</asp:Content>
