<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.resetpassword1" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">找回密码</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>找回密码</h1>
<p><select id="accountType"><option value="1">邮箱</option><option value="2">手机</option></select> 帐号 <input id="fpAccount" /></p>
<p>验证码 <input id="fpCode" size="4" /> <img src="ValidateCode.aspx" alt="验证码" onclick="newCode(this)" /></p>
<button onclick="call('RespondRequest', { type: 'CSMM', account: val('fpAccount'), verifyCode: val('fpCode'), accountType: val('accountType') }, function (r) { if (r.indexOf('1:url:') == 0) location = r.substring(6); else show('fpMsg', message(r)); })">下一步</button>
<button onclick="call('RespondRequest', { type: 'RESENDMESSAGE', account: val('fpAccount') }, answer('fpMsg'))">重发短信</button>
<span id="fpMsg"></span>
<h2>手机找回</h2>
<p>短信验证码 <input id="fpToken" /> <button onclick="call('RespondRequest', { type: 'JYYZM', phone: val('fpAccount'), yzm: val('fpToken') }, answer('fpMsg'))">校验</button></p>
<p>新密码 <input id="fpPwd" type="password" /> <button onclick="call('RespondRequest', { type: 'SZMM', accountType: 2, token: val('fpToken'), phone: val('fpAccount'), pwd: hash('fpPwd') }, answer('fpMsg'))">设置密码</button></p>
</asp:Content>
