/*
 * Handles the login button: on success it redirects to ReturnUrl or the default purchase page;
 * otherwise it shows an error.
 */
using System;
using FT.GenericBL;

public partial class Login : System.Web.UI.Page
{
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        if (SessionManager.Login(txtUserId.Text.Trim(), txtPassword.Text))
        {
            Response.Redirect(Request.QueryString["ReturnUrl"] ?? "~/MF/PlaceOrder.aspx?Type=PURCHASE&SC=1");
        }

        lblMessage.Text = "Invalid user id or password";
    }
}
