<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmViewScheme.aspx.cs" Inherits="MF_frmViewScheme" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Details</title>
</head>
<body>
    <p>AMC: <asp:Label ID="lblAMCName" runat="server" /></p>
    <p>Scheme: <asp:Label ID="lblSchemeName" runat="server" /></p>
    <p>Plan: <asp:Label ID="lblPlan" runat="server" /></p>
    <p>Option: <asp:Label ID="lblOption" runat="server" /></p>
    <p>NAV: <asp:Label ID="lblNAV" runat="server" /></p>
</body>
</html>
