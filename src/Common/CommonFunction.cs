/*
 * Holds process-wide session settings that callers fill in after login and that the data helpers
 * read on each call, plus two small helpers built on them. The fields are static and mutable, so
 * changing ConnectionString or OrgID affects every later call in the process.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Member.Common
{
    /// <summary>
    /// 公共信息:登录后由调用方设置,数据访问层读取
    /// </summary>
    public static class CommonFunction
    {
        /// <summary>
        /// 数据库连接字符串(DbHelper、DbHelper3)
        /// </summary>
        public static string ConnectionString = "";
        /// <summary>
        /// 第二个CRM数据库的连接字符串(DbHelper2)
        /// </summary>
        public static string ConnectionString2 = "";
        /// <summary>
        /// 数据库访问方式:"2" 用 DbHelper3,其它用 DbHelper
        /// </summary>
        public static string DataBaseConnectionType = "1";
        /// <summary>
        /// 当前分店编号
        /// </summary>
        public static int OrgID;
        public static string UserID = "";
        public static string UserName = "";
        public static string UserGroup = "";
        /// <summary>
        /// 公司性质,如 "汽车4S店"
        /// </summary>
        public static string CompanyNature = "";
        /// <summary>
        /// 可操作所有分店
        /// </summary>
        public static bool OperateAllShops;
        /// <summary>
        /// 客户资料公开方式
        /// </summary>
        public static int CustomerInfoPublicity;

        /// <summary>
        /// 是否显示所有分店的数据
        /// </summary>
        public static bool IsShowAllOIDdata()
        {
            // String == is an exact, case-sensitive comparison, so when OperateAllShops is false
            // only that precise group name grants the all-shops view.
            return OperateAllShops || UserGroup == "超级管理员";
        }

        /// <summary>
        /// 写系统日志
        /// </summary>
        public static void WriteLog(string info, string module)
        {
            // Opens its own connection from ConnectionString, so it throws if that is still empty.
            // The time comes from the server's getdate(), not the client clock.
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand("Insert Into SysLog(Infomation,OperateModule,OperateMan,OperateTime) values(@Infomation,@OperateModule,@OperateMan,getdate())", connection))
            {
                // A null info or module is sent as DBNull instead of a null Value, which SqlClient
                // treats as a missing parameter.
                cmd.Parameters.Add("@Infomation", SqlDbType.NVarChar, 4000).Value = (object)info ?? DBNull.Value;
                cmd.Parameters.Add("@OperateModule", SqlDbType.NVarChar, 50).Value = (object)module ?? DBNull.Value;
                // Machine PC01 with UserName admin gives PC01:admin.
                cmd.Parameters.Add("@OperateMan", SqlDbType.NVarChar, 100).Value = Environment.MachineName + ":" + UserName;
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
