<%@ Application Language="C#" Inherits="Norlelia.WebApp.Global" %>
