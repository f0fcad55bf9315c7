/*
 * Sends SQL text to the second database named by CommonFunction.ConnectionString2, using
 * DbHelper's shared execution code; blank SQL returns 0.
 */
namespace Member.Common
{
    /// <summary>
    /// 第二个CRM数据库的访问类(连接字符串 CommonFunction.ConnectionString2)
    /// </summary>
    public static class DbHelper2
    {
        /// <summary>
        /// 执行SQL语句,返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            return DbHelper.ExecuteSql(SQLString, CommonFunction.ConnectionString2);
        }
    }
}
