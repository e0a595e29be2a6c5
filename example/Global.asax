<%@ Application Inherits="Act.Web.Http.Example.Global" Language="C#" %>
