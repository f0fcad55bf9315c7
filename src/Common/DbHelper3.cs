/*
 * Offers a second set of entry points to the same CommonFunction.ConnectionString database. Some
 * methods forward to DbHelper; others open their own per-call connections but still build
 * procedure commands with DbHelper.BuildQueryCommand. The scalar methods differ in what they
 * return: ExecuteScalar2 gives the raw value, the ExecuteScalar overloads give its text, and
 * Exists turns it into a yes or no. Only ExecuteReader keeps a connection open after returning.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Member.Common
{
    /// <summary>
    /// 数据访问类(SqlClient),DataBaseConnectionType 为 "2" 时使用
    /// </summary>
    public static class DbHelper3
    {
        /// <summary>
        /// 执行SQL语句,返回影响的记录数
        /// </summary>
        public static int ExecuteNonQuery(string sql)
        {
            // Forwards to DbHelper.ExecuteSql, so blank SQL returns 0 without touching the
            // database.
            return DbHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 执行存储过程,返回影响的记录数
        /// </summary>
        public static int ExecuteNonQuery(string procName, SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            {
                connection.Open();
                // No ReturnValue parameter is added, so the result is the affected-row count, not
                // the procedure's RETURN value.
                SqlCommand command = DbHelper.BuildQueryCommand(connection, procName, parameters);
                int rows = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return rows;
            }
        }

        /// <summary>
        /// 执行SQL语句,返回第一行第一列的文本(无记录时返回 null)
        /// </summary>
        public static string ExecuteScalar(string sql)
        {
            object obj = ExecuteScalar2(sql);
            // Uses the value's ToString, so numbers and dates follow the current culture's
            // formatting.
            return obj == null ? null : obj.ToString();
        }

        /// <summary>
        /// 执行存储过程,返回第一行第一列的文本(无记录时返回 null)
        /// </summary>
        public static string ExecuteScalar(string procName, SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            {
                connection.Open();
                SqlCommand command = DbHelper.BuildQueryCommand(connection, procName, parameters);
                object obj = command.ExecuteScalar();
                command.Parameters.Clear();
                // Calls SqlCommand.ExecuteScalar directly, so it converts DBNull itself.
                return obj == null || obj == DBNull.Value ? null : obj.ToString();
            }
        }

        /// <summary>
        /// 执行SQL语句,返回第一行第一列(无记录或为空时返回 null)
        /// </summary>
        public static object ExecuteScalar2(string sql)
        {
            return DbHelper.ExecuteScalar(sql);
        }

        /// <summary>
        /// 执行查询,返回的 SqlDataReader 关闭时同时关闭连接
        /// </summary>
        public static SqlDataReader ExecuteReader(string sql)
        {
            SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString);
            SqlCommand cmd = new SqlCommand(sql, connection);
            try
            {
                connection.Open();
                // CloseConnection ties the connection to the reader, so the caller must close or
                // dispose the reader. If opening or executing fails, the catch closes the
                // connection and rethrows.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Close();
                throw;
            }
        }

        /// <summary>
        /// 查询是否有记录(第一行第一列不为空且不为 0)
        /// </summary>
        public static bool Exists(string sql)
        {
            object obj = ExecuteScalar2(sql);
            if (obj == null)
                return false;
            // Integer and decimal results count as found only when non-zero: COUNT(*) of 0 gives
            // false, and 3 gives true. Any other non-null type, such as a string or a double,
            // counts as found.
            if (obj is int || obj is long || obj is decimal || obj is short || obj is byte)
                return Convert.ToDecimal(obj) != 0;
            return true;
        }

        /// <summary>
        /// 执行查询,填充DataSet(每个结果集一个表)
        /// </summary>
        public static void Query(string sql, DataSet ds)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter(sql, connection))
            {
                // Tables are named Table, Table1 and so on, and rows are added to any table of
                // that name already in ds.
                adapter.Fill(ds);
            }
        }

        /// <summary>
        /// 执行查询,用第一个结果集填充DataTable
        /// </summary>
        public static void Query(string sql, DataTable dt)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter(sql, connection))
            {
                // Only the first result set is loaded, added to whatever dt already holds.
                adapter.Fill(dt);
            }
        }

        /// <summary>
        /// 执行存储过程,返回存储过程的返回值
        /// </summary>
        public static int RunProcedure(string procName, SqlParameter[] parameters)
        {
            int rowsAffected;
            return DbHelper.RunProcedure(procName, parameters, out rowsAffected);
        }

        /// <summary>
        /// 执行存储过程,填充DataSet(每个结果集一个表)
        /// </summary>
        public static void RunProcedure(string procName, SqlParameter[] parameters, DataSet ds)
        {
            FillProcedure(procName, parameters, adapter => adapter.Fill(ds));
        }

        /// <summary>
        /// 执行存储过程,用第一个结果集填充DataTable
        /// </summary>
        public static void RunProcedure(string procName, SqlParameter[] parameters, DataTable dt)
        {
            FillProcedure(procName, parameters, adapter => adapter.Fill(dt));
        }

        /// <summary>
        /// Shared body of the two filling overloads; the delegate picks the target and its row
        /// count is ignored. The connection is opened here, so Fill leaves it open and the using
        /// block closes it.
        /// </summary>
        static void FillProcedure(string procName, SqlParameter[] parameters, Func<SqlDataAdapter, int> fill)
        {
            using (SqlConnection connection = new SqlConnection(CommonFunction.ConnectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter())
            {
                connection.Open();
                adapter.SelectCommand = DbHelper.BuildQueryCommand(connection, procName, parameters);
                fill(adapter);
                adapter.SelectCommand.Parameters.Clear();
            }
        }

        /// <summary>
        /// 把DataSet第一个表的修改按查询语句写回数据库
        /// </summary>
        public static void UpdateTable(string sql, DataSet ds)
        {
            // The argument order is swapped relative to DbHelper.Updata.
            DbHelper.Updata(ds, sql);
        }
    }
}
