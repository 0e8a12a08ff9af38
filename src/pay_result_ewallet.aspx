<%@ Page Language="C#" Inherits="XF_Web_Concise.pay_result_ewallet" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>支付结果</title></head>
<body>
<form id="form1" runat="server">
    <% if (jg == "cg") { %>
    <p id="result">余额支付成功。订单号：<%= HttpUtility.HtmlEncode(orderno) %>，支付单号：<%= HttpUtility.HtmlEncode(payno) %>，金额：<%= fee %> 元</p>
    <% } else { %>
    <p id="result">支付失败：<%= HttpUtility.HtmlEncode(msg) %>（余额 <%= user_fee %> 元，应付 <%= fee %> 元）</p>
    <% } %>
    <a href="myorder.aspx">我的订单</a>
</form>
</body>
</html>
