<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="PxForms.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PxForms</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="c_placeholder" runat="server" />
    </form>
</body>
</html>
