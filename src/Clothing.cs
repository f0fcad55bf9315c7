/*
 * Runs an SQL query built by the caller for clothing base data, sending it through DbHelper3 or
 * DbHelper depending on the connection type, and returns the filled DataSet.
 */
using System.Data;
using Member.MemberModel;
using Member.Common;
using System.Data.SqlClient;

namespace Member.MemberDAL
{
    public class Clothing
    {
        /// <summary>
        /// 获取洗护衣物基础资料
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetClothingBaseInfo(string sql)
        {
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }
    }
}
