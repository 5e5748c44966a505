<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FormView.aspx.cs" Inherits="PxForms.FormView" MasterPageFile="~/Master/FormView.Master" %>
<asp:Content ID="HeaderContent" ContentPlaceHolderID="FormHeader" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:DropDownList ID="Locale" runat="server" AutoPostBack="true" OnSelectedIndexChanged="LocaleChanged">
        <asp:ListItem Value="en-CA" Text="English" />
        <asp:ListItem Value="fr-CA" Text="Français" />
    </asp:DropDownList>
</asp:Content>
<asp:Content ID="AreaContent" ContentPlaceHolderID="FormArea" runat="server">
    <asp:HiddenField ID="hiddenKey" runat="server" />
    <asp:PlaceHolder ID="c_placeholder" runat="server" />
    <asp:Button ID="SubmitButton" runat="server" Text="Submit" OnClick="SubmitClick" />
</asp:Content>
