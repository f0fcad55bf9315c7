/*
 * Reads discount activities and their prices for the current organization through stored
 * procedures, and runs caller-built SQL that adds or updates an activity, returning its first
 * result cell as text. Every method branches on CommonFunction.DataBaseConnectionType: "2" goes
 * through DbHelper3, and any other value goes through DbHelper.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using Member.Common;

namespace Member.MemberDAL
{
    public class DiscountActivity
    {
        public DataTable GetDiscountActivityList()
        {
            DataTable dt;
            SqlParameter[] Parameters ={
							new SqlParameter("@OID",SqlDbType.Int)
							                 };
            Parameters[0].Value = CommonFunction.OrgID;
            dt = new DataTable();
            // With type "2", DbHelper3 fills the DataTable created above; otherwise dt is replaced
            // by the first table of the returned DataSet.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_DiscountActivity_GetList", Parameters, dt);
            else
                dt = DbHelper.RunProcedureDataSet("USP_DiscountActivity_GetList", Parameters, "dt1").Tables[0];
            return dt;
        }

        public DataTable GetDiscountActivityPrice(string id)
        {
            DataTable dt;
            SqlParameter[] Parameters ={
                                      new SqlParameter("@OID",SqlDbType.Int),
                                       new SqlParameter("@DiscountActivityID",SqlDbType.VarChar,50)   
							                 };
            Parameters[0].Value = CommonFunction.OrgID;
            Parameters[1].Value = id;
            dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_DiscountActivityPrice_GetList", Parameters, dt);
            else
                dt = DbHelper.RunProcedureDataSet("USP_DiscountActivityPrice_GetList", Parameters, "dt1").Tables[0];
            return dt;
        }

        /// <summary>
        /// The statement runs exactly as given. On the DbHelper path the first cell of the first
        /// row is returned trimmed, and an empty result makes the Rows[0] lookup throw.
        /// UpdateDiscountActivity below has the same body.
        /// </summary>
        public string AddDiscountActivity(string sql)
        {
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sql);
            else
                return DbHelper.Query(sql).Tables[0].Rows[0][0].ToString().Trim();
        }

        public string UpdateDiscountActivity(string sql)
        {
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sql);
            else
                return DbHelper.Query(sql).Tables[0].Rows[0][0].ToString().Trim();
        }
    }
}
