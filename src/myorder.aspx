<%@ Page Language="C#" MasterPageFile="~/Order.Master" Inherits="XF_Web_Concise.myorder" %>
<asp:Content ContentPlaceHolderID="oTitle" runat="server">我的订单</asp:Content>
<asp:Content ContentPlaceHolderID="oBody" runat="server">
<h1>我的订单</h1>
<p>购物车：<span id="carCount">0</span> 件</p>
<%= loadingStr %>200px;}</style>');</script>
<div id="orderList"></div>
<script>
call('BackGroundWork', { type: 'LOADORDERLIST', loadsign: '<%= uid != "" ? "01" : "02" %>', searchpid: '<%= HttpUtility.JavaScriptStringEncode(searchPid) %>' }, function (r) {
    document.getElementById('loadtable').style.display = 'none';
    show('orderList', message(r));
});
call('BackGroundWork', { type: 'GETSHOPPINGCARGOODSNUMBER', user_id: '<%= uid %>' }, answer('carCount'));
</script>
<h2>收货地址</h2>
<div id="addressList"></div>
<p>收件人 <input id="adReceiver" /> 省 <input id="adProvince" /> 市 <input id="adCity" /> 地址 <input id="adAddress" /></p>
<p>邮编 <input id="adPostcode" /> 手机 <input id="adPhone" /> 邮箱 <input id="adEmail" /> <label><input id="adDefault" type="checkbox" />默认地址</label></p>
<button onclick="saveAddress('')">新增地址</button> <span id="adMsg"></span>
<script>
function address() { return [val('adReceiver'), val('adProvince'), val('adCity'), val('adAddress'), val('adPostcode'), val('adPhone'), val('adEmail'), document.getElementById('adDefault').checked ? '1' : '0']; }
function saveAddress(seq) {
    call('BackGroundWork', seq ? { type: 'MODIFYADDRESS', info: address().concat([seq]).join('#') } : { type: 'SAVEADDRESS', info: address().join('#') },
        function (r) { show('adMsg', message(r)); loadAddress(); });
}
function addressOp(type, seq) { call('BackGroundWork', { type: type, seq_id: seq }, function (r) { show('adMsg', message(r)); loadAddress(); }); }
function loadAddress() {
    call('BackGroundWork', { type: 'GETADINFO' }, function (r) {
        if (r.charAt(0) != '1') { show('addressList', message(r)); return; }
        var html = '';
        message(r).split('##').forEach(function (a) {
            var f = a.split('&');
            html += '<p>' + f.slice(0, 7).join('，') + (f[7] == '1' ? '（默认）' : ' <a href="javascript:addressOp(\'SETDEFAD\',\'' + f[8] + '\')">设为默认</a>')
                + ' <a href="javascript:saveAddress(\'' + f[8] + '\')">改为上面填写的地址</a> <a href="javascript:addressOp(\'DELAD\',\'' + f[8] + '\')">删除</a></p>';
        });
        show('addressList', html);
    });
}
loadAddress();
</script>
</asp:Content>
