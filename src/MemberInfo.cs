/*
 * Reads and updates member data. Three MemberInfoSel overloads run stored procedures with typed
 * parameters and return their first result as a DataTable. GetMenberPwd reads a card's password
 * with a quoted query. UpdateMemberPwd changes both passwords and writes a log row in one
 * transaction. Every method picks DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and
 * DbHelper otherwise, and string values spliced into SQL text pass through EscapeSql first.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    public class MemberInfo
    {
        /// <summary>
        /// 根据查询条件查询会员
        /// </summary>
        /// <param name="operate">操作类型</param>
        /// <param name="parameter">查询条件表达式</param>
        /// <returns>会员明细记录</returns>
        public DataTable MemberInfoSel(string procedureName, string tableName, int operate, string parameter)
        {
            // The caller names the procedure, which must accept @Operate as an int and @P as a
            // varchar of length 50.
            SqlParameter[] prams = { 
                    new SqlParameter("@Operate", SqlDbType.Int),
                    new SqlParameter("@P", SqlDbType.VarChar, 50)
                                   };
            prams[0].Value = operate;
            prams[1].Value = parameter;
            DataTable dt = new DataTable();
            // tableName is used only on the DbHelper path, where it names the table in the
            // returned DataSet and Tables[0] is taken. DbHelper3 fills dt directly.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure(procedureName, prams, dt);
            }
            else
            {
                dt = DbHelper.RunProcedureDaSet(procedureName, prams, tableName).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 查询会员
        /// </summary>
        /// <param name="parameter">Sql语句条件表达式不含Where</param>
        public DataTable MemberInfoSel(string procedureName, string tableName, string parameter)
        {
            // The whole condition text goes to the procedure in one varchar(500) parameter named
            // @WhereString, so the procedure decides how it is applied.
            SqlParameter[] prams = { 
                    new SqlParameter("@WhereString", SqlDbType.VarChar, 500)
            };
            prams[0].Value = parameter;

            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure(procedureName, prams, dt);
            }
            else
            {
                dt = DbHelper.RunProcedureDaSet(procedureName, prams, tableName).Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 查询活动参加者
        /// </summary>
        /// <returns>活动参加者数据表</returns>
        public DataTable MemberInfoSel(int activityID)
        {
            SqlParameter[] prams = { 
                                     new SqlParameter("@ActivityID",SqlDbType.Int)
                                   };
            prams[0].Value = activityID;
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // Runs the fixed procedure Attendee_Sel filtered by activity ID; the DbHelper path
                // names its table Member.
                DbHelper3.RunProcedure("Attendee_Sel", prams, dt);
            }
            else
            {
                dt = DbHelper.RunProcedureDaSet("Attendee_Sel", prams, "Member").Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 获取会员密码
        /// </summary>
        public string GetMenberPwd(string cardNo)
        {
            string password = string.Empty;
            object o=null;
            cardNo = EscapeSql(cardNo);
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                o = DbHelper3.ExecuteScalar2("Select Password from CardInfo where CardNo='" + cardNo + "'");
            }
            else
            {
                o = DbHelper.ExecuteScalar("Select Password from CardInfo where CardNo='" + cardNo + "'");
            }

            // A card number with no matching row yields null here, so the method returns an empty
            // string. Otherwise the stored value is returned as text without any transformation.
            if (o != null) {
                password = o.ToString();
            }
            return password;
        }

        /// <summary>
        /// 更新会员密码
        /// </summary>
        public int UpdateMemberPwd(string password, string cardNo,string password2)
        {
            // The card number is the second argument and password2 the third, although the update
            // sets both passwords together.
            password = EscapeSql(password);
            cardNo = EscapeSql(cardNo);
            password2 = EscapeSql(password2);
            StringBuilder sql = new StringBuilder();
            // The update and the SysLog insert run in one transaction. If either fails, the CATCH
            // block returns the error text, rolls both back and rethrows the error to the caller.
            // If no card matches, the update changes no rows, yet the log row is still written and
            // committed.
            sql.AppendLine("BEGIN TRANSACTION;");
            sql.AppendLine("BEGIN TRY");
            sql.AppendLine("    Update CardInfo set Password='" + password + "',Password2='" + password2 + "' where  CardNo='" + cardNo + "'");
            sql.AppendLine("");
            sql.AppendLine("    INSERT INTO SysLog(Infomation,OperateModule,OperateMan,OperateTime)");
            // The operator is recorded as the machine name and the current user ID joined by a
            // colon, both quoted like the other values.
            sql.AppendLine("    VALUES('修改密码,(会员卡号:" + cardNo + ")','会员资料','" + EscapeSql(Environment.MachineName) + ":" + EscapeSql(CommonFunction.UserID) + "',GetDate())");
            sql.AppendLine("COMMIT;");
            sql.AppendLine("END TRY");
            sql.AppendLine("BEGIN CATCH");
            sql.AppendLine("    SELECT ERROR_MESSAGE()");
            sql.AppendLine("    ROLLBACK;");
            sql.AppendLine("    THROW;");
            sql.AppendLine("END CATCH");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteNonQuery(sql.ToString());
            }
            else
            {
                return DbHelper.ExecuteSql(sql.ToString());
            }
        }

        /// <summary>
        /// Uses the same quoting as in HandOver: each single quote is doubled, and null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
