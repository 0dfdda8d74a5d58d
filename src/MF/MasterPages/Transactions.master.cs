/*
 * Shared master for mutual fund order pages: it shows the chosen scheme's AMC, name, plan, option
 * and NAV, the user's folio, allocation mode and redeemable holdings, plus an exchange list and,
 * for admin users, a client search with a Go button. Content pages push data in through
 * BindExchange, SetSchemeBasicDetails and then SetUserSchemeDetails. That order matters because
 * the scheme popup link reads ExchangeCode, and the holding calculation parses the NAV back out of
 * lblNAV's text. SubmitTransaction later reads the same labels and dropdowns, together with the
 * session or the searched client, into a TransactionDetails object and hands it to
 * MFManager.SubmitTransaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using FT;
using FT.GenericBL;
using FT.MutualFundBL;

public partial class MF_MasterPages_Transactions : FT.BaseMaster
{
    /// <summary>
    /// Holds the RTA code from the first scheme row loaded by SetSchemeBasicDetails.
    /// </summary>
    private string strRTACode = string.Empty;
    /// <summary>
    /// Also exposed through TransactionType. It is compared with "SIP" to show the new folio
    /// checkbox and is passed into the scheme popup URL and the redeemable unit calculation.
    /// </summary>
    public string strTransactionType = string.Empty;
    /// <summary>
    /// Captured once, when the master instance is created, in day-month-year form.
    /// </summary>
    protected string strCurrentDate = DateTime.Now.ToString("dd-MM-yyyy");
    protected string strTNCUrl = FILESFolder + @"MF/Terms & Conditions.htm";
    protected string strPageTitle = string.Empty;
    /// <summary>
    /// Stays empty until OnSubmit runs, which sets it to "1" or "0" by converting the Odin flag to
    /// Int16.
    /// </summary>
    protected string strLoginThruOdin = string.Empty;
    /// <summary>
    /// Filled by btnGo_Click from the client search control before validation.
    /// </summary>
    protected string strClientId = string.Empty;
    protected string strGroupId = string.Empty;

    public string TransactionType
    {
        get
        {
            return this.strTransactionType;
        }

        set
        {
            this.strTransactionType = value;
        }
    }
    public string PageTitle
    {
        get
        {
            return this.strPageTitle;
        }

        set
        {
            this.strPageTitle = value;
        }
    }

    /// <summary>
    /// The value lives in the search user control, so reads and writes go straight through to it.
    /// </summary>
    public string ClientId
    {
        get
        {
            return ClientIdSearchUC.ClientId;
        }
        set
        {
            ClientIdSearchUC.ClientId = value;
        }
    }

    public string GroupId
    {
        get
        {
            return ClientIdSearchUC.GroupId;
        }
        set
        {
            ClientIdSearchUC.GroupId = value;
        }
    }

    /// <summary>
    /// Returns the folio label trimmed. SubmitTransaction reads the same label when no new folio is
    /// requested.
    /// </summary>
    public string FolioNo
    {
        get
        {
            return this.lblFolioNo.Text.Trim();
        }

        set
        {
            this.lblFolioNo.Text = value;
        }
    }

    /// <summary>
    /// Write only; it forwards the focus setting to the search control.
    /// </summary>
    public string ClientIdFocus
    {
        set
        {
            ClientIdSearchUC.TextFocus = value;
        }
    }

    /// <summary>
    /// After BindExchange the selected value is an nExchangeCode, which SubmitTransaction converts
    /// with Convert.ToInt32.
    /// </summary>
    public string ExchangeCode
    {
        get
        {
            return ddlExchange.SelectedValue;
        }

        set
        {
            ddlExchange.SelectedValue = value;
        }
    }

    /// <summary>
    /// Read only; it is empty until OnSubmit resolves the client.
    /// </summary>
    public string LoginThruOdin
    {
        get
        {
            return this.strLoginThruOdin;
        }
    }

    /// <summary>
    /// btnGo_Click sets this to false after a client passes validation, which locks the search and
    /// Go button for the rest of the order.
    /// </summary>
    public bool EnabledClientId
    {
        set
        {
            ClientIdSearchUC.Enabled = value;
            btnGo.Enabled = value;
        }
    }

    /// <summary>
    /// Raised only by btnGo_Click, and only after both client checks pass, so content pages can
    /// load that client's data.
    /// </summary>
    public event EventHandler<EventArgs> btnClickedEvent;

    /// <summary>
    /// The admin client search, its validator and the Go button are shown only on the first
    /// request; postbacks do not run this block again.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack && GenericConfigManager.IsAdminUser)
        {
            divClientId.Visible = true;
            cvClientId.Enabled = true;
            btnGo.Visible = true;
        }
    }

    /// <summary>
    /// Non-admin users never see the search control, so group binding is skipped for them.
    /// </summary>
    public void BindGroupId()
    {
        if (GenericConfigManager.IsAdminUser)
        {
            ClientIdSearchUC.BindGroupId();
        }
    }

    /// <summary>
    /// Uses only the first row of the first table; a null or empty set leaves every label
    /// unchanged. The NAV label is written as "&lt;nav&gt; as on &lt;date&gt;", for example
    /// "12.3456 as on ...", and later code takes the text before the first space as the NAV. If
    /// sNAV is empty, lblNAV keeps its previous text.
    /// </summary>
    public void SetSchemeBasicDetails(DataSet dsSchemeDetails)
    {
        if (dsSchemeDetails != null)
        {
            if (dsSchemeDetails.Tables.Count > 0)
            {
                if (dsSchemeDetails.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = dsSchemeDetails.Tables[0].Rows[0];
                    this.lblAMCName.Text = dr["sAMCName"].ToString();
                    this.hlkSchemeName.Text = dr["sSchemeName"].ToString();
                    // Built from ExchangeCode, so the exchange list should already be bound and
                    // selected before this runs.
                    String strSchemeURL = "../MF/frmViewScheme.aspx?SC=" + dr["nSchemeCode"].ToString() + "&Type=" + this.strTransactionType + "&EC=" + this.ExchangeCode;
                    hlkSchemeName.Attributes.Add("onclick", "javascript:return PopUpVS('" + strSchemeURL + "','" + Session.SessionID + "')");
                    hlkSchemeName.NavigateUrl = "#";
                    this.hlkSchemeName.CssClass = "lnkTxt";
                    hlkSchemeName.Target = "_blank";
                    this.hlkSchemeName.Visible = true;
                    this.lblPlan.Text = dr["sPlanName"].ToString();
                    this.lblOption.Text = dr["sOptionName"].ToString();
                    if (!string.IsNullOrEmpty(dr["sNAV"].ToString()))
                    {
                        this.lblNAV.Text = dr["sNAV"].ToString() + " as on " + dr["dtNAVDate"].ToString();
                    }

                    strRTACode = dsSchemeDetails.Tables[0].Rows[0]["sRTACode"].ToString();
                }
            }
        }
    }
    /// <summary>
    /// Gets the exchange master from cache and filters it through GetAllowedExchange with the admin
    /// flag. The dropdown then shows sExchangeName and returns nExchangeCode.
    /// </summary>
    public void BindExchange()
    {
        // Fetch Exchanges
        DataTable dtExchanges = MFManager.GetAllowedExchange(CacheManager.GetMFMasterFromCache((int)CacheManager.MFMaster.ExchangeMaster, "MFExchangeMaster"), string.Empty, GenericConfigManager.IsAdminUser);
        this.ddlExchange.DataSource = dtExchanges;
        this.ddlExchange.DataTextField = "sExchangeName";
        this.ddlExchange.DataValueField = "nExchangeCode";
        this.ddlExchange.DataBind();
    }

    /// <summary>
    /// Only allocation mode "D" is selected in the dropdown; any other mode leaves the dropdown as
    /// it is and shows the folio instead. For example, ("P", "123") sets the folio label to "123".
    /// </summary>
    public void SetOrderDetails(string strAllocationMode, string strFolioNo)
    {
        if (strAllocationMode == "D")
        {
            this.ddlAllocationMode.SelectedValue = strAllocationMode;
        }
        else
        {
            this.lblFolioNo.Text = strFolioNo;
        }
    }

    /// <summary>
    /// Folio and allocation mode come from table 2 and the mandate folio option from table 6. Edit
    /// mode takes them from the existing order and locks the allocation mode. Holdings are computed
    /// only when the set has more than five tables, using tables 4 and 5.
    /// </summary>
    public void SetUserSchemeDetails(DataSet dsUserSchemeDetails, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        if (dsUserSchemeDetails != null)
        {
            if (dsUserSchemeDetails.Tables.Count > 0)
            {
                string strFolioNo = string.Empty, strAllocationMode = string.Empty, strMandateFolioNoOptions = string.Empty;
                if (dsUserSchemeDetails.Tables[2].Rows.Count > 0)
                {
                    DataRow dr = dsUserSchemeDetails.Tables[2].Rows[0];
                    strFolioNo = dr["sClientAccountNo"].ToString().Trim();
                    strAllocationMode = dr["sTransactionMode"].ToString().Trim();
                }
                if (dsUserSchemeDetails.Tables[6].Rows.Count > 0)
                {
                    strMandateFolioNoOptions = dsUserSchemeDetails.Tables[6].Rows[0]["sMandateFolioNo"].ToString();
                }

                // The checkbox is made visible only for SIP, while the rules below can still set
                // its Enabled and Checked states for any type.
                if (strTransactionType == "SIP")
                {
                    chkNewFolio.Visible = true;
                }

                // With option "N" the user may switch the checkbox, and it starts checked when
                // there is no folio.
                if (strMandateFolioNoOptions == "N")
                {
                    chkNewFolio.Enabled = true;
                    if (strFolioNo.Trim().Length == 0)
                    {
                        chkNewFolio.Checked = true;
                    }
                }

                // With option "Y" only the default changes: the checkbox is checked when there is
                // no folio, and its Enabled state is left as it was.
                if (strMandateFolioNoOptions == "Y")
                {
                    if (strFolioNo.Trim().Length == 0)
                    {
                        chkNewFolio.Checked = true;
                    }
                }

                if (strTransactionMode == ((int)TransactionMode.EditOrder).ToString())
                {
                    // An edited order with no folio was placed as a new folio, so the checkbox is
                    // checked and the folio and holding labels are disabled.
                    if (objTransactionDetails.FolioNo.Length == 0)
                    {
                        chkNewFolio.Checked = true;
                        EnblDsblNewFolioFields(false);
                    }

                    SetOrderDetails(objTransactionDetails.AllocationMode, objTransactionDetails.FolioNo);
                    ddlAllocationMode.Enabled = false;
                }
                else
                {
                    SetOrderDetails(strAllocationMode, strFolioNo);
                    // SetOrderDetails skips the label for mode "D", so this line also shows the
                    // folio in that case.
                    this.lblFolioNo.Text = strFolioNo;
                }

                if (dsUserSchemeDetails.Tables.Count > 5)
                {
                    SetUserUnitHoldings(dsUserSchemeDetails.Tables[4], dsUserSchemeDetails.Tables[5], strTransactionMode, objTransactionDetails);
                }
            }
        }
    }

    /// <summary>
    /// Reads folio, account, bank and allocation mode from table 0 and holding mode from table 2,
    /// but only the allocation mode and folio reach the controls, through SetOrderDetails. The
    /// method returns true.
    /// </summary>
    public bool SetUserAMCTransactionDetails(string strUserId, string strGroupId, DataSet dsUserAMCTransactionDetails, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        Boolean blnValid = true;
        if (dsUserAMCTransactionDetails != null)
        {
            if (dsUserAMCTransactionDetails.Tables.Count > 0)
            {
                string strFolioNo = string.Empty, strAccountNo = string.Empty, strBankId = string.Empty, strHoldingMode = string.Empty, strAllocationMode = string.Empty;
                if (dsUserAMCTransactionDetails.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = dsUserAMCTransactionDetails.Tables[0].Rows[0];
                    strFolioNo = dr["sFolioNo"].ToString().Trim();
                    strAccountNo = dr["sAccountNo"].ToString().Trim();
                    strBankId = dr["sBankId"].ToString().Trim();
                    strAllocationMode = dr["sAllocationMode"].ToString().Trim();
                }

                if (dsUserAMCTransactionDetails.Tables[2].Rows.Count > 0)
                {
                    DataRow dr = dsUserAMCTransactionDetails.Tables[2].Rows[0];
                    strHoldingMode = dr["sHoldingMode"].ToString();
                }

                if (strTransactionMode == ((int)TransactionMode.EditOrder).ToString())
                {
                    SetOrderDetails(objTransactionDetails.AllocationMode, objTransactionDetails.FolioNo);
                    ddlAllocationMode.Enabled = false;
                }
                else
                {
                    SetOrderDetails(strAllocationMode, strFolioNo);
                }

            }
        }

        return blnValid;
    }

    /// <summary>
    /// An empty or non-numeric holding label gives 0.
    /// </summary>
    public double GetRedeemUnits()
    {
        double dblRedeemUnits = 0;
        double.TryParse(this.lblCurrentUnitHolding.Text, out dblRedeemUnits);
        return dblRedeemUnits;
    }

    /// <summary>
    /// Holding value is NAV times redeemable units, rounded to 2 places. For example, NAV 12.3456
    /// and 100.5 units give 1240.7328, shown as "1240.73", with units shown as "100.5000".
    /// </summary>
    private void SetUserUnitHoldings(DataTable dtUnitHoldings, DataTable dtTransactionDetails, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        double dblNAV = 0.0, dblUnits = 0.0, dblHoldingValue = 0.0;
        string strTransactionSerialNo = string.Empty;

        // Only edit mode passes the order's sequence number into GetRedeemableUnits.
        if (strTransactionMode == ((int)TransactionMode.EditOrder).ToString())
        {
            strTransactionSerialNo = objTransactionDetails.TransactionSeqNo;
        }

        if (this.lblNAV.Text.Trim() != string.Empty)
        {
            // Depends on the "<nav> as on <date>" text written by SetSchemeBasicDetails, and
            // rounds the NAV to 4 places.
            double.TryParse(this.lblNAV.Text.Substring(0, this.lblNAV.Text.IndexOf(" ")), out dblNAV);
            dblNAV = Math.Round(dblNAV, 4);
        }

        dblUnits = FolioDetails.GetRedeemableUnits(dtUnitHoldings, dtTransactionDetails, this.strTransactionType, strTransactionSerialNo, strTransactionMode);
        dblHoldingValue = Math.Round(dblNAV * dblUnits, 2);

        this.lblCurrentUnitHolding.Text = Math.Round(dblUnits, 4).ToString("0.0000");
        this.lblHoldingValue.Text = dblHoldingValue.ToString("0.00");
    }

    /// <summary>
    /// Works out which client the order is for. An admin's searched client must pass the client id
    /// check and then the mutual fund product check, and each failure shows its own message and
    /// returns false. Non-admin users take their ids from the session and always get true. The
    /// locals shadow the strGroupId field.
    /// </summary>
    public bool OnSubmit()
    {
        string strUserId = string.Empty;
        string strGroupId = string.Empty;

        //in case of Admin login- we need to get the client Id / Group Id
        //else login User/ Group Id can be used
        bool blnResult = true;
        if (GenericConfigManager.IsAdminUser)
        {
            strUserId = ClientIdSearchUC.ClientId;
            strGroupId = ClientIdSearchUC.GroupId;

            if (ClientIdSearchUC.ValidateClientId(strUserId, strGroupId) == false)
            {
                SetErrorMessage(MsgManager.GetMsgCodeValue("WA287"), false);
                blnResult = false;
            }
            else if (!ClientIdSearchUC.ValidateProductAllowed(strUserId, strGroupId, (int)UserConfigManager.ProductCodes.MutualFund))
            {
                SetErrorMessage(MsgManager.GetMsgCodeValue("WA291"), false);
                blnResult = false;
            }
            else
            {
                strLoginThruOdin = Convert.ToInt16(ClientIdSearchUC.IsOdinUser(strUserId, strGroupId)).ToString();
            }
        }
        else
        {
            strUserId = SessionManager.GetLoggedinUser.UserId;
            strGroupId = SessionManager.GetLoggedinUser.GroupId;
            strLoginThruOdin = Convert.ToInt16(SessionManager.GetLoggedinUser.OdinUser).ToString();
        }
        return blnResult;
    }

    /// <summary>
    /// Each message is prefixed with "&lt;br/&gt;&lt;li&gt;", so ["A","B"] gives
    /// "&lt;br/&gt;&lt;li&gt;A&lt;br/&gt;&lt;li&gt;B", and an empty list gives an empty string.
    /// </summary>
    private string PrepareDisplayMessage(List<string> lstMessages)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string str in lstMessages)
        {
            sb.Append("<br/><li>");
            sb.Append(str);
        }

        return sb.ToString();
    }

    /// <summary>
    /// For admins the order is placed for the searched client, and the admin's own unique id goes
    /// into AdminWAUserId. For other users the session ids are used and AdminWAUserId stays empty.
    /// </summary>
    public GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strOEUIMode)
    {
        GenericResponse objGenericResponse = new GenericResponse();
        string strUserId = string.Empty;
        string strGroupId = string.Empty;
        string strAdminWAUserID = string.Empty;

        if (GenericConfigManager.IsAdminUser)
        {
            strUserId = ClientIdSearchUC.ClientId;
            strGroupId = ClientIdSearchUC.GroupId;
            strAdminWAUserID = SessionManager.GetLoggedinUser.UserUniqueId;
        }
        else
        {

            strUserId = SessionManager.GetLoggedinUser.UserId;
            strGroupId = SessionManager.GetLoggedinUser.GroupId;
        }

        objTransactionDetails.OEUIMode = strOEUIMode.Trim();
        objTransactionDetails.UserId = strUserId.Trim();
        objTransactionDetails.GroupId = strGroupId.Trim();
        objTransactionDetails.AdminWAUserId = strAdminWAUserID.Trim();
        objTransactionDetails.ExchangeCode = Convert.ToInt32(ddlExchange.SelectedValue);

        double dblNAV = 0.0;
        // The NAV is taken from the label text before the first space, as in SetUserUnitHoldings,
        // but it is not rounded here.
        if (!string.IsNullOrEmpty(this.lblNAV.Text.Trim()))
        {
            double.TryParse(this.lblNAV.Text.Substring(0, this.lblNAV.Text.IndexOf(" ")), out dblNAV);
        }
        objTransactionDetails.Price = dblNAV;

        objTransactionDetails.AllocationMode = ddlAllocationMode.SelectedValue.Trim();
        // In mode "D" the folio is not set here, so the object keeps whatever FolioNo the caller
        // gave it.
        if (ddlAllocationMode.SelectedValue != "D")
        {
            if (chkNewFolio.Checked)
            {
                objTransactionDetails.FolioNo = string.Empty;
            }
            else
            {
                objTransactionDetails.FolioNo = lblFolioNo.Text.Trim();
            }
        }

        objTransactionDetails.ClientIPAddress = Utility.GetClientIpAddress(this.Page);
        objTransactionDetails.ServerIPAddress = Utility.GetWebServerIPAddress();

        // The configured XPLAZA_STATUS is passed along with the filled details.
        objGenericResponse = MFManager.SubmitTransaction(objTransactionDetails, ConfigManager.XPLAZA_STATUS);

        return objGenericResponse;
    }

    /// <summary>
    /// Validates the typed client before the content page is told about it. On either failure an
    /// error popup is registered and the event is not raised.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        strClientId = ClientIdSearchUC.ClientId;
        strGroupId = ClientIdSearchUC.GroupId;
        if (ClientIdSearchUC.ValidateClientId(strClientId, strGroupId) == false)
        {
            SetErrorMessage(MsgManager.GetMsgCodeValue("WA287"), false);
            return;
        }

        strGroupId = ClientIdSearchUC.GroupId;
        if (!ClientIdSearchUC.ValidateProductAllowed(strClientId, strGroupId, (int)UserConfigManager.ProductCodes.MutualFund))
        {
            SetErrorMessage(MsgManager.GetMsgCodeValue("WA291"), false);
            return;
        }

        // Locks the search before raising the event, so the client cannot change while its data is
        // being loaded.
        EnabledClientId = false;
        this.btnClickedEvent(sender, e);
    }

    /// <summary>
    /// Registers a client script under the key "Error" that calls showModalPopup, passing bsuccess
    /// as 0 or 1 through Convert.ToSByte.
    /// </summary>
    public void SetErrorMessage(string strMessage, bool bsuccess)
    {
        ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "Error", "showModalPopup('Place Order', '" + strMessage + "'," + "window, false,'" + Convert.ToSByte(bsuccess) + "')", true);

    }

    /// <summary>
    /// Choosing a new folio disables the existing folio and holding labels, and unchecking enables
    /// them again.
    /// </summary>
    protected void chkNewFolio_CheckedChanged(object sender, EventArgs e)
    {
        if (this.chkNewFolio.Checked)
        {
            EnblDsblNewFolioFields(false);
        }
        else
        {
            EnblDsblNewFolioFields(true);
        }
    }

    /// <summary>
    /// The same flag is applied to the folio, holding value and unit holding labels.
    /// </summary>
    private void EnblDsblNewFolioFields(Boolean bFlag)
    {
        lblFolioNo.Enabled = bFlag;
        lblHoldingValue.Enabled = bFlag;
        lblCurrentUnitHolding.Enabled = bFlag;
    }
}
