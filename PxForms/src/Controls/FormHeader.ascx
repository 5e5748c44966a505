<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="FormHeader.ascx.cs" Inherits="PxForms.Controls.FormHeader" %>
<h3>PxForms</h3>
