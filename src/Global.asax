<%@ Application Codebehind="Global.asax.cs" Inherits="SyneLin.WebApiApplication" Language="C#" %>
