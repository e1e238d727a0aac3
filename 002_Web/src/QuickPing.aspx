<%@ Page Language="C#" Async="true" AutoEventWireup="true" Inherits="QuickPing" %>
<!DOCTYPE html>
<html>
<head><title>QuickPing</title></head>
<body>
<% if (HealthCheckResults == null) { %>
    <p>No health check result.</p>
<% } else { %>
    <p><%: HealthCheckResults.IsHealthy ? "Healthy" : "Unhealthy" %>: <%: HealthCheckResults.Message %></p>
<% } %>
</body>
</html>
