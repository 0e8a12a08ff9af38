<%@ Page Language="C#" Inherits="XF_Web_Concise.pay_result_alipay" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>支付宝支付结果</title></head>
<body>
<form id="form1" runat="server">
    <% if (jg == "cg") { %>
    <p id="result">支付宝支付完成。订单号：<%= HttpUtility.HtmlEncode(orderno) %>，金额：<%= HttpUtility.HtmlEncode(fee) %> 元 <%= HttpUtility.HtmlEncode(msg) %></p>
    <% } else { %>
    <p id="result">支付失败：<%= HttpUtility.HtmlEncode(msg) %></p>
    <% } %>
    <a href="myorder.aspx">我的订单</a>
</form>
</body>
</html>
