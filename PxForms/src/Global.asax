<%@ Application Codebehind="Global.asax.cs" Inherits="PxForms.Global" Language="C#" %>
