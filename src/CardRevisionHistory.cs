/*
 * Fetches card revision history through one stored procedure, handing a caller-built filter string
 * over as its @Where parameter.
 */
using System.Data;
using System.Data.SqlClient;
using Member.Common;
namespace Member.MemberDAL
{
    public class CardRevisionHistory
    {
        public DataTable GetCardRevisionHistoryList(string whereString)
        {
            SqlParameter[] parameters =
            {
				new SqlParameter("@Where", SqlDbType.VarChar, 1000)
                                        };
            parameters[0].Value = whereString;
            DataTable dt = new DataTable();
            // Type "2" fills dt in place; otherwise the first table of the returned DataSet
            // replaces it.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_CardRevisionHistory_GetList", parameters, dt);
            else
                dt = DbHelper.RunProcedureDataSet("USP_CardRevisionHistory_GetList", parameters, "Dt1").Tables[0];
            return dt;
        }
    }
}
