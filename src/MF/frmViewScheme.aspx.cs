/*
 * Fills the scheme popup's labels from the scheme and AMC row for the SC query value, showing the
 * NAV with its date.
 */
using System;
using System.Data;
using FT.MutualFundBL;

public partial class MF_frmViewScheme : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable dt = MFManager.GetSchemeDetails(Convert.ToInt32(Request.QueryString["SC"])).Tables[0];
        // An unknown scheme code returns no rows and leaves the labels untouched.
        if (dt.Rows.Count > 0)
        {
            DataRow dr = dt.Rows[0];
            lblAMCName.Text = dr["sAMCName"].ToString();
            lblSchemeName.Text = dr["sSchemeName"].ToString();
            lblPlan.Text = dr["sPlanName"].ToString();
            lblOption.Text = dr["sOptionName"].ToString();
            lblNAV.Text = dr["sNAV"].ToString() + " as on " + dr["dtNAVDate"].ToString();
        }
    }
}
