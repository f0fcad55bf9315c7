/*
 * Serves group-price applications: one method runs caller-supplied SQL and returns the DataSet,
 * and the other approves a bill through USP_CardConsumeTemporary_Approve. Each call goes to
 * DbHelper3 or DbHelper according to CommonFunction.DataBaseConnectionType.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:GroupPrice
	/// </summary>
	public class GroupPrice
	{
        public DataSet GetGroupPriceApplyList(string sql)
        {
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql, ds);
            }
            else ds = DbHelper.Query(sql);

            return ds;

        }

        public string GroupPriceApprove(string billNo, int approvalState)
        {
            SqlParameter[] parameters =
                {
					new SqlParameter("BillNo", SqlDbType.NVarChar,50),
                    new SqlParameter("ApprovalState", SqlDbType.Int),
                    new SqlParameter("ApprovalMan", SqlDbType.VarChar, 50),
                    new SqlParameter("Computer", SqlDbType.VarChar, 50)

					};

            parameters[0].Value = billNo;
            parameters[1].Value = approvalState;
            // The approver is the logged-in CommonFunction.UserID and the computer is the local
            // machine name, not values supplied by the caller.
            parameters[2].Value = CommonFunction.UserID;
            parameters[3].Value = Environment.MachineName;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteScalar("USP_CardConsumeTemporary_Approve", parameters);
            }
            else
            {
                // This branch returns the first cell of the first table's first row, trimmed,
                // while the DbHelper3 branch returns the ExecuteScalar string as given.
                return DbHelper.RunProcedureDataSet("USP_CardConsumeTemporary_Approve", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();
            }

        }

    }
}
