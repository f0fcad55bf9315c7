/*
 * Manages initial-gift (IniPresent) records: listing them, signing and unsigning, approval,
 * deletion, and creating a record together with its consume-item rows. Most operations call a
 * stored procedure with typed SqlParameters. The state-changing calls also pass
 * CommonFunction.UserID as @Operator and Environment.MachineName as @Computer. Add and
 * AddConsumeItem instead build a T-SQL batch, doubling quotes through EscapeSql or inline. Every
 * method picks DbHelper3 or DbHelper from CommonFunction.DataBaseConnectionType. The
 * state-changing procedures report their outcome as a string read from the first cell of their
 * result.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    ///初始赠送业务规则
    /// </summary>
    public class IniPresent
    {
        /// <summary>
        ///根据查询条件获取初始赠送列表
        /// </summary>
        /// <param name="whereString">查询条件</param>
        /// <returns>初始赠送列表</returns>
        public DataSet GetIniPresentList(string whereString)
        {
            // The filter text is declared varchar(1000) and forwarded to USP_IniPresent_GetList;
            // the whole DataSet is returned rather than only its first table.
            SqlParameter[] paras = {
                                       new SqlParameter("@Where",SqlDbType.VarChar,1000)
                                   };
            paras[0].Value = whereString;

            var ds = new DataSet();
            
            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.RunProcedure("USP_IniPresent_GetList", paras, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_IniPresent_GetList", paras, "DS1");

            return ds;
        }

        /// <summary>
        ///根据会员ID获取初始赠送列表
        /// </summary>
        /// <param name="memberID">会员ID</param>
        /// <returns>初始赠送列表</returns>
        public DataSet GetIniPresentList(int memberID)
        {
            // Lists records by member through USP_IniPresent_GetList2, taking an int member ID
            // instead of filter text.
            SqlParameter[] paras = {
                                       new SqlParameter("@MemberID",SqlDbType.Int)
                                   };
            paras[0].Value = memberID;

            var ds = new DataSet();
            
            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.RunProcedure("USP_IniPresent_GetList2", paras, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_IniPresent_GetList2", paras, "DS1");

            return ds;
        }

        /// <summary>
        /// 签字
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="columnName">签字字段</param>
        /// <param name="autograph">签字字段</param>
        /// <returns>执行结果</returns>
        public string AddAutograph(string id, string columnName, string autograph)
        {
            // columnName and autograph are forwarded as @ColumnName and @Autograph. All five
            // parameters are varchar(50), and @Operator and @Computer record the current user and
            // machine.
            SqlParameter[] paras = {
                                       new SqlParameter("@ID",SqlDbType.VarChar,50),
                                       new SqlParameter("@ColumnName",SqlDbType.VarChar,50),
                                       new SqlParameter("@Autograph",SqlDbType.VarChar,50),
                                       new SqlParameter("@Operator",SqlDbType.VarChar,50),
                                       new SqlParameter("@Computer",SqlDbType.VarChar,50)
                                   };
            paras[0].Value = id;
            paras[1].Value = columnName;
            paras[2].Value = autograph;
            paras[3].Value = CommonFunction.UserID;
            paras[4].Value = Environment.MachineName;
            // On the "2" path the string from DbHelper3.ExecuteScalar is returned directly.
            // Otherwise the result is the trimmed first cell of the first table, so the procedure
            // must return at least one row or Rows[0] throws IndexOutOfRangeException.
            if(CommonFunction.DataBaseConnectionType=="2")
                return DbHelper3.ExecuteScalar("USP_IniPresent_Autograph", paras);
            
            return DbHelper.RunProcedureDataSet("USP_IniPresent_Autograph", paras, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 取消签字
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="columnName">签字字段</param>
        /// <returns>执行结果</returns>
        public string CancelAutograph(string id, string columnName)
        {
            // Works like AddAutograph without a value: only the ID and column name go to
            // USP_IniPresent_CancelAutograph, plus operator and machine.
            SqlParameter[] paras = {
                                       new SqlParameter("@ID",SqlDbType.VarChar,50),
                                       new SqlParameter("@ColumnName",SqlDbType.VarChar,50),
                                       new SqlParameter("@Operator",SqlDbType.VarChar,50),
                                       new SqlParameter("@Computer",SqlDbType.VarChar,50)
                                   };
            paras[0].Value = id;
            paras[1].Value = columnName;
            paras[2].Value = CommonFunction.UserID;
            paras[3].Value = Environment.MachineName;
            
             // Result handling matches AddAutograph: either a string straight from DbHelper3, or
             // the trimmed first cell of the first table.
             if(CommonFunction.DataBaseConnectionType=="2")
                return DbHelper3.ExecuteScalar("USP_IniPresent_CancelAutograph", paras);
            
            return DbHelper.RunProcedureDataSet("USP_IniPresent_CancelAutograph", paras, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 审核与强制审批
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="status">状态</param>
        /// <returns>执行结果</returns>
        public string ExamineAndApprove(string id, string status)
        {
            // status is forwarded as text with no check here; USP_IniPresent_ExamineAndApprove
            // receives it as given.
            SqlParameter[] paras = {
                                       new SqlParameter("@ID",SqlDbType.VarChar,50),
                                       new SqlParameter("@Status",SqlDbType.VarChar,50),
                                       new SqlParameter("@Operator",SqlDbType.VarChar,50),
                                       new SqlParameter("@Computer",SqlDbType.VarChar,50)
                                   };
            paras[0].Value = id;
            paras[1].Value = status;
            paras[2].Value = CommonFunction.UserID;
            paras[3].Value = Environment.MachineName;
            
             if(CommonFunction.DataBaseConnectionType=="2")
                return DbHelper3.ExecuteScalar("USP_IniPresent_ExamineAndApprove", paras);
            
            return DbHelper.RunProcedureDataSet("USP_IniPresent_ExamineAndApprove", paras, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 根据会员ID获取该会员审核与强制审批参数
        /// </summary>
        /// <param name="sql">根据会员ID获取该会员审核与强制审批参数Sql</param>
        /// <returns>会员审核与强制审批参数</returns>
        public DataTable GetExamineAndApproveRequire(string sql)
        {
            // The query text runs exactly as passed, so any member filter must already be in it;
            // only the first result table is kept.
            var data = new DataTable();

            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.Query(sql,data);
            else
                data = DbHelper.Query(sql).Tables[0];

            return data;
        }

        /// <summary>
        /// 删除初始赠送
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>执行结果</returns>
        public string DelIniPresent(string id)
        {
            // Deletes by ID through USP_IniPresent_Del along with the current user and machine;
            // the result string follows the same two paths as AddAutograph.
            SqlParameter[] paras = {
                                       new SqlParameter("@ID",SqlDbType.VarChar,50),
                                       new SqlParameter("@Operator",SqlDbType.VarChar,50),
                                       new SqlParameter("@Computer",SqlDbType.VarChar,50)
                                   };
            paras[0].Value = id;
            paras[1].Value = CommonFunction.UserID;
            paras[2].Value = Environment.MachineName;
            
             if(CommonFunction.DataBaseConnectionType=="2")
                return DbHelper3.ExecuteScalar("USP_IniPresent_Del", paras);
            
            return DbHelper.RunProcedureDataSet("USP_IniPresent_Del", paras, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 建立一个初始赠送
        /// </summary>
        /// <param name="model">初始赠送业务规则Model</param>
        /// <returns>执行结果</returns>
        public DataSet Add(Member.MemberModel.IniPresent model)
        {
            // Builds one batch that inserts inside a transaction. On success it selects a row
            // holding '成功' and the new ID. On an error in the TRY block it selects ERROR_MESSAGE()
            // and rolls back. The caller therefore reads the outcome from the returned DataSet
            // rather than from an exception.
            var insertString = new StringBuilder();
            insertString.AppendLine(" BEGIN");
            insertString.AppendLine("BEGIN TRANSACTION;");
            insertString.AppendLine("BEGIN TRY ");

            insertString.AppendLine("	begin");
	        insertString.AppendLine("	declare @ID varchar(50),@IsMerge bit ");
            insertString.AppendLine("	begin");
            // If no SysSeting row has this key, the SELECT assigns nothing and @IsMerge stays
            // NULL; IsNull only covers an existing row whose Value is NULL, which then gives 0.
            insertString.AppendLine(" SELECT @IsMerge=IsNull([Value],0) FROM SysSeting WHERE KeyWord='MergeIniGivenMoneyAndPricipal'");
            // The new ID is the OrgID text followed by the result of fn_GetMaxNum6 for
            // 'IniPresent', so with OrgID 12 the ID starts with '12'. OrgID is also spliced in
            // unquoted as the function's second argument.
            insertString.AppendLine(" SET @ID='"+CommonFunction.OrgID.ToString()+"'+[dbo].[fn_GetMaxNum6]('IniPresent',"+CommonFunction.OrgID+")");
            insertString.AppendLine("--新增一条信息");
            insertString.AppendLine("INSERT INTO [IniPresent](");
            insertString.AppendLine("[ID],[MemberID],[GivenMoney],[PeriodOfValidity],[ComboID],[Proposer],[Status],[CardTypeCode]");
            insertString.AppendLine(",[IniIntegral],[InitiateMode],[StartDate],[EndDate],[MemberGroupID],[IntroCardNo],[Remark]");
            insertString.AppendLine(",[SaleMan],[Operator],[OperateTime],[BalanceGivenMoney],[IsMerge]");
            insertString.AppendLine(")VALUES(");
            insertString.AppendLine("@ID ,");
            // Every value goes through EscapeSql inside quotes, so a null property becomes the
            // empty literal '' rather than NULL.
            insertString.AppendLine("'" + EscapeSql(model.MemberID) + "','" + EscapeSql(model.GivenMoney) + "','" + EscapeSql(model.PeriodOfValidity) + "','" + EscapeSql(model.ComboID) + "','" + EscapeSql(model.Proposer) + "','" + EscapeSql(model.Status) + "'");
            insertString.AppendLine(",'" + EscapeSql(model.CardTypeCode.ToString()) + "'");
            // The quote that closes EndDate is the first character of the next line, so these two
            // lines must be edited together.
            insertString.AppendLine(",'" + EscapeSql(model.IniIntegral) + "','" + EscapeSql(model.InitiateMode) + "','" + EscapeSql(model.StartDate) + "','" + EscapeSql(model.EndDate));
            insertString.AppendLine("','" + EscapeSql(model.MemberGroupID) + "','" + EscapeSql(model.IntroCardNo) + "','" + EscapeSql(model.Remark)+"'");
            // A null BalanceGivenMoney writes the SQL keyword Null, the only field mapped that
            // way; @IsMerge carries the setting read above, which may be NULL.
            insertString.AppendLine(",'" + EscapeSql(model.SaleMan) + "','" + EscapeSql(model.Operator) + "','" + EscapeSql(model.OperateTime) + "'," + (model.BalanceGivenMoney == null ? "Null" : "'" + EscapeSql(model.BalanceGivenMoney) + "'") + ",@IsMerge)");
            insertString.AppendLine("end");
            // Runs only if the INSERT succeeded, because an error jumps to CATCH first; the row
            // has two columns, the success text and @ID.
            insertString.AppendLine("select '成功',@ID");
            insertString.AppendLine("	end");
            insertString.AppendLine("COMMIT;");
            insertString.AppendLine("END TRY");
            insertString.AppendLine("BEGIN CATCH");
            // The error text is selected before ROLLBACK, so the caller gets a single-column row
            // in place of the success row.
            insertString.AppendLine("SELECT ERROR_MESSAGE()");
            insertString.AppendLine("ROLLBACK;");
            insertString.AppendLine("END CATCH");
            insertString.AppendLine("END");

            var ds = new DataSet();
            // Connection type "2" hands the empty DataSet to DbHelper3.Query; otherwise
            // DbHelper.Query supplies a new one.
            if(CommonFunction.DataBaseConnectionType == "2") DbHelper3.Query(insertString.ToString(), ds); else ds = DbHelper.Query(insertString.ToString());

            return ds;
        }

        /// <summary>
        /// 获取某个会员将赠送的金额数
        /// </summary>
        /// <param name="memberID">会员ID</param>
        /// <returns>将赠送的金额数</returns>
        public DataTable GetIniGinvenMonye(int memberID)
        {
            // Passes the member ID to USP_IniPresent_GetGivenMoney and keeps only the first result
            // table.
            SqlParameter[] paras = {
                                       new SqlParameter("@MemberID",SqlDbType.Int)
                                   };
            paras[0].Value = memberID;

            var data = new DataTable();

            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.RunProcedure("USP_IniPresent_GetGivenMoney", paras, data);
            else
                data = DbHelper.RunProcedureDataSet("USP_IniPresent_GetGivenMoney", paras, "DT1").Tables[0];

            return data;
        }

        /// <summary>
        /// 保存一个初始赠送规则中的消费项
        /// </summary>
        /// <param name="consumeItem">消费项</param>
        public void AddConsumeItem(DataTable consumeItem)
        {
            var insertString = new StringBuilder();
            // Each row must have UseType2, UseType1, ConsumeItem and IniPresent columns, or the
            // DataRow indexer throws ArgumentException. DBNull in either UseType column becomes
            // the SQL Null keyword; other values are trimmed and have their quotes doubled.
            // ConsumeItem and IniPresent are always quoted, so DBNull there becomes ''. An empty
            // table still produces an empty batch that is executed.
            foreach (DataRow dr in consumeItem.Rows)
            {
                insertString.AppendLine("Insert into IniPresentUseType(UseType2,UseType1,ConsumeItem,IniPresent) ");
                insertString.AppendLine("values(" + (Convert.IsDBNull(dr["UseType2"]) ? "Null" : "'" + dr["UseType2"].ToString().Trim().Replace("'", "''") + "'") + ","
                                                 + (Convert.IsDBNull(dr["UseType1"]) ? "Null" : "'" + dr["UseType1"].ToString().Trim().Replace("'", "''") + "'") + ",'"
                                                 + dr["ConsumeItem"].ToString().Trim().Replace("'", "''") + "','" + dr["IniPresent"].ToString().Trim().Replace("'", "''") + "')");
            }

            // All rows go in one batch; on the non-"2" path it runs through DbHelper.ExecuteSql.
            if(CommonFunction.DataBaseConnectionType == "2") DbHelper3.ExecuteNonQuery(insertString.ToString()); else DbHelper.ExecuteSql(insertString.ToString());
        }

        /// <summary>
        /// Object form of the escaper: the value's ToString() has its quotes doubled, so A'B
        /// becomes A''B; null returns null, which concatenation renders as nothing between the
        /// quotes.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
