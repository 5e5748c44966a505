<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Controls/SigPad.ascx.cs" Inherits="PxForms.Controls.SigPad" %>
<asp:Panel ID="Panel1" runat="server" CssClass="SigPad">
    <canvas id="canvas" runat="server" style="width: 300px; height: 100px"></canvas>
    <asp:HiddenField ID="input" runat="server" />
    <asp:HiddenField ID="hasSignature" runat="server" Value="false" />
    <asp:Label ID="customMessageText" runat="server" />
    <asp:Button ID="clearButton" runat="server" Text="Clear" UseSubmitBehavior="false" />
</asp:Panel>
