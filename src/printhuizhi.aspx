<%@ Page Language="C#" Inherits="XF_Web_Concise.printhuizhi" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>打印回执</title></head>
<body>
<form id="form1" runat="server">
    <iframe id="receipt" src="huizhi.aspx?<%= HttpUtility.HtmlAttributeEncode(pcodeStr) %>" width="800" height="560"></iframe>
    <p><a href="javascript:window.frames[0].print()">打印</a></p>
</form>
</body>
</html>
