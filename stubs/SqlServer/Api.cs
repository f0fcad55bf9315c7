// Stand-in for SQL Server (not the real product): the types shared by the TDS front end and the T-SQL engine.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>SQL Server data types as the stand-in reports and receives them.</summary>
    public enum SqlKind { Int, BigInt, Bit, Decimal, Float, DateTime, NVarChar, VarBinary }

    /// <summary>A column, parameter or variable type. Length is in characters (or bytes), -1 for max.</summary>
    public sealed class SqlType
    {
        public SqlKind Kind;
        public int Length;
        public byte Precision;
        public byte Scale;

        public SqlType(SqlKind kind, int length = 0, byte precision = 0, byte scale = 0)
        {
            Kind = kind; Length = length; Precision = precision; Scale = scale;
        }

        public override string ToString()
        {
            return Kind + "(" + Length + "," + Precision + "," + Scale + ")";
        }
    }

    /// <summary>A column of a result set. Values in rows are null (NULL) or the CLR type of the kind:
    /// Int int, BigInt long, Bit bool, Decimal decimal, Float double, DateTime DateTime, NVarChar string, VarBinary byte[].</summary>
    public sealed class ResultColumn
    {
        public string Name;
        public SqlType Type;
        /// <summary>Table and column the value comes from, when it is a plain column (browse information).</summary>
        public string BaseTable;
        public string BaseColumn;
        public bool IsKey;
        public bool IsIdentity;
    }

    /// <summary>A parameter of an RPC request. Name includes the '@'; empty when positional.</summary>
    public sealed class RpcParameter
    {
        public string Name;
        public SqlType Type;
        public object Value;
        public bool IsOutput;
    }

    /// <summary>Receives what a request produces, in order.</summary>
    public interface IResultSink
    {
        /// <summary>A result set; browseInfo asks for TABNAME/COLINFO after the column metadata (SET NO_BROWSETABLE ON).</summary>
        void ResultSet(IReadOnlyList<ResultColumn> columns, IReadOnlyList<object[]> rows, bool browseInfo);
        /// <summary>Rows affected by an INSERT, UPDATE or DELETE (only sent while NOCOUNT is off).</summary>
        void RowsAffected(long count);
        void ReturnStatus(int status);
        /// <summary>An output parameter's final value (RETURNVALUE token).</summary>
        void ReturnValue(string name, SqlType type, object value);
    }

    /// <summary>A T-SQL error that reaches the client as an ERROR token.</summary>
    public sealed class SqlErrorException : Exception
    {
        public int Number;
        public byte Class;
        public byte State;
        public int LineNumber;
        public string ProcName;

        public SqlErrorException(string message, int number = 50000, byte errorClass = 16, int lineNumber = 1, string procName = "")
            : base(message)
        {
            Number = number; Class = errorClass; State = 1; LineNumber = lineNumber; ProcName = procName ?? "";
        }
    }

    /// <summary>One client connection's view of the database.</summary>
    public interface ISqlSession : IDisposable
    {
        /// <summary>Runs a SQL batch. Throws SqlErrorException at the first error not caught by TRY/CATCH; what was sent before stays sent.</summary>
        void ExecuteBatch(string sql, IResultSink sink);
        /// <summary>Runs a stored procedure call (procName may be sp_executesql: parameters then are statement, declarations, values).</summary>
        void ExecuteRpc(string procName, IReadOnlyList<RpcParameter> parameters, IResultSink sink);
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        /// <summary>Connection reset (pooling): rolls back an open transaction and clears session state.</summary>
        void Reset();
    }
}
