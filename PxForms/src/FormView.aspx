<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FormView.aspx.cs" Inherits="PxForms.FormView" MasterPageFile="~/Master/FormView.Master" %>
<asp:Content ID="HeaderContent" ContentPlaceHolderID="FormHeader" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:DropDownList ID="Locale" runat="server" AutoPostBack="true" OnSelectedIndexChanged="LocaleChanged">
        <asp:ListItem Value="en-CA" Text="English" />
        <asp:ListItem Value="fr-CA" Text="Français" />
    </asp:DropDownList>
    <input type="button" id="PreviousPage" value="&lt; Previous" onclick="turnPage(-1)" />
    <input type="button" id="NextPage" value="Next &gt;" onclick="turnPage(1)" />
    <asp:Button ID="SubmitButton" runat="server" Text="Submit" OnClick="SubmitClick" />
    <script type="text/javascript">
        // The form's pages are the panels Page0, Page1, ...; one is shown at a time.
        var currentPage = 0;
        function turnPage(step) {
            var next = document.getElementById('Page' + (currentPage + step));
            if (!next) return;
            document.getElementById('Page' + currentPage).style.display = 'none';
            next.style.display = 'block';
            currentPage += step;
        }
    </script>
</asp:Content>
<asp:Content ID="AreaContent" ContentPlaceHolderID="FormArea" runat="server">
    <asp:HiddenField ID="hiddenKey" runat="server" />
    <div style="position: relative">
        <asp:PlaceHolder ID="c_placeholder" runat="server" />
    </div>
</asp:Content>
