<%@ Page Language="C#" Inherits="XF_Web_Concise.PrintTemplate" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>冲印模板</title></head>
<body>
    <%= loadingStr %>500px;}</style>');</script>
    <p>图像号：<%= HttpUtility.HtmlEncode(pid) %></p>
    <img id="template" src="<%= smallPath %>" onload="document.getElementById('loadtable').style.display='none'" />
    <p><a id="download" href="<%= originalPath %>">下载原图</a></p>
</body>
</html>
