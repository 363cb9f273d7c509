<%@ Application Inherits="TelerikMvcApplication3.MvcApplication" Language="C#" %>
