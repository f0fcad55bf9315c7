/*
 * Thin query wrappers that run caller-built SQL through DbHelper3 or DbHelper, depending on
 * CommonFunction.DataBaseConnectionType.
 */
using Member.Common;
using System.Data;

namespace Member.MemberDAL
{
    public class ucSAForeground
    {
        //返回数据表
        public DataSet DataSel(string sqlString)
        {
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlString, ds);
            else ds = DbHelper.Query(sqlString);
            return ds;
        }

        //根据会员卡ID进行查询
        public string CardNoSelByCode(string sqlString)
        {
            // Returns the first column of the first row as text, or an empty string when no row
            // comes back. A DBNull cell also yields an empty string.
            string rslt = string.Empty;
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlString, dt);
            else dt = DbHelper.Query(sqlString).Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                rslt = dt.Rows[0][0].ToString();
            }

            return rslt;
        }


        //根据卡号返回会员卡编号
        public string MemberIDSelByCode(string sqlString)
        {
            // Same single-cell lookup as CardNoSelByCode: an empty result gives an empty string.
            string rslt = string.Empty;
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlString, dt);
            else dt = DbHelper.Query(sqlString).Tables[0];
            if (dt != null && dt.Rows.Count > 0) rslt = dt.Rows[0][0].ToString();
            return rslt;
        }
    }
}
