<%@ Page Language="C#" MasterPageFile="~/Order.Master" Inherits="XF_Web_Concise.submitorder" %>
<asp:Content ContentPlaceHolderID="oTitle" runat="server">提交订单</asp:Content>
<asp:Content ContentPlaceHolderID="oBody" runat="server">
<h1>提交订单</h1>
<%= tableHtml %>
<p>采集费：<span id="colFee"><%= colFee %></span> 冲印费：<span id="prFee"><%= prFee %></span> 快递费：<span id="expFee"><%= expFee %></span> 合计：<span id="totalFee"><%= totalFee %></span> 元</p>
<p>技术服务费 <span id="handlingFee"><%= handlingFee %></span> 元/张，冲印 <span id="printFee"><%= printFee %></span> 元/版，添加费 <span id="addFee"><%= addFee %></span> 元</p>
<div id="emailBox" style="display:<%= email_visible %>">电子邮箱 <input id="soEmail" value="<%= HttpUtility.HtmlAttributeEncode(defemail) %>" /></div>
<div id="receiverBox" style="display:<%= receiver_visible %>">
    <%= receiveHTML %>
    <p><a href="javascript:call('BackGroundWork', { type: 'CHOOSEOTHERAD' }, answer('otherAd'))">选择其他地址</a></p>
    <div id="otherAd"></div>
    <p>收件人 <input id="soReceiver" /> 手机 <input id="soPhone" /> 地区 <input id="soArea" /> 地址 <input id="soAddress" /> 邮编 <input id="soPostcode" /> 邮箱 <input id="soREmail" value="<%= HttpUtility.HtmlAttributeEncode(defemail) %>" /></p>
</div>
<p>备注 <input id="soRemarks" /></p>
<button onclick="submitOrder()">提交订单</button> <span id="soMsg"></span>
<script>
function placeOrder() {
    var info = '<%= formtype %>' == 'email' ? ['1', val('soEmail'), '<%= totalFee %>', val('soRemarks')]
        : ['2', val('soReceiver'), val('soPhone'), val('soArea'), val('soAddress'), val('soREmail'), '<%= totalFee %>', val('soRemarks'), val('soPostcode'), '<%= expFee %>'];
    call('BackGroundWork', { type: 'GNO', info: info.join('#'), paysign: '<%= paysign %>' }, function (r) {
        if (r.charAt(0) != '1') { show('soMsg', message(r)); return; }
        var orderno = message(r).split('#')[0];
        addToCookie('o_list', orderno);
        call('BackGroundWork', { type: 'SUBMITORDEROK', orderno: orderno }, function () { location = 'payorder.aspx?orderno=' + encodeURIComponent(message(r)); });
    });
}
function submitOrder() {
    if ('<%= uid %>' != '') { placeOrder(); return; }
    call('BackGroundWork', { type: 'EMAILREGIST', email: '<%= formtype %>' == 'email' ? val('soEmail') : val('soREmail') },
        function (r) { if (r.charAt(0) == '0') show('soMsg', message(r)); else placeOrder(); });
}
</script>
</asp:Content>
