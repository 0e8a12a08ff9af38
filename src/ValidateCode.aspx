<%@ Page Language="C#" Inherits="XF_Web_Concise.ValidateCode" %>
