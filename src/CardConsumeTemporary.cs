/*
 * Wraps three database calls for temporary card-consumption records: two run caller-built SQL text
 * and return a table or data set, and one cancels a record by ID through a stored procedure. Each
 * call checks CommonFunction.DataBaseConnectionType, sending "2" to DbHelper3 and any other value
 * to DbHelper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;

namespace Member.MemberDAL
{
    public class CardConsumeTemporary
    {
        public DataTable GetCardConsumeTemporaryList(string sql)
        {
            DataTable dt = new DataTable();

            // Under DbHelper3 the new table is handed to Query and that same instance is returned;
            // otherwise it is replaced by the first table of the returned set.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, dt);
            else
                dt = DbHelper.Query(sql).Tables[0];

            return dt;
        }

        public DataSet GetCardConsumeTemporaryDetailList(string sql)
        {
            DataSet ds = new DataSet();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);

            return ds;
        }

        public string CancelCardConsumteTemporary(int id)
        {
            SqlParameter[] spNames ={
new SqlParameter("@ID",SqlDbType.Int),
new SqlParameter("@Operator",SqlDbType.VarChar,50),
new SqlParameter("@Computer",SqlDbType.VarChar,50)
};

            spNames[0].Value = id;
            spNames[1].Value = CommonFunction.UserID;
            spNames[2].Value = Environment.MachineName;

            // The DbHelper branch reads row 0, column 0 of the first table and trims it, so an
            // empty result set throws IndexOutOfRangeException.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("USP_CardConsumeTemporary_Cancel", spNames);
            else
                return DbHelper.RunProcedureDataSet("USP_CardConsumeTemporary_Cancel", spNames, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }
    }
}
