/*
 * Runs reception queries and commands. Three methods execute caller-built SQL text, and one calls
 * a cancel procedure. DbHelper3 is used when CommonFunction.DataBaseConnectionType is "2", and
 * DbHelper otherwise. The query methods return the first result table; AddReception and
 * CancelReception return one result value as a string.
 */
namespace Member.MemberDAL
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using Member.Common;

    /// <summary>
    /// 领用
    /// </summary>
    public class Reception
    {
        /// <summary>
        /// 增加领用
        /// </summary>
        /// <param name="Sql">Sql</param>
        public string AddReception(string Sql)
        {
            // The SQL runs as passed and its single value is returned. On the DbHelper path
            // ToString() is called on that value and the result trimmed, so the scalar must not be
            // null.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteScalar(Sql);
            }

            return DbHelper.ExecuteScalar(Sql).ToString().Trim();
        }

        /// <summary>
        /// 根据卡号获取领用卡
        /// </summary>
        /// <param name="Sql">获取领用卡SQL</param>
        /// <returns>领用卡列表</returns>
        public DataTable GetReceptionByCardNo(StringBuilder Sql)
        {
            // Runs the builder's current text as it stands; no card-number filter is added here,
            // so the SQL must already carry it.
            var data = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(Sql.ToString(), data);
            }
            else
            {
                data = DbHelper.Query(Sql.ToString()).Tables[0];
            }

            return data;
        }

        /// <summary>
        /// 根据获取领用卡
        /// </summary>
        /// <param name="sql">获取领用卡SQL</param>
        /// <returns>领用卡列表</returns>
        public DataTable GetReception(StringBuilder sql)
        {
            // Behaves the same as GetReceptionByCardNo: the builder's text runs and the first
            // table is returned.
            var data = new DataTable();

            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.Query(sql.ToString(),data);
            else
                data = DbHelper.Query(sql.ToString()).Tables[0];

            return data;
        }

        /// <summary>
        /// 取消领用
        /// </summary>
        /// <param name="id">启用设置ID</param>
        /// <returns>执行结果</returns>
        public string CancelReception(string id)
        {
            // Cancels through USP_Reception_Cancel with the ID, the current user and the machine
            // name. On the DbHelper path the outcome is the trimmed first cell, which needs at
            // least one returned row.
            SqlParameter[] paras = {
                                       new SqlParameter("@ID",SqlDbType.VarChar,50),
                                       new SqlParameter("@Operator",SqlDbType.VarChar,50),
                                       new SqlParameter("@Computer",SqlDbType.VarChar,50)
                                   };
            paras[0].Value = id;
            paras[1].Value = CommonFunction.UserID;
            paras[2].Value = Environment.MachineName;
            
             if(CommonFunction.DataBaseConnectionType=="2")
                return DbHelper3.ExecuteScalar("USP_Reception_Cancel", paras);

            return DbHelper.RunProcedureDataSet("USP_Reception_Cancel", paras, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }
    }
}
