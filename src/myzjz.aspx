<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.myzjz" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">我的证件照</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>我的证件照</h1>
<div id="picList"><%= pic_list %></div>
<script>
var list = document.querySelectorAll('#picList div');
for (var i = 0; i < list.length; i++) {
    var d = list[i], pid = d.getAttribute('pid');
    d.innerHTML = '<img src="ShowPhoto.aspx?rtype=SEARCH&pid=' + pid + '" /> ' + pid + ' ' + d.getAttribute('zjlx') + ' ' + d.getAttribute('time')
        + ' <a href="printhuizhi.aspx?pid=' + pid + '&pcode=' + d.getAttribute('code') + '">打印回执</a>';
}
</script>
</asp:Content>
