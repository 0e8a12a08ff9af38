<%@ Page Language="C#" MasterPageFile="~/XF.Master" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">注册成功</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>注册成功</h1>
<p>激活邮件已发送到 <%= HttpUtility.HtmlEncode(Request["account"]) %>，请在24小时内点击邮件中的链接激活帐号。</p>
<button onclick="call('RespondRequest', { type: 'CFYJ', token: '<%= HttpUtility.JavaScriptStringEncode(Request["token"]) %>', uid: '<%= HttpUtility.JavaScriptStringEncode(Request["uid"]) %>', account: '<%= HttpUtility.JavaScriptStringEncode(Request["account"]) %>' }, function (r) { show('okMsg', r.charAt(0) == '1' ? '邮件已重新发送' : message(r)); })">重发激活邮件</button>
<span id="okMsg"></span>
</asp:Content>
