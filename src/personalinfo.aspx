<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.personalinfo" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">个人信息</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>个人信息</h1>
<p>用户名 <input id="un" value="<%= HttpUtility.HtmlAttributeEncode(un) %>" /> <button onclick="call('BackGroundWork', { type: 'PERINFOCHECK', cType: 'un', pVal: val('un') }, answer('piMsg'))">检测</button></p>
<p>姓名 <input id="realname" value="<%= HttpUtility.HtmlAttributeEncode(realname) %>" /> 性别 <select id="sex"><option value="1"<%= sex == "1" ? " selected" : "" %>>男</option><option value="2"<%= sex == "2" ? " selected" : "" %>>女</option></select>
生日 <input id="birthday" value="<%= birthday %>" /></p>
<p>省 <input id="province" value="<%= HttpUtility.HtmlAttributeEncode(province) %>" /> 市 <input id="city" value="<%= HttpUtility.HtmlAttributeEncode(city) %>" /> 地址 <input id="address" value="<%= HttpUtility.HtmlAttributeEncode(address) %>" /></p>
<p>余额：<span id="fee"><%= fee %></span> 元 <a href="recharge.aspx">充值</a></p>
<button onclick="call('BackGroundWork', { type: 'SAVEPERINFO', info: [val('un'), val('realname'), val('sex'), val('birthday'), val('province'), val('city'), val('address')].join('#') }, answer('piMsg'))">保存</button>
<span id="piMsg"></span>
<h2>修改密码</h2>
<p>原密码 <input id="oldpwd" type="password" /> 新密码 <input id="newpwd" type="password" />
<button onclick="call('BackGroundWork', { type: 'PWDCHANGE', oldpwd: val('oldpwd'), newpwd: val('newpwd') }, answer('pwMsg'))">修改</button> <span id="pwMsg"></span></p>
<h2>手机：<span id="phone"><%= HttpUtility.HtmlEncode(phone) %></span></h2>
<p>新手机号 <input id="newPhone" /> <button onclick="call('RespondRequest', { type: 'XGXX', mType: '01', value: val('newPhone') }, function (r) { if (r.charAt(0) == '1') phoneVerify = message(r).split('verify=')[1]; show('phMsg', r.charAt(0) == '1' ? '短信已发送' : message(r)); })">获取短信验证码</button>
短信验证码 <input id="phCode" /> <button onclick="call('RespondRequest', { type: 'YZXGSJ', phone: val('newPhone'), verifyCode: val('phCode'), verify: phoneVerify }, answer('phMsg'))">保存</button> <span id="phMsg"></span></p>
<script>var phoneVerify = '';</script>
<h2>邮箱：<span id="email"><%= HttpUtility.HtmlEncode(email) %></span></h2>
<p>新邮箱 <input id="newEmail" /> <button onclick="call('BackGroundWork', { type: 'PERINFOCHECK', cType: 'email', pVal: val('newEmail') }, function (r) { if (r.charAt(0) == '1') call('RespondRequest', { type: 'XGXX', mType: '02', value: val('newEmail') }, answer('emMsg')); else show('emMsg', message(r)); })">发送确认邮件</button> <span id="emMsg"></span></p>
</asp:Content>
