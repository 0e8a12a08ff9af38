<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.register" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">注册</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>注册</h1>
<h2>邮箱注册</h2>
<p>邮箱 <input id="regEmail" /> 密码 <input id="regPwd" type="password" /></p>
<p>验证码 <input id="regCode" size="4" /> <img src="ValidateCode.aspx" alt="验证码" onclick="newCode(this)" /></p>
<button onclick="call('RespondRequest', { type: 'YXZC', account: val('regEmail'), pwd: hash('regPwd'), verifyCode: val('regCode') }, function (r) { if (r.indexOf('url:') > 0) location = r.substring(r.indexOf('url:') + 4); else show('regMsg', message(r)); })">注册</button>
<span id="regMsg"></span>
<h2>手机注册</h2>
<p>手机号 <input id="regPhone" /> <button onclick="call('RespondRequest', { type: 'FSDX', phone: val('regPhone'), requestType: 1 }, answer('phMsg'))">获取短信验证码</button></p>
<p>短信验证码 <input id="regToken" /> 密码 <input id="phPwd" type="password" /></p>
<p>验证码 <input id="phCode" size="4" /> <img src="ValidateCode.aspx" alt="验证码" onclick="newCode(this)" /></p>
<button onclick="call('RespondRequest', { type: 'SJZC', token: val('regToken'), yzm: val('phCode'), phone: val('regPhone'), pwd: hash('phPwd') }, answer('phMsg'))">注册</button>
<span id="phMsg"></span>
</asp:Content>
