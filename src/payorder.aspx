<%@ Page Language="C#" MasterPageFile="~/Order.Master" Inherits="XF_Web_Concise.payorder" %>
<asp:Content ContentPlaceHolderID="oTitle" runat="server">支付订单</asp:Content>
<asp:Content ContentPlaceHolderID="oBody" runat="server">
<h1>支付订单</h1>
<div id="progressID" runat="server">下单 → <b>支付</b> → 完成</div>
<div id="pay_o_info" runat="server">订单号：<span id="orderNo"><%= HttpUtility.HtmlEncode(order_no) %></span></div>
<div id="pay_c_info" runat="server">充值单号：<span id="payNo"><%= HttpUtility.HtmlEncode(pay_no) %></span></div>
<p>应付金额：<span id="totalFee"><%= total_fee %></span> 元</p>
<div style="display:<%= ewallet_v %>">账户余额：<span id="userFee"><%= user_fee %></span> 元
    <a href="pay_result_ewallet.aspx?ddh=<%= HttpUtility.UrlEncode(pay_no + "#" + order_no) %>">使用余额支付</a></div>
<p><button onclick="call('BackGroundWork', { type: 'FKQR', orderno: '<%= HttpUtility.JavaScriptStringEncode(pay_type == "2" ? pay_no : order_no) %>', optype: '<%= pay_type == "2" ? "4" : "" %>' }, answer('payMsg'))">我已完成支付</button> <span id="payMsg"></span></p>
</asp:Content>
