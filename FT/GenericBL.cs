/*
 * Shared plumbing for the web pages. Every data access here goes through DBManager, which runs
 * parameterised PostgreSQL batches and returns DataSets. SessionManager.Login checks credentials
 * and stores a LoggedinUser in session state. GetLoggedinUser and GenericConfigManager.IsAdminUser
 * later read that user back. CacheManager keeps master tables in the application cache.
 */
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using Npgsql;

namespace FT.GenericBL
{
    public class GenericResponse
    {
        public bool Success;
        public string Message;
    }

    public class LoggedinUser
    {
        public string UserId;
        public string GroupId;
        public string UserUniqueId;
        public bool OdinUser;
        public bool IsAdmin;
    }

    public static class ConfigManager
    {
        public static string XPLAZA_STATUS
        {
            get
            {
                return ConfigurationManager.AppSettings["XPLAZA_STATUS"];
            }
        }
    }

    public static class UserConfigManager
    {
        public enum ProductCodes
        {
            MutualFund = 1
        }
    }

    public static class GenericConfigManager
    {
        public static bool IsAdminUser
        {
            get
            {
                // Checks for a session user first, so an anonymous request yields false rather
                // than a null dereference.
                return SessionManager.GetLoggedinUser != null && SessionManager.GetLoggedinUser.IsAdmin;
            }
        }
    }

    public static class SessionManager
    {
        public static LoggedinUser GetLoggedinUser
        {
            get
            {
                // The as-cast gives null when nobody has logged in during this session.
                return HttpContext.Current.Session["LoggedinUser"] as LoggedinUser;
            }
        }

        public static bool Login(string strUserId, string strPassword)
        {
            // PostgreSQL's md5 hashes the password before it is compared, so sPassword must hold
            // the digest. The values bind as @p0 and @p1 by position.
            DataTable dt = DBManager.GetDataSet("SELECT * FROM Users WHERE sUserId = @p0 AND sPassword = md5(@p1)", strUserId, strPassword).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            DataRow dr = dt.Rows[0];
            // Only the first matching row is used. bOdinUser and bAdmin are cast straight to bool,
            // so a NULL in either throws.
            HttpContext.Current.Session["LoggedinUser"] = new LoggedinUser { UserId = dr["sUserId"].ToString(), GroupId = dr["sGroupId"].ToString(), UserUniqueId = dr["sUserUniqueId"].ToString(), OdinUser = (bool)dr["bOdinUser"], IsAdmin = (bool)dr["bAdmin"] };
            return true;
        }
    }

    public static class MsgManager
    {
        public static string GetMsgCodeValue(string strMsgCode)
        {
            // An unknown code returns no row, and indexing Rows[0] then throws.
            return DBManager.GetDataSet("SELECT sMsgValue FROM Messages WHERE sMsgCode = @p0", strMsgCode).Tables[0].Rows[0][0].ToString();
        }
    }

    public static class CacheManager
    {
        public enum MFMaster
        {
            ExchangeMaster
        }

        public static DataTable GetMFMasterFromCache(int nMaster, string strKey)
        {
            DataTable dt = HttpRuntime.Cache[strKey] as DataTable;
            if (dt == null)
            {
                // The enum member's name becomes the table name: 0 gives SELECT * FROM
                // ExchangeMaster. The result is cached under strKey alone, so a key must stay tied
                // to one master.
                dt = DBManager.GetDataSet("SELECT * FROM " + (MFMaster)nMaster).Tables[0];
                HttpRuntime.Cache[strKey] = dt;
            }

            return dt;
        }
    }

    public static class Utility
    {
        public static string GetClientIpAddress(Page objPage)
        {
            return objPage.Request.UserHostAddress;
        }

        public static string GetWebServerIPAddress()
        {
            return HttpContext.Current.Request.ServerVariables["LOCAL_ADDR"];
        }
    }

    public static class DBManager
    {
        public static DataSet GetDataSet(string strSql, params object[] objParams)
        {
            DataSet ds = new DataSet();
            using (NpgsqlConnection objConnection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["FT"].ConnectionString))
            {
                NpgsqlCommand objCommand = new NpgsqlCommand(strSql, objConnection);
                for (int i = 0; i < objParams.Length; i++)
                {
                    // Values bind by position as p0, p1 and so on, so the SQL must name them @p0,
                    // @p1 in argument order. Every statement in a batch shares them.
                    objCommand.Parameters.AddWithValue("p" + i, objParams[i]);
                }

                // Each row-returning statement in a batch becomes its own table, in statement
                // order.
                new NpgsqlDataAdapter(objCommand).Fill(ds);
            }

            return ds;
        }
    }
}
