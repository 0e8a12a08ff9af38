<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.recharge" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">充值</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>充值</h1>
<p>帐号：<span id="account"><%= HttpUtility.HtmlEncode(account) %></span> 余额：<span id="balance"><%= balance %></span> 元</p>
<p>充值金额 <input id="rcFee" /> <button onclick="call('BackGroundWork', { type: 'RECHARGE', fee: val('rcFee') }, function (r) { if (r.charAt(0) == '1') location = 'payorder.aspx?orderno=' + encodeURIComponent(message(r)); else show('rcMsg', message(r)); })">充值</button> <span id="rcMsg"></span></p>
<h2>交易记录</h2>
<div id="funDetail"></div>
<script>call('BackGroundWork', { type: 'GETFUNDETAIL' }, answer('funDetail'));</script>
</asp:Content>
