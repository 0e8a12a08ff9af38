<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.registerActivity" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">帐号激活</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>帐号激活</h1>
<% string error = Request["error"]; %>
<% if (error == SolaUtils.StringUtils.MD5Encode("0result@token.verifyfail")) { %>
<p id="actMsg">帐号激活成功，请登录。</p>
<% } else { %>
<p>激活链接已失效或激活失败。</p>
<button onclick="call('RespondRequest', { type: 'CFJHYJ', verify: '<%= HttpUtility.JavaScriptStringEncode(Request["verify"]) %>', uid: '<%= HttpUtility.JavaScriptStringEncode(Request["uid"]) %>' }, function (r) { show('actMsg', r.charAt(0) == '1' ? '激活邮件已重新发送' : message(r)); })">重发激活邮件</button>
<p id="actMsg"></p>
<% } %>
</asp:Content>
