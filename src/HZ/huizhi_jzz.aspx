<%@ Page Language="C#" Inherits="XF_Web_Concise.huizhiM" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>数码相片回执</title></head>
<body>
    <h1>居住证数码相片回执</h1>
    <p>图像号：<span id="pid"><%= pid %></span></p>
    <p>证件类型：<span id="zjlx"><%= zjlx %></span></p>
    <p>户籍所在地：<%= czdz %></p>
    <p>采集时间：<span id="scsj"><%= scsj %></span></p>
    <img src="../HzPic.aspx?pid=<%= pid %>" alt="回执" />
</body>
</html>
