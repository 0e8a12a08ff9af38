<%@ Page Language="C#" MasterPageFile="~/Order.Master" Inherits="XF_Web_Concise.resultveiwing" %>
<asp:Content ContentPlaceHolderID="oTitle" runat="server">相片审核结果</asp:Content>
<asp:Content ContentPlaceHolderID="oBody" runat="server">
<h1>相片审核结果</h1>
<p>图像号：<%= HttpUtility.HtmlEncode(pid) %> 证件类型：<span id="certype"><%= certype %></span> <%= province %><%= city %> <%= idnum %></p>
<p>审核状态：<span id="checkResult"></span> <span id="receipt" style="<%= hzdisplay %>"></span> <span style="<%= hzworddisplay %>">含相片回执</span></p>
<%= tableHtml %>
<p>技术服务费：<span id="colCalFee"><%= colCalFee %></span> 冲印服务费：<span id="printCalFee"><%= printCalFee %></span> 合计：<span id="totalCalFee"><%= totalCalFee %></span> 元</p>
<p style="<%= orderdisplay %>"><a href="confirmorder.aspx?paysign=collection&upload_email=<%= HttpUtility.UrlEncode(emailfill) %>">去结算</a>
<a href="javascript:call('BackGroundWork', { type: 'ADDTOORDERLIST', pid: '<%= HttpUtility.JavaScriptStringEncode(pid) %>' }, answer('rvMsg'))">加入订单列表</a> <span id="rvMsg"></span></p>
<script>
var interfacePath = '<%= HttpUtility.JavaScriptStringEncode(interfacePath) %>';
document.querySelectorAll('.goodscheckbox').forEach(function (b) { b.checked = cookieList('pidlist').indexOf(b.id.slice(0, -5)) >= 0; });
call('BackGroundWork', { type: 'JCJG', pid: '<%= HttpUtility.JavaScriptStringEncode(pid) %>' }, answer('checkResult'));
call('BackGroundWork', { type: 'RECEIPTCHECK', pidlist: '<%= HttpUtility.JavaScriptStringEncode(pid) %>' }, answer('receipt'));
</script>
</asp:Content>
