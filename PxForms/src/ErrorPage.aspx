<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ErrorPage.aspx.cs" Inherits="PxForms.ErrorPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PxForms error</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>An error has occurred</h2>
        <p><asp:Label ID="ErrorTypeName" runat="server" /></p>
        <p><asp:Label ID="ErrorMessage" runat="server" /></p>
        <pre><asp:Label ID="ErrorStackTrace" runat="server" /></pre>
        <asp:HyperLink ID="MainPage" runat="server" NavigateUrl="~/Default.aspx" Text="Back to the main page" />
    </form>
</body>
</html>
