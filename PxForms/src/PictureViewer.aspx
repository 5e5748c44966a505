<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PictureViewer.aspx.cs" Inherits="PxForms.PictureViewer" %>
