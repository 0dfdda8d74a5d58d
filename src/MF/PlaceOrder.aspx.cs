/*
 * Order entry page for one scheme and transaction type, taken from the SC and Type query values.
 * Fields are rebuilt on every request. Edit mode and the stored order therefore come back only
 * through LoadOrder, which reads SeqNo. Both the master page's client event and the submit button
 * go through LoadOrder before using them.
 */
using System;
using FT.GenericBL;
using FT.MutualFundBL;

public partial class MF_PlaceOrder : System.Web.UI.Page
{
    private int nSchemeCode;
    /// <summary>
    /// New-order mode by default; LoadOrder switches it to the edit value when a SeqNo order loads.
    /// </summary>
    private string strTransactionMode = ((int)FT.MutualFundBL.TransactionMode.NewOrder).ToString();
    private string strEditOrder = ((int)FT.MutualFundBL.TransactionMode.EditOrder).ToString();
    private TransactionDetails objTransactionDetails = new TransactionDetails();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (SessionManager.GetLoggedinUser == null)
        {
            // Response.Redirect ends the request here, so the rest of Page_Load never runs without
            // a session user.
            Response.Redirect("~/Login.aspx?ReturnUrl=" + Server.UrlEncode(Request.RawUrl));
        }

        // A missing SC converts to 0.
        nSchemeCode = Convert.ToInt32(Request.QueryString["SC"]);
        Master.TransactionType = Request.QueryString["Type"];
        Master.PageTitle = "Place Order - " + Master.TransactionType;
        // Subscribed on every request, postbacks included, because event handlers are not kept
        // between requests.
        Master.btnClickedEvent += (objSender, objArgs) => LoadClientDetails(Master.ClientId, Master.GroupId);
        lblAmount.Text = Master.TransactionType == "REDEEM" ? "Units" : "Amount";
        if (!IsPostBack)
        {
            Master.BindExchange();
            Master.BindGroupId();
            Master.ClientIdFocus = GenericConfigManager.IsAdminUser.ToString();
            Master.SetSchemeBasicDetails(MFManager.GetSchemeDetails(nSchemeCode));
            // A client sees their own details at once; an admin first picks a client through the
            // master's event.
            if (!GenericConfigManager.IsAdminUser)
            {
                LoadClientDetails(SessionManager.GetLoggedinUser.UserId, SessionManager.GetLoggedinUser.GroupId);
            }
        }
    }

    private bool LoadOrder(string strUserId)
    {
        // Without SeqNo this is a new order and succeeds. With a SeqNo, the order must belong to
        // strUserId.
        if (Request.QueryString["SeqNo"] != null)
        {
            objTransactionDetails = MFManager.GetTransactionDetails(Request.QueryString["SeqNo"], strUserId);
            if (objTransactionDetails == null)
            {
                Master.SetErrorMessage("Order not found", false);
                return false;
            }

            strTransactionMode = strEditOrder;
        }

        return true;
    }

    private void LoadClientDetails(string strUserId, string strGroupId)
    {
        if (!LoadOrder(strUserId))
        {
            return;
        }

        if (strTransactionMode == strEditOrder)
        {
            Master.ExchangeCode = objTransactionDetails.ExchangeCode.ToString();
            txtAmount.Text = (Master.TransactionType == "REDEEM" ? objTransactionDetails.Units : objTransactionDetails.Amount).ToString();
        }

        // PURCHASE reads AMC-level folio data; SIP, REDEEM and any other type read scheme holdings
        // and orders.
        if (Master.TransactionType == "PURCHASE")
        {
            Master.SetUserAMCTransactionDetails(strUserId, strGroupId, MFManager.GetUserAMCDetails(strUserId, strGroupId, nSchemeCode), strTransactionMode, objTransactionDetails);
        }
        else
        {
            Master.SetUserSchemeDetails(MFManager.GetUserSchemeDetails(strUserId, strGroupId, nSchemeCode), strTransactionMode, objTransactionDetails);
        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        double dblValue;
        if (!Master.OnSubmit())
        {
            return;
        }

        // Rejects text that does not parse and any value of zero or less, such as "abc" or "0".
        if (!double.TryParse(txtAmount.Text, out dblValue) || dblValue <= 0)
        {
            Master.SetErrorMessage("Enter a valid " + lblAmount.Text.ToLower(), false);
            return;
        }

        if (Master.TransactionType == "REDEEM" && dblValue > Master.GetRedeemUnits())
        {
            Master.SetErrorMessage("Units exceed the redeemable units", false);
            return;
        }

        string strUserId = GenericConfigManager.IsAdminUser ? Master.ClientId : SessionManager.GetLoggedinUser.UserId;
        string strGroupId = GenericConfigManager.IsAdminUser ? Master.GroupId : SessionManager.GetLoggedinUser.GroupId;
        // Runs again because this request started with fresh fields. It restores the stored order
        // and edit mode before the new values are applied.
        if (!LoadOrder(strUserId))
        {
            return;
        }

        objTransactionDetails.SchemeCode = nSchemeCode;
        objTransactionDetails.TransactionType = Master.TransactionType;
        // A redeem stores units with a zero amount; every other type stores an amount with zero
        // units.
        objTransactionDetails.Amount = Master.TransactionType == "REDEEM" ? 0 : dblValue;
        objTransactionDetails.Units = Master.TransactionType == "REDEEM" ? dblValue : 0;
        objTransactionDetails.LoginThruOdin = Master.LoginThruOdin;
        GenericResponse objGenericResponse = Master.SubmitTransaction(objTransactionDetails, strTransactionMode);
        Master.SetErrorMessage(objGenericResponse.Message, objGenericResponse.Success);
        // Reloads the details so the page reflects the order just sent.
        LoadClientDetails(strUserId, strGroupId);
    }
}
