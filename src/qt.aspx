<%@ Page Language="C#" MasterPageFile="~/XF.Master" Inherits="XF_Web_Concise.qt" %>
<asp:Content ContentPlaceHolderID="mTitle" runat="server">问卷调查</asp:Content>
<asp:Content ContentPlaceHolderID="mBody" runat="server">
<h1>问卷调查</h1>
<p>您是否会再次使用本站？<select id="answer"><option>会</option><option>不会</option></select></p>
<p>您从何处得知本站？<input id="channelTxt" /></p>
<p>选择本站的原因 <input id="crTxt" /> 不满意之处 <input id="satisfactionTxt" /></p>
<p>希望的服务时间 <input id="serviceTime" /> 希望增加的服务 <input id="serviceTxt" /></p>
<p>遇到的问题 <input id="problemList" /> 改进建议 <input id="improveList" /></p>
<button onclick="call('BackGroundWork', { type: 'SUGGESTION', answer: val('answer'), channelTxt: val('channelTxt'), crTxt: val('crTxt'), satisfactionTxt: val('satisfactionTxt'), serviceTime: val('serviceTime'), serviceTxt: val('serviceTxt'), 'problemList[]': val('problemList'), 'improveList[]': val('improveList') }, answer('qtMsg'))">提交</button>
<span id="qtMsg"></span>
</asp:Content>
