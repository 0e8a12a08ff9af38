<%@ Page Language="C#" MasterPageFile="~/Order.Master" Inherits="XF_Web_Concise.confirmorder" %>
<asp:Content ContentPlaceHolderID="oTitle" runat="server">确认订单</asp:Content>
<asp:Content ContentPlaceHolderID="oBody" runat="server">
<h1>确认订单</h1>
<%= tableHtml %>
<p>技术服务费：<span id="colFee"><%= colFee %></span> 冲印费：<span id="prFee"><%= prFee %></span> 快递费：<span id="expFee"><%= expFee %></span> 合计：<span id="totalFee"><%= totalFee %></span> 元（<%= printFreeCount %> 版免费冲印）</p>
<div style="display:<%= email_visible %>">电子相片将发送到：<%= HttpUtility.HtmlEncode(defemail) %></div>
<div style="display:<%= receiver_visible %>"><%= receiveHTML %></div>
<p><a href="submitorder.aspx?paysign=<%= paysign %>&dealtype=<%= dealtype %>">提交订单</a></p>
</asp:Content>
