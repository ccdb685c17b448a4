<%@ Application Language="C#" Inherits="ODContainment.WebApiApplication" %>
