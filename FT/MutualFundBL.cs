/*
 * Business logic for mutual fund orders, built on DBManager. The read methods return multi-table
 * DataSets whose table order follows the statements in each batch. The user queries share the
 * parameters user id @p0, group id @p1 and scheme code @p2. GetRedeemableUnits works out how many
 * units are still free from holdings and orders. SubmitTransaction inserts or updates an Orders
 * row according to OEUIMode.
 */
using System;
using System.Data;
using FT.GenericBL;

namespace FT.MutualFundBL
{
    /// <summary>
    /// These numbers are compared as strings: "2" in OEUIMode marks an edit.
    /// </summary>
    public enum TransactionMode
    {
        NewOrder = 1,
        EditOrder = 2
    }

    public class TransactionDetails
    {
        public string TransactionSeqNo;
        public int SchemeCode;
        public string TransactionType;
        public double Amount;
        public double Units;
        /// <summary>
        /// Defaults to an empty string, so an order built without a folio still passes a string.
        /// </summary>
        public string FolioNo = string.Empty;
        public string AllocationMode;
        public string OEUIMode;
        public string UserId;
        public string GroupId;
        public string AdminWAUserId;
        public int ExchangeCode;
        public double Price;
        public string ClientIPAddress;
        public string ServerIPAddress;
        public string LoginThruOdin;
    }

    public static class FolioDetails
    {
        /// <summary>
        /// Sums nUnits over all holdings, then subtracts the units of every REDEEM order except the
        /// one numbered strTransactionSerialNo, so an order under edit does not count against
        /// itself. Example: holdings of 80 and another REDEEM of 30 give 50; passing that order's
        /// number gives 80.
        /// </summary>
        public static double GetRedeemableUnits(DataTable dtUnitHoldings, DataTable dtTransactionDetails, string strTransactionType, string strTransactionSerialNo, string strTransactionMode)
        {
            double dblUnits = 0;
            foreach (DataRow dr in dtUnitHoldings.Rows)
            {
                dblUnits += Convert.ToDouble(dr["nUnits"]);
            }

            foreach (DataRow dr in dtTransactionDetails.Rows)
            {
                // Order numbers compare as text, and a null serial number matches none, so every
                // REDEEM order is subtracted.
                if (dr["sTransactionType"].ToString() == "REDEEM" && dr["nOrderNo"].ToString() != strTransactionSerialNo)
                {
                    dblUnits -= Convert.ToDouble(dr["nUnits"]);
                }
            }

            return dblUnits;
        }
    }

    public static class MFManager
    {
        private const string strClient = "SELECT sUserId, sGroupId, sUserUniqueId FROM Users WHERE sUserId = @p0 AND sGroupId = @p1;";
        private const string strFolio = "SELECT *, sFolioNo AS sClientAccountNo, sAllocationMode AS sTransactionMode FROM Folios NATURAL JOIN Schemes WHERE sUserId = @p0 AND nSchemeCode = @p2;";
        /// <summary>
        /// strColumns and strValues match, in order, the first 15 arguments that SubmitTransaction
        /// passes. Reordering either one shifts the column mapping.
        /// </summary>
        private const string strColumns = "sUserId, sGroupId, sAdminWAUserId, nSchemeCode, sTransactionType, nAmount, nUnits, nExchangeCode, nPrice, sAllocationMode, sFolioNo, sClientIPAddress, sServerIPAddress, sStatus, sLoginThruOdin";
        private const string strValues = "@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14";

        /// <summary>
        /// Copies the schema, then keeps the rows an admin may use or that are marked
        /// bClientAllowed, narrowed to strExchangeCode unless it is empty. strExchangeCode must not
        /// be null, since its Length is read.
        /// </summary>
        public static DataTable GetAllowedExchange(DataTable dtExchanges, string strExchangeCode, bool blnIsAdmin)
        {
            DataTable dtAllowed = dtExchanges.Clone();
            foreach (DataRow dr in dtExchanges.Rows)
            {
                if ((blnIsAdmin || (bool)dr["bClientAllowed"]) && (strExchangeCode.Length == 0 || dr["nExchangeCode"].ToString() == strExchangeCode))
                {
                    dtAllowed.ImportRow(dr);
                }
            }

            return dtAllowed;
        }

        public static DataSet GetSchemeDetails(int nSchemeCode)
        {
            return DBManager.GetDataSet("SELECT * FROM Schemes NATURAL JOIN AMCs WHERE nSchemeCode = @p0", nSchemeCode);
        }

        public static DataSet GetUserAMCDetails(string strUserId, string strGroupId, int nSchemeCode)
        {
            // Yields three tables, in order: folio rows, the client row, then the folio rows
            // again.
            return DBManager.GetDataSet(strFolio + strClient + strFolio, strUserId, strGroupId, nSchemeCode);
        }

        public static DataSet GetUserSchemeDetails(string strUserId, string strGroupId, int nSchemeCode)
        {
            // Tables in order: 0 scheme, 1 client, 2 and 3 folio rows, 4 holdings, 5 the user's
            // orders, 6 the AMC's mandate folio.
            return DBManager.GetDataSet("SELECT * FROM Schemes WHERE nSchemeCode = @p2;" + strClient + strFolio + strFolio + "SELECT * FROM Holdings WHERE sUserId = @p0 AND nSchemeCode = @p2;SELECT * FROM Orders WHERE sUserId = @p0 AND nSchemeCode = @p2;SELECT sMandateFolioNo FROM AMCs NATURAL JOIN Schemes WHERE nSchemeCode = @p2", strUserId, strGroupId, nSchemeCode);
        }

        public static TransactionDetails GetTransactionDetails(string strTransactionSeqNo, string strUserId)
        {
            // Comparing nOrderNo as text lets any SeqNo string be matched without a cast error.
            // The user filter limits the result to that user's order.
            DataTable dt = DBManager.GetDataSet("SELECT * FROM Orders WHERE nOrderNo::text = @p0 AND sUserId = @p1", strTransactionSeqNo, strUserId).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return null;
            }

            DataRow dr = dt.Rows[0];
            return new TransactionDetails { TransactionSeqNo = dr["nOrderNo"].ToString(), FolioNo = dr["sFolioNo"].ToString(), AllocationMode = dr["sAllocationMode"].ToString(), ExchangeCode = Convert.ToInt32(dr["nExchangeCode"]), Amount = Convert.ToDouble(dr["nAmount"]), Units = Convert.ToDouble(dr["nUnits"]) };
        }

        public static GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strStatus)
        {
            bool blnEdit = objTransactionDetails.OEUIMode == ((int)TransactionMode.EditOrder).ToString();
            string strSql = blnEdit ? "UPDATE Orders SET (" + strColumns + ") = ROW(" + strValues + ") WHERE nOrderNo = @p15 AND sUserId = @p0 RETURNING nOrderNo" : "INSERT INTO Orders (" + strColumns + ") VALUES (" + strValues + ") RETURNING nOrderNo";
            // @p15 is the order number, and only the UPDATE uses it. Convert.ToInt32 turns a null
            // TransactionSeqNo into 0, and non-numeric text throws.
            DataTable dt = DBManager.GetDataSet(strSql, objTransactionDetails.UserId, objTransactionDetails.GroupId, objTransactionDetails.AdminWAUserId, objTransactionDetails.SchemeCode, objTransactionDetails.TransactionType, objTransactionDetails.Amount, objTransactionDetails.Units,
                objTransactionDetails.ExchangeCode, objTransactionDetails.Price, objTransactionDetails.AllocationMode, objTransactionDetails.FolioNo, objTransactionDetails.ClientIPAddress, objTransactionDetails.ServerIPAddress, strStatus, objTransactionDetails.LoginThruOdin, Convert.ToInt32(objTransactionDetails.TransactionSeqNo)).Tables[0];
            GenericResponse objGenericResponse = new GenericResponse();
            // Success means RETURNING produced a row, giving a message such as "Order No. 42
            // placed". An UPDATE that matched no order of this user reports "Order not found".
            objGenericResponse.Success = dt.Rows.Count > 0;
            objGenericResponse.Message = objGenericResponse.Success ? "Order No. " + dt.Rows[0][0] + (blnEdit ? " updated" : " placed") : "Order not found";
            return objGenericResponse;
        }
    }
}
