<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Controls/SigPad.ascx.cs" Inherits="PxForms.Controls.SigPad" %>
<script type="text/javascript" src="Scripts/sigpad.js"></script>
<asp:Panel ID="Panel1" runat="server" CssClass="SigPad">
    <canvas id="canvas" runat="server" style="width: 300px; height: 100px; touch-action: none"></canvas>
    <asp:HiddenField ID="input" runat="server" />
    <asp:HiddenField ID="hasSignature" runat="server" Value="false" />
    <asp:Label ID="customMessageText" runat="server" />
    <asp:Button ID="clearButton" runat="server" Text="Clear" UseSubmitBehavior="false" OnClientClick="clearSignature(); return false;" />
</asp:Panel>
