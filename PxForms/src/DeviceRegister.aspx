<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DeviceRegister.aspx.cs" Inherits="PxForms.DeviceRegister" %>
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
