/*
 * Reads and writes violation records in BreakTheRules, copies them into DealwithBreRules, and
 * fetches the text-message content used for them. Each method either calls a stored procedure or
 * builds a raw T-SQL batch. Every method checks CommonFunction.DataBaseConnectionType. When it is
 * "2", the work goes through DbHelper3, which is handed the table or set to load. Otherwise it
 * goes through DbHelper, or DbHelper2 for the DealwithBreRules copy, which returns a new DataSet.
 * Free-text values put into a batch have their single quotes doubled, either inline or through
 * EscapeSql, so each quoted literal stays balanced.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;
using System.Collections.Generic;

namespace Member.MemberDAL
{
    /// <summary>
    /// 违章信息
    /// </summary>
    public  class BreakTheRules
    {

    	/// <summary>
		/// 获取违章信息
		/// </summary>
        /// <param name="whereString">查询条件</param>
        /// <returns>违章信息</returns>
        public System.Data.DataTable GetBreakTheRulesList(string whereString)
        {
            // The parameter name has no leading @ and no declared size; whereString is passed
            // unchanged as the filter text for USP_BreakTheRules_GetList.
            SqlParameter[] paras = {
                                       new SqlParameter("Where",SqlDbType.VarChar)
                                   };
            paras[0].Value = whereString;

            var data = new DataTable();

            // Connection type "2" passes the empty table to DbHelper3 to load; any other value
            // keeps the first table of the DataSet returned by DbHelper.
            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.RunProcedure("USP_BreakTheRules_GetList", paras, data);
            else
                data = DbHelper.RunProcedureDataSet("USP_BreakTheRules_GetList", paras, "DT1").Tables[0];

            return data;
        }

       /// <summary>
       /// 获取发送短信的信息
       /// </summary>
       /// <returns></returns>
        public string GetMessageContent ()
        {
            var sql = new  StringBuilder ();

            sql.AppendLine("DECLARE @MID VARCHAR(50)");
            // If no SysSeting row has this key, @MID stays NULL; NULL <> '' is not true in T-SQL,
            // so the ELSE branch runs just as it does for an empty value and returns one row
            // holding ''.
            sql.AppendLine("Select @MID=[Value] from SysSeting where KeyWord='BreakTheRulesMessages'");
            sql.AppendLine("IF(@MID<>'')");
            sql.AppendLine("BEGIN");
            // The setting value must convert to int, or the CAST raises a server error.
            sql.AppendLine("    SELECT Smscontent FROM Smscontent WHERE SmsId=cast(@MID as int)");
            sql.AppendLine("END");
            sql.AppendLine ("ELSE");
            sql.AppendLine ("BEGIN");
            sql.AppendLine ("    SELECT ''");
            sql.AppendLine ("END");


            var ds = new DataSet();

            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.Query(sql.ToString(),ds);
            else
                ds = DbHelper.Query(sql.ToString());

            // Returns the trimmed first cell of the last result table; if the message id matches
            // no Smscontent row, that table has zero rows and string.Empty is returned.
            return ds.Tables[ds.Tables.Count - 1].Rows.Count > 0 ? ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim() : string.Empty;
        }

        /// <summary>
        /// 修改发送短信状态
        /// </summary>
        /// <param name="drs">违章信息</param>
        public void SetSendMessageRemark(DataRow[] drs)
        {
            var updateString = new StringBuilder();
            // Adds one UPDATE per row, each adding 1 to SendMessagesAmount with NULL counted as 0,
            // so NULL becomes 1 and 3 becomes 4. Every row needs an ID column. An empty array
            // leaves the batch text empty, and it is still sent.
            foreach (DataRow dr in drs)
            {
                updateString.AppendLine("UPDATE BreakTheRules SET SendMessagesAmount=IsNull(SendMessagesAmount,0)+1 WHERE ID='" + dr["ID"].ToString().Trim().Replace("'", "''") + "'");
            }

            // On the non-"2" path the UPDATE batch runs through DbHelper.Query.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(updateString.ToString());
            else
                DbHelper.Query(updateString.ToString());
        }

        /// <summary>
        /// Each model becomes a guarded insert, so an ID already in DealwithBreRules is skipped
        /// rather than inserted twice. CreateDate comes from the server's GetDate(), and OID comes
        /// from CommonFunction.OrgID rather than the model.
        /// </summary>
        public void AddBreRulesToFoShan(List<Member.MemberModel.BreakTheRules> BTRModelList)
        {
            var sqlString = new StringBuilder();
            for (int i = 0; i < BTRModelList.Count; i++)
            {
                sqlString.Append(" if not exists(select 1 from DealwithBreRules dbr where id='" + EscapeSql(BTRModelList[i].ID) + "') ");
                sqlString.Append(" begin ");
                sqlString.Append(" insert into DealwithBreRules(");
                sqlString.Append(" ID, CarNo, CarType, IllegalDate, IllegalCode, injuria, IllegalAddress,");
                sqlString.Append(" HandlingSites, Hotline, DocumentCategories, DocumentNo, Money, CreateDate,");
                sqlString.Append(" OID) values(");
                sqlString.Append("'" + EscapeSql(BTRModelList[i].ID) + "','" + EscapeSql(BTRModelList[i].CarNo) + "','" + EscapeSql(BTRModelList[i].CarType) + "','" + EscapeSql(BTRModelList[i].IllegalDate) + "',");
                sqlString.Append("'" + EscapeSql(BTRModelList[i].IllegalCode) + "','" + EscapeSql(BTRModelList[i].injuria) + "','" + EscapeSql(BTRModelList[i].IllegalAddress) + "',");
                sqlString.Append("'" + EscapeSql(BTRModelList[i].HandlingSites) + "','" + EscapeSql(BTRModelList[i].Hotline) + "','" + EscapeSql(BTRModelList[i].DocumentCategories) + "',");
                sqlString.Append("'" + EscapeSql(BTRModelList[i].DocumentNo) + "','" + EscapeSql(BTRModelList[i].Money) + "',GetDate()," + "'" + CommonFunction.OrgID + "')");
                sqlString.Append(" end ");
            }
            // The else pairs with the inner if, so nothing runs for an empty list; on the non-"2"
            // path DbHelper2 is used instead of DbHelper.
            if (sqlString.ToString().Length > 0)
                if (CommonFunction.DataBaseConnectionType == "2")
                    DbHelper3.ExecuteNonQuery(sqlString.ToString());
                else                
                    DbHelper2.ExecuteSql (sqlString.ToString());//佛山CRM数据库
        }

        /// <summary>
        /// Doubles single quotes, so O'Neil becomes O''Neil inside its literal; null returns null,
        /// which string concatenation renders as nothing, giving the literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
