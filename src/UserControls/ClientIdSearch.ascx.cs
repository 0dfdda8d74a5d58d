/*
 * User control in which an admin enters a client id and picks a group. Its lookups accept only
 * non-admin users in that group.
 */
using System;
using System.Data;
using FT.GenericBL;

public partial class UserControls_ClientIdSearch : System.Web.UI.UserControl
{
    public string ClientId
    {
        get
        {
            // Trimmed so that stray spaces do not fail the lookup.
            return this.txtClientId.Text.Trim();
        }

        set
        {
            this.txtClientId.Text = value;
        }
    }

    public string GroupId
    {
        get
        {
            return this.ddlGroupId.SelectedValue;
        }

        set
        {
            this.ddlGroupId.SelectedValue = value;
        }
    }

    public string TextFocus
    {
        set
        {
            // Takes text such as "True". Convert.ToBoolean reads null as false and throws on other
            // text.
            if (Convert.ToBoolean(value))
            {
                this.txtClientId.Focus();
            }
        }
    }

    public bool Enabled
    {
        set
        {
            this.txtClientId.Enabled = value;
            this.ddlGroupId.Enabled = value;
        }
    }

    public void BindGroupId()
    {
        this.ddlGroupId.DataSource = DBManager.GetDataSet("SELECT DISTINCT sGroupId FROM Users WHERE NOT bAdmin ORDER BY sGroupId");
        this.ddlGroupId.DataTextField = "sGroupId";
        // Only a text field is bound, so each option's value equals its group id.
        this.ddlGroupId.DataBind();
    }

    private DataRow GetClient(string strClientId, string strGroupId)
    {
        DataTable dt = DBManager.GetDataSet("SELECT * FROM Users WHERE sUserId = @p0 AND sGroupId = @p1 AND NOT bAdmin", strClientId, strGroupId).Tables[0];
        return dt.Rows.Count > 0 ? dt.Rows[0] : null;
    }

    public bool ValidateClientId(string strClientId, string strGroupId)
    {
        return GetClient(strClientId, strGroupId) != null;
    }

    public bool ValidateProductAllowed(string strClientId, string strGroupId, int nProductCode)
    {
        // nProducts is read as an integer array. Call ValidateClientId first, because a missing
        // client gives a null row here, and indexing it throws.
        return Array.IndexOf((int[])GetClient(strClientId, strGroupId)["nProducts"], nProductCode) >= 0;
    }

    public bool IsOdinUser(string strClientId, string strGroupId)
    {
        return (bool)GetClient(strClientId, strGroupId)["bOdinUser"];
    }
}
