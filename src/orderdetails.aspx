<%@ Page Language="C#" MasterPageFile="~/Order.Master" Inherits="XF_Web_Concise.orderdetails" %>
<asp:Content ContentPlaceHolderID="oTitle" runat="server">订单详情</asp:Content>
<asp:Content ContentPlaceHolderID="oBody" runat="server">
<h1>订单详情：<span id="orderNo"><%= HttpUtility.HtmlEncode(order_no) %></span></h1>
<div class="<%= pointStyle %>"><%= submitStr %></div><div class="<%= arrowStyle %>"><%= payStr %></div><div><%= downStr %></div>
<div style="display:<%= re_box_visible %>">收件人：<span id="receive"><%= HttpUtility.HtmlEncode(receiveHTML) %></span></div>
<div style="display:<%= e_box_visible %>">电子邮箱：<span id="email"><%= HttpUtility.HtmlEncode(email) %></span></div>
<p>说明：<%= HttpUtility.HtmlEncode(remarks) %></p>
<p id="exp_cID" runat="server">快递公司：<%= HttpUtility.HtmlEncode(exp_company) %></p>
<p id="exp_nID" runat="server">快递单号：<%= HttpUtility.HtmlEncode(exp_num) %></p>
<%= loading_str %>200px;}</style>');</script>
<p>订单金额：<span id="actualMoney"></span> 元 邮寄费：<span id="mailFee"></span> 元</p>
<div id="detail"></div>
<script>
call('BackGroundWork', { type: 'LOADORDERDETAIL', orderno: '<%= HttpUtility.JavaScriptStringEncode(order_no) %>' }, function (r) {
    document.getElementById('loadtable').style.display = 'none';
    var a = message(r).split('@@');
    if (r.charAt(0) != '1') { show('detail', a[0]); return; }
    show('actualMoney', a[0]); show('mailFee', a[1]); show('detail', a[2]);
});
</script>
</asp:Content>
