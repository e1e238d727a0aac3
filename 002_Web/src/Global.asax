<%@ Application Inherits="CalraRix.Web.MvcApplication" Language="C#" %>
