<%@ Page Language="C#" MasterPageFile="~/XF.Master" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">修改邮箱</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>修改邮箱</h1>
<p id="miMsg">正在保存新的邮箱……</p>
<script>call('RespondRequest', { type: 'XGYX', uid: '<%= HttpUtility.JavaScriptStringEncode(Request["uid"]) %>', email: '<%= HttpUtility.JavaScriptStringEncode(Request["email"]) %>', verify: '<%= HttpUtility.JavaScriptStringEncode(Request["verify"]) %>' }, answer('miMsg'));</script>
</asp:Content>
