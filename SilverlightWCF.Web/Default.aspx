<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="SilverlightWCF.Web._Default" %>

<!DOCTYPE html>
<html>
<head>
    <title>SilverlightWCF.Web</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
