/*
 * Runs caller-supplied SQL and returns the rows as a DataTable: DbHelper3 fills it when
 * DataBaseConnectionType is "2", otherwise DbHelper's first table is returned.
 */
using System.Data.SqlClient;
using Member.Common;
using System.Data;

namespace Member.MemberDAL
{
    public class ChinaCity
    {
        public DataTable GetList(string sql)
        {
            DataTable tb = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, tb);
            else
            tb = DbHelper.Query(sql).Tables[0];
            return tb;
        }
    }
}
