/*
 * The constructor signs in by loading the login page and posting its form. Each Get or Post goes
 * through Read, which keeps the final URL and the HTML. The next Post builds its form from that
 * page, and Label, Selected and Popup scrape the same HTML.
 */
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

// Talks to the running site as a browser does: keeps its cookies and posts a page's form back.
public class Browser
{
    private readonly HttpClient objClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public Uri Url = new Uri("http://127.0.0.1:8080/");
    public string Html = string.Empty;

    public Browser(string strUserId, string strPassword)
    {
        objClient.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 Chrome/120.0");
        Get("/Login.aspx");
        Post("btnLogin", "txtUserId", strUserId, "txtPassword", strPassword);
    }

    public void Get(string strUrl)
    {
        Read(objClient.GetAsync(new Uri(Url, strUrl)).Result);
    }

    // Fields in pairs of name and value; a null value leaves the field out, as an unticked box.
    public void Post(string strButton, params string[] strFields)
    {
        // A null button is a script postback: only __EVENTARGUMENT is added, and the caller
        // supplies __EVENTTARGET.
        Dictionary<string, string> dicForm = new Dictionary<string, string> { [strButton ?? "__EVENTARGUMENT"] = string.Empty };
        foreach (Match m in Regex.Matches(Html, "<(input|select) [^>]*>"))
        {
            string strName = Attr(m.Value, "name");
            // Leaves out disabled fields, unclicked submit buttons and unticked boxes, as a
            // browser does.
            if (!m.Value.Contains("disabled=") && !m.Value.Contains("\"submit\"") && (!m.Value.Contains("checkbox") || m.Value.Contains("checked=")))
            {
                dicForm[strName] = m.Value.Contains("checkbox") ? "on" : m.Groups[1].Value == "select" ? Selected(strName) : Attr(m.Value, "value");
            }
        }

        for (int i = 0; i < strFields.Length; i += 2)
        {
            // Caller fields override scraped ones; strFields must have even length.
            dicForm[strFields[i]] = strFields[i + 1];
        }

        // The form's action is resolved against the current URL, so a ReturnUrl in it is kept.
        Read(objClient.PostAsync(new Uri(Url, Attr(Regex.Match(Html, "<form [^>]*>").Value, "action")), new FormUrlEncodedContent(dicForm.Where(p => p.Value != null))).Result);
    }

    public string Label(string strId)
    {
        return Regex.Match(Html, " id=\"ctl00_" + strId + "\">([^<]*)<").Groups[1].Value;
    }

    public string Selected(string strName)
    {
        string strSelect = Regex.Match(Html, "name=\"" + Regex.Escape(strName) + "\".*?</select>", RegexOptions.Singleline).Value;
        Match m = Regex.Match(strSelect, "selected=\"selected\" value=\"([^\"]*)\"");
        // Without a selected option, the first option's value is used, as a browser posts it.
        return (m.Success ? m : Regex.Match(strSelect, "value=\"([^\"]*)\"")).Groups[1].Value;
    }

    public string Popup()
    {
        return Regex.Match(Html, "showModalPopup\\('Place Order', '([^']*)'").Groups[1].Value;
    }

    public static string Sql(string strSql)
    {
        using NpgsqlConnection objConnection = new NpgsqlConnection("Host=127.0.0.1;Database=ft;Username=ft;Password=ft");
        objConnection.Open();
        // The query must return a row: ExecuteScalar then gives null, and ToString throws.
        return new NpgsqlCommand(strSql, objConnection).ExecuteScalar().ToString();
    }

    private static string Attr(string strTag, string strName)
    {
        // The leading space stops a match inside a longer attribute name; decoding turns &amp;
        // back into &.
        return WebUtility.HtmlDecode(Regex.Match(strTag, " " + strName + "=\"([^\"]*)\"").Groups[1].Value);
    }

    private void Read(HttpResponseMessage objResponse)
    {
        // After redirects, RequestMessage is the last request sent, so Url follows where the
        // browser landed.
        Url = objResponse.RequestMessage.RequestUri;
        Html = objResponse.Content.ReadAsStringAsync().Result;
    }
}
