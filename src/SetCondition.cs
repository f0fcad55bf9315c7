/*
 * Runs SQL text supplied by the caller, unchanged, to fetch data for setting query conditions.
 * Three methods return the first result table and one returns the whole DataSet. Each uses the
 * same branch: DbHelper3 fills the object passed in when CommonFunction.DataBaseConnectionType is
 * "2", and DbHelper returns one otherwise.
 */
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 查询条件设置
    /// </summary>
    public class SetCondition
    {
        /// <summary>
        /// 获取条件列
        /// </summary>
        public DataTable GetConditionColumns(string sql)
        {
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql, dt);
            }
            else
            {
                dt = DbHelper.Query(sql).Tables[0];
            }

            return dt;
        }
        /// <summary>
        /// 检查sql语句是否正确
        /// </summary>
        public DataTable CheckSql(string sql)
        {
            // The check consists only of running the statement, and the method returns its first
            // result table.
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql, dt);
            }
            else
            {
                dt = DbHelper.Query(sql).Tables[0];

            }
            
            return dt;
        }

        /// <summary>
        /// 获取会员的分组列
        /// </summary>
        public DataTable GetMemberGroup(string sql)
        {
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql, dt);
            }
            else
            {
                dt = DbHelper.Query(sql).Tables[0]; 
            }
            return dt;
        }

        /// <summary>
        /// 获取表单初始化数据
        /// </summary>
        public DataSet GetFrmConditionIniData(string sql)
        {
            
            // Returns every result set, for a batch that loads several lists at once.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql, ds);
            }
            else
            {
                ds = DbHelper.Query(sql);
 
            }
            return ds;
        }
    }
}
