<%@ Application Inherits="AjaxLoadedGridEditing.MvcApplication" Language="C#" %>
