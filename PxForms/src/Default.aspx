<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="PxForms.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PxForms</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div style="position: relative; height: 200px">
            <asp:PlaceHolder ID="c_placeholder" runat="server" />
        </div>
        <asp:Button ID="BtnViewForm" runat="server" Text="View form" OnClick="ViewForm" />
    </form>
</body>
</html>
