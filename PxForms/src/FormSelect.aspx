<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FormSelect.aspx.cs" Inherits="PxForms.FormSelect" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PxForms</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
