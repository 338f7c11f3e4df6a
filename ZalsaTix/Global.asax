<%@ Application Codebehind="Global.asax.cs" Inherits="ZalsaTix.MvcApplication" Language="C#" %>
