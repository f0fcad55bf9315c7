/*
 * Reads the history of points-clearing runs and their per-member backups, and starts or rolls back
 * a clearing run through two stored procedures. Each method picks DbHelper3 when the connection
 * type is "2" and DbHelper otherwise. The run and rollback calls also pass the current user ID and
 * the machine name, and they return the first value the procedure produces as a string.
 */
namespace Member.MemberDAL
{
    using Common;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    public class IntegralClearedRecord
    {
        public DataTable GetIntegralClearedRecordList()
        {
            // The computed StatusName gives statuses 1 and 2 their own labels; every other status
            // value, NULL included, gets the third label.
            string sql = "SELECT *,StatusName=(CASE Status WHEN 1 THEN '准备清零' WHEN 2 THEN '积分清零操作' ELSE '回滚' END) FROM IntegralClearedRecord";
            DataTable integralClearedRecordList = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                 DbHelper3.Query(sql, integralClearedRecordList);
                else
            {
                integralClearedRecordList=DbHelper.Query(sql).Tables[0];
            }
            return integralClearedRecordList;
        }

        public DataTable GetIntegralClearedBackupList(string integralClearedRecordID)
        {
            StringBuilder builder = new StringBuilder();
            // Integral is the balance left after clearing: a row with BalanceIntegral 500 and
            // ClearedIntegral 200 shows 300.
            builder.AppendLine("SELECT *,Integral=BalanceIntegral-ClearedIntegral ");
            builder.AppendLine("FROM IntegralClearedBackup");
            // A null ID becomes an empty string and each single quote is doubled, so the value
            // stays inside the SQL string literal; for example, O'1 is sent as 'O''1'.
            builder.AppendLine("WHERE IntegralClearedRecordID='" + (integralClearedRecordID ?? "").Replace("'", "''") + "'");
            DataTable integralClearedBackupList = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(builder.ToString(), integralClearedBackupList);
            }
            else
            {
                integralClearedBackupList=DbHelper.Query(builder.ToString()).Tables[0];
            }
            return integralClearedBackupList;
        }

        public string IntegralCleared(string id, DateTime endDate)
        {
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@IntegralClearedRecordID", SqlDbType.VarChar, 50), new SqlParameter("@EndIntegralDate", SqlDbType.DateTime), new SqlParameter("@Operator", SqlDbType.VarChar, 50), new SqlParameter("@Computer", SqlDbType.VarChar, 50) };
            commandParameters[0].Value = id;
            commandParameters[1].Value = endDate;
            commandParameters[2].Value = CommonFunction.UserID;
            commandParameters[3].Value = Environment.MachineName;
            if (CommonFunction.DataBaseConnectionType == "2")
                 return  DbHelper3.ExecuteScalar("USP_IntegralClearedRecord_Add", commandParameters);
                
                    // The result is the first column of the first row of the first table, trimmed.
                    // If the procedure returns no row, indexing Rows[0] throws.
                    return DbHelper.RunProcedureDataSet("USP_IntegralClearedRecord_Add", commandParameters, "DT1").Tables[0].Rows[0][0].ToString().Trim();
                
        }

        public string IntegralClearedRollback(string id)
        {
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@IntegralClearedRecordID", SqlDbType.VarChar, 50), new SqlParameter("@Operator", SqlDbType.VarChar, 50), new SqlParameter("@Computer", SqlDbType.VarChar, 50) };
            commandParameters[0].Value = id;
            commandParameters[1].Value = CommonFunction.UserID;
            commandParameters[2].Value = Environment.MachineName;
            // This branches the same way as IntegralCleared but without an end date: only the
            // record ID, operator and computer are passed.
            if (CommonFunction.DataBaseConnectionType == "2")
            
                return DbHelper3.ExecuteScalar("USP_IntegralClearedRecord_Rollback", commandParameters);
           
            return DbHelper.RunProcedureDataSet("USP_IntegralClearedRecord_Rollback", commandParameters, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }
    }
}
