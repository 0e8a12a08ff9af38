<%@ Page Language="C#" MasterPageFile="~/XF.Master" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">选择证件</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>选择证件</h1>
<p>请选择要办理的证件类型，拍摄并上传相片后在此查询。</p>
<h2>相片查询</h2>
<p><select id="qType"><option value="other">图像号查询</option><option value="local">旧版证照</option><option value="order">订单查询</option></select>
图像号/订单号 <input id="qPid" /> 采集时间(时分秒)/查询密码/手机或邮箱 <input id="qPwd" />
<button onclick="call('BackGroundWork', { type: 'TXCX', info: val('qType') + '#' + val('qPid') + '#' + val('qPwd') }, function (r) { if (r.charAt(0) == '1') photoFound(message(r).split('#')[0]); else show('qMsg', r.charAt(0) == 'v' ? '<table>' + r.substring(r.indexOf('@@') + 2) + '</table>' : message(r)); })">查询</button></p>
<p>证照查询：图像号 <input id="sPid" /> 查询密码 <input id="sPwd" />
<button onclick="call('BackGroundWork', { type: 'SEARCH', pid: val('sPid'), pwd: val('sPwd') }, function (r) { var a = message(r).split('#'); show('qMsg', r.charAt(0) == '1' ? a[3] + '<a href=\'' + a[4] + '\'>冲印模板</a> <a href=\'' + a[5] + '\'>打印回执</a>' : message(r)); })">查询</button></p>
<div id="qMsg"></div>
<script>
function photoFound(pid) { addToCookie('piduploadlist', pid); addToCookie('pidlist', pid); location = 'resultveiwing.aspx?pid=' + encodeURIComponent(pid); }
</script>
</asp:Content>
