<%@ Page Language="C#" MasterPageFile="~/MF/MasterPages/Transactions.master" AutoEventWireup="true" CodeFile="PlaceOrder.aspx.cs" Inherits="MF_PlaceOrder" %>
<%@ MasterType VirtualPath="~/MF/MasterPages/Transactions.master" %>
<asp:Content ContentPlaceHolderID="cphTransactions" runat="server">
    <asp:Label ID="lblAmount" runat="server" AssociatedControlID="txtAmount" />
    <asp:TextBox ID="txtAmount" runat="server" />
    <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
</asp:Content>
