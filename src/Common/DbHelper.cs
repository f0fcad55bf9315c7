/*
 * Runs SQL text and stored procedures against the database named by
 * CommonFunction.ConnectionString. Every method opens and disposes a fresh connection, so no
 * connection is shared between calls. Procedure calls go through BuildQueryCommand, which turns
 * null inputs into DBNull. RunProcedure adds BuildIntCommand's ReturnValue parameter to read the
 * procedure's RETURN value. DbHelper2 and DbHelper3 reuse these methods and builders.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Member.Common
{
    /// <summary>
    /// 数据访问基础类(SqlClient),每次调用打开并关闭自己的连接
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 执行SQL语句,返回影响的记录数
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            return ExecuteSql(SQLString, CommonFunction.ConnectionString);
        }

        /// <summary>
        /// Takes the connection string explicitly so DbHelper2 can reach its second database
        /// through the same code.
        /// </summary>
        internal static int ExecuteSql(string SQLString, string connectionString)
        {
            // Null, empty or whitespace SQL returns 0 without opening a connection.
            if (string.IsNullOrWhiteSpace(SQLString))
                return 0;
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询,返回第一行第一列(无记录或为空时返回 null)
        /// </summary>
        public static object ExecuteScalar(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                connection.Open();
                object obj = cmd.ExecuteScalar();
                // SqlCommand.ExecuteScalar gives null when there is no row and DBNull when the
                // first column is NULL; both come back as null here.
                return obj == DBNull.Value ? null : obj;
            }
        }

        /// <summary>
        /// 执行查询语句,返回DataSet(每个结果集一个表)
        /// </summary>
        public static DataSet Query(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            using (SqlDataAdapter command = new SqlDataAdapter(SQLString, connection))
            {
                DataSet ds = new DataSet();
                // Fill opens and closes the connection itself, and names the result sets ds, ds1,
                // ds2 in order.
                command.Fill(ds, "ds");
                return ds;
            }
        }

        /// <summary>
        /// 执行存储过程,返回存储过程的返回值
        /// </summary>
        public static int RunProcedure(string storedProcName, IDataParameter[] parameters, out int rowsAffected)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            {
                connection.Open();
                SqlCommand command = BuildIntCommand(connection, storedProcName, parameters);
                rowsAffected = command.ExecuteNonQuery();
                // Readable only after ExecuteNonQuery, and only under the exact name
                // BuildIntCommand gives it. rowsAffected is -1 when the procedure reports no
                // counts, for example under SET NOCOUNT ON.
                int result = (int)command.Parameters["ReturnValue"].Value;
                // Detaches the caller's SqlParameter objects: a parameter can belong to only one
                // command's collection, so reusing the array would otherwise throw.
                command.Parameters.Clear();
                return result;
            }
        }

        /// <summary>
        /// 执行存储过程,返回存储过程的返回值
        /// </summary>
        public static int RunProcedure(string storedProcName, IDataParameter[] parameters, int rowsAffected)
        {
            // rowsAffected is passed by value, so the count lands in this method's own copy and
            // the caller receives only the return value.
            return RunProcedure(storedProcName, parameters, out rowsAffected);
        }

        /// <summary>
        /// 执行存储过程,返回DataSet(每个结果集一个表)
        /// </summary>
        public static DataSet RunProcedureDataSet(string storedProcName, IDataParameter[] parameters, string tableName)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            {
                DataSet dataSet = new DataSet();
                connection.Open();
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = BuildQueryCommand(connection, storedProcName, parameters);
                // The first result set goes into tableName and later ones into tableName1,
                // tableName2 and so on.
                sqlDA.Fill(dataSet, tableName);
                sqlDA.SelectCommand.Parameters.Clear();
                return dataSet;
            }
        }

        /// <summary>
        /// 执行存储过程,返回DataSet(同 RunProcedureDataSet)
        /// </summary>
        public static DataSet RunProcedureDaSet(string storedProcName, IDataParameter[] parameters, string tableName)
        {
            return RunProcedureDataSet(storedProcName, parameters, tableName);
        }

        /// <summary>
        /// 执行无参数的存储过程,返回DataSet
        /// </summary>
        public static DataSet GetDatatable(string storedProcName)
        {
            return RunProcedureDataSet(storedProcName, null, "ds");
        }

        /// <summary>
        /// 把DataSet第一个表的修改按查询语句写回数据库
        /// </summary>
        public static void Updata(DataSet ds, string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter(SQLString, connection))
            using (SqlCommandBuilder builder = new SqlCommandBuilder(adapter))
            {
                // SqlCommandBuilder derives INSERT, UPDATE and DELETE from SQLString, which needs
                // a key column for updates and deletes. Only rows marked Added, Modified or
                // Deleted are sent, and rows that succeed are accepted afterwards.
                adapter.Update(ds.Tables[0]);
            }
        }

        /// <summary>
        /// 构建存储过程命令;空值("System.Byte[]" 也表示空)作为 DBNull 传送
        /// </summary>
        internal static SqlCommand BuildQueryCommand(SqlConnection connection, string storedProcName, IDataParameter[] parameters)
        {
            SqlCommand command = new SqlCommand(storedProcName, connection);
            command.CommandType = CommandType.StoredProcedure;
            if (parameters != null)
            {
                foreach (SqlParameter parameter in parameters)
                {
                    // Output and ReturnValue parameters are left alone. The literal check compares
                    // strings, so it matches only a Value that is that exact text, not a real byte
                    // array. The caller's parameter objects are changed in place.
                    if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) &&
                        (parameter.Value == null || "System.Byte[]".Equals(parameter.Value)))
                    {
                        parameter.Value = DBNull.Value;
                    }
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        internal static SqlCommand BuildIntCommand(SqlConnection connection, string storedProcName, IDataParameter[] parameters)
        {
            SqlCommand command = BuildQueryCommand(connection, storedProcName, parameters);
            // Named without @ and read back by that exact name in RunProcedure.
            command.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));
            return command;
        }
    }
}
