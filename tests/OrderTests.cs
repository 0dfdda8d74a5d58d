/*
 * End-to-end tests that drive the running site through Browser. They check both the rendered pages
 * and the Orders rows in PostgreSQL. They rely on users, schemes, holdings and prices already in
 * the database, and expected rows are those each user's own steps create. The constants are
 * ASP.NET form field names, prefixed by the naming containers of the master page and content
 * placeholder.
 */
using Xunit;

public class OrderTests
{
    private const string strAmount = "ctl00$cphTransactions$txtAmount";
    private const string strSubmit = "ctl00$cphTransactions$btnSubmit";
    private const string strClientId = "ctl00$ClientIdSearchUC$txtClientId";
    private const string strGroupId = "ctl00$ClientIdSearchUC$ddlGroupId";

    [Fact]
    public void SignInShowsTheSchemeWithTheExchangesForClients()
    {
        // A wrong password leaves the browser on the login page, showing its error.
        Browser objBrowser = new Browser("C1", "wrong");
        Assert.Contains("Invalid user id or password", objBrowser.Html);
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=PURCHASE&SC=1");
        // Unauthenticated access redirects to login with the page as ReturnUrl, so the next login
        // post lands back on that page.
        Assert.Contains("Login.aspx?ReturnUrl=", objBrowser.Url.ToString());
        objBrowser.Post("btnLogin", "txtUserId", "C1", "txtPassword", "client123");
        Assert.Contains("<title>Place Order - PURCHASE</title>", objBrowser.Html);
        // Compares against the machine's current date in dd-MM-yyyy form.
        Assert.Contains("Date: " + DateTime.Now.ToString("dd-MM-yyyy"), objBrowser.Html);
        Assert.Contains("href=\"/Files/MF/Terms & Conditions.htm\"", objBrowser.Html);
        // A client sees NSE but not MFSS; the admin test expects MFSS to be offered.
        Assert.Contains(">NSE</option>", objBrowser.Html);
        Assert.DoesNotContain("MFSS", objBrowser.Html);
        // Inside the attribute, quotes and ampersands appear encoded as &#39; and &amp;.
        Assert.Contains("PopUpVS(&#39;../MF/frmViewScheme.aspx?SC=1&amp;Type=PURCHASE&amp;EC=1&#39;", objBrowser.Html);
        Assert.Equal("Alpha Mutual Fund Regular Growth 12.3456 as on 01-12-2026 F1001 P", string.Join(" ", objBrowser.Label("lblAMCName"), objBrowser.Label("lblPlan"), objBrowser.Label("lblOption"), objBrowser.Label("lblNAV"), objBrowser.Label("lblFolioNo"), objBrowser.Selected("ctl00$ddlAllocationMode")));
    }

    [Fact]
    public void SipAndRedeemShowHoldingsAndTheNewFolioRule()
    {
        Browser objBrowser = new Browser("C1", "client123");
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=1");
        // 1240.73 is 100.5 units × 12.3456 NAV = 1240.7328, rounded to two decimals.
        Assert.Equal("F1001 100.5000 1240.73", objBrowser.Label("lblFolioNo") + " " + objBrowser.Label("lblCurrentUnitHolding") + " " + objBrowser.Label("lblHoldingValue"));
        Assert.Contains("name=\"ctl00$chkNewFolio\" onclick", objBrowser.Html);
        // A null button with __EVENTTARGET naming the checkbox reproduces its automatic postback.
        // Ticking the box disables the holding label.
        objBrowser.Post(null, "__EVENTTARGET", "ctl00$chkNewFolio", "ctl00$chkNewFolio", "on");
        Assert.Contains("<span disabled=\"disabled\" id=\"ctl00_lblCurrentUnitHolding\">", objBrowser.Html);
        // A null value leaves the box out of the form, which unticks it.
        objBrowser.Post(null, "__EVENTTARGET", "ctl00$chkNewFolio", "ctl00$chkNewFolio", null);
        Assert.Contains("<span id=\"ctl00_lblCurrentUnitHolding\">", objBrowser.Html);
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=2");
        // For scheme 2 the new-folio box comes already ticked and locked.
        Assert.Contains("name=\"ctl00$chkNewFolio\" disabled=\"disabled\" checked=\"checked\"", objBrowser.Html);
    }

    [Fact]
    public void OrdersAreStoredOrRefusedByTheRules()
    {
        Browser objBrowser = new Browser("C3", "client123");
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=PURCHASE&SC=1");
        // Posting with no amount, and then with text, both fail the amount check.
        objBrowser.Post(strSubmit);
        Assert.Equal("Enter a valid amount", objBrowser.Popup());
        objBrowser.Post(strSubmit, strAmount, "abc");
        Assert.Equal("Enter a valid amount", objBrowser.Popup());
        objBrowser.Post(strSubmit, strAmount, "5000", "ctl00$ddlExchange", "2");
        Assert.Matches("^Order No. \\d+ placed$", objBrowser.Popup());
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=REDEEM&SC=1");
        // 60 units is refused and 20 is accepted. The 30.0000 left free afterwards implies C3 held
        // 50 units.
        objBrowser.Post(strSubmit, strAmount, "60");
        Assert.Equal("Units exceed the redeemable units", objBrowser.Popup());
        objBrowser.Post(strSubmit, strAmount, "20");
        Assert.Matches("^Order No. \\d+ placed$", objBrowser.Popup());
        Assert.Equal("30.0000", objBrowser.Label("lblCurrentUnitHolding"));
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=2");
        objBrowser.Post(strSubmit, strAmount, "1000");
        // Rows join with ; in order-number order, and fields join with |. An empty slot is an
        // empty string, since concat_ws drops NULLs.
        Assert.Equal("C3|G2||1|PURCHASE|5000|0|2|12.3456|P|F3001|127.0.0.1|127.0.0.1|P|0;C3|G2||1|REDEEM|0|20|1|12.3456|P|F3001|127.0.0.1|127.0.0.1|P|0;C3|G2||2|SIP|1000|0|1|25.5|P||127.0.0.1|127.0.0.1|P|0",
            Browser.Sql("SELECT string_agg(concat_ws('|', sUserId, sGroupId, sAdminWAUserId, nSchemeCode, sTransactionType, nAmount, nUnits, nExchangeCode, nPrice, sAllocationMode, sFolioNo, sClientIPAddress, sServerIPAddress, sStatus, sLoginThruOdin), ';' ORDER BY nOrderNo) FROM Orders WHERE sUserId = 'C3'"));
        // The stored folio is changed behind the page before the redeem is reopened for edit.
        // Resubmitting is expected to keep F3002.
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=REDEEM&SC=1&SeqNo=" + Browser.Sql("UPDATE Orders SET sFolioNo = 'F3002' WHERE nUnits = 20 RETURNING nOrderNo"));
        objBrowser.Post(strSubmit, strAmount, "10");
        Assert.Equal("F3002", Browser.Sql("SELECT sFolioNo FROM Orders WHERE nUnits = 10"));
    }

    [Fact]
    public void AdminActsForTheClientChosenWithGo()
    {
        Browser objBrowser = new Browser("admin", "admin123");
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=1");
        Assert.Contains("<option value=\"G2\">", objBrowser.Html);
        Assert.Contains("WebForm_AutoFocus('ctl00_ClientIdSearchUC_txtClientId')", objBrowser.Html);
        Assert.Contains(">MFSS</option>", objBrowser.Html);
        objBrowser.Post("ctl00$btnGo");
        Assert.Contains("style=\"color:Red;\">Enter the client id", objBrowser.Html);
        // C1 is not in G2 and C4 may not trade mutual funds, so both are refused and no folio is
        // shown.
        objBrowser.Post("ctl00$btnGo", strClientId, "C1", strGroupId, "G2");
        Assert.Equal("Client Id does not exist in this group", objBrowser.Popup());
        objBrowser.Post("ctl00$btnGo", strClientId, "C4", strGroupId, "G2");
        Assert.Equal("Client is not allowed to trade in Mutual Funds", objBrowser.Popup());
        Assert.Equal(string.Empty, objBrowser.Label("lblFolioNo"));
        objBrowser.Post("ctl00$btnGo", strClientId, "C1", strGroupId, "G1");
        Assert.Equal("F1001 100.5000", objBrowser.Label("lblFolioNo") + " " + objBrowser.Label("lblCurrentUnitHolding"));
        // Once a client is loaded, the client id box is disabled.
        Assert.Contains("name=\"ctl00$ClientIdSearchUC$txtClientId\" disabled=\"disabled\"", objBrowser.Html);
        objBrowser.Post(strSubmit, strAmount, "700");
        Assert.Matches("^Order No. \\d+ placed$", objBrowser.Popup());
        // The order is stored under the chosen client, with U900 in sAdminWAUserId and 1 in
        // sLoginThruOdin.
        Assert.Equal("C1|G1|U900|1", Browser.Sql("SELECT concat_ws('|', sUserId, sGroupId, sAdminWAUserId, sLoginThruOdin) FROM Orders WHERE nAmount = 700"));
    }

    [Fact]
    public void AnOrderOpensForEditAndIsUpdatedInPlace()
    {
        Browser objBrowser = new Browser("C2", "client123");
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=PURCHASE&SC=1");
        // For scheme 1, C2 gets allocation D and an empty folio.
        Assert.Equal("D", objBrowser.Selected("ctl00$ddlAllocationMode") + objBrowser.Label("lblFolioNo"));
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=REDEEM&SC=1");
        objBrowser.Post(strSubmit, strAmount, "30", "ctl00$ddlExchange", "2");
        string strSeqNo = Browser.Sql("SELECT max(nOrderNo) FROM Orders WHERE sUserId = 'C2'");
        // C2's 80 units less the pending redeem of 30 leave 50 free. Opening that order for edit
        // excludes it, so 80 shows.
        Assert.Equal("50.0000", objBrowser.Label("lblCurrentUnitHolding"));
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=REDEEM&SC=1&SeqNo=" + strSeqNo);
        Assert.Contains("<select name=\"ctl00$ddlAllocationMode\" disabled=\"disabled\"", objBrowser.Html);
        Assert.Equal("D 2 80.0000", objBrowser.Selected("ctl00$ddlAllocationMode") + " " + objBrowser.Selected("ctl00$ddlExchange") + " " + objBrowser.Label("lblCurrentUnitHolding"));
        // The amount box is prefilled with the stored 30 units.
        Assert.Contains("value=\"30\" name=\"" + strAmount + "\"", objBrowser.Html);
        objBrowser.Post(strSubmit, strAmount, "40");
        Assert.Equal("Order No. " + strSeqNo + " updated", objBrowser.Popup());
        // Submitting 40 updates the same row, so C2 still has exactly one order, now for 40 units.
        Assert.Equal("1 40", Browser.Sql("SELECT count(*) || ' ' || max(nUnits) FROM Orders WHERE sUserId = 'C2'"));
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=2");
        objBrowser.Post(strSubmit, strAmount, "500");
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=2&SeqNo=" + Browser.Sql("SELECT max(nOrderNo) FROM Orders WHERE sUserId = 'C2'"));
        Assert.Contains("disabled=\"disabled\" checked=\"checked\"", objBrowser.Html);
        Assert.Contains("<span disabled=\"disabled\" id=\"ctl00_lblFolioNo\">", objBrowser.Html);
        // An order number that does not exist for C2 shows the not-found popup.
        objBrowser.Get("/MF/PlaceOrder.aspx?Type=SIP&SC=2&SeqNo=999");
        Assert.Equal("Order not found", objBrowser.Popup());
    }

    [Fact]
    public void SchemePopupShowsTheSchemeDetails()
    {
        Browser objBrowser = new Browser("C1", "client123");
        objBrowser.Get("/MF/frmViewScheme.aspx?SC=2");
        // Newlines are flattened so the pattern can span the page's separate lines.
        Assert.Matches("Beta Mutual Fund.*Beta Debt Fund.*Direct.*Dividend.*25.5000 as on 01-12-2026", objBrowser.Html.Replace("\n", " "));
    }
}
