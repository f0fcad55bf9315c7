using System;
using System.Data;
using System.IO;
using System.Linq;
using Member.Common;
using SqlServerStandIn;
using Xunit;

namespace Member.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in in-process with the db/ scripts and sets CommonFunction as a caller does after login.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        readonly TdsServer server;

        public DatabaseFixture()
        {
            var engine = new Engine();
            string db = Path.Combine(AppContext.BaseDirectory, "db");
            var scripts = new[] { "tables.sql", "functions.sql", "views.sql" }.Select(f => Path.Combine(db, f))
                .Concat(Directory.Exists(Path.Combine(db, "procedures")) ? Directory.GetFiles(Path.Combine(db, "procedures"), "*.sql").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>())
                .Concat(new[] { Path.Combine(db, "data.sql") });
            foreach (string script in scripts.Where(File.Exists))
                engine.LoadScript(File.ReadAllText(script));
            server = new TdsServer(engine.OpenSession, 0);
            server.Start();
            CommonFunction.ConnectionString = "Server=127.0.0.1," + server.Port + ";Database=Member;User Id=sa;Password=sa;Encrypt=False";
            CommonFunction.ConnectionString2 = CommonFunction.ConnectionString;
            Login("1");
        }

        /// <summary>The values a caller sets after login; connectionType "2" takes the DbHelper3 path.</summary>
        public static void Login(string connectionType)
        {
            CommonFunction.DataBaseConnectionType = connectionType;
            CommonFunction.OrgID = 1;
            CommonFunction.UserID = "admin";
            CommonFunction.UserName = "管理员";
            CommonFunction.UserGroup = "店长";
            CommonFunction.CompanyNature = "汽车4S店";
            CommonFunction.OperateAllShops = false;
            CommonFunction.CustomerInfoPublicity = 0;
        }

        /// <summary>Runs SQL against the database directly, to make test data and to check what a job changed.</summary>
        public static DataTable Sql(string sql)
        {
            return DbHelper.Query(sql).Tables[0];
        }

        public static int Exec(string sql)
        {
            return DbHelper.ExecuteSql(sql);
        }

        public static object Scalar(string sql)
        {
            return DbHelper.ExecuteScalar(sql);
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
