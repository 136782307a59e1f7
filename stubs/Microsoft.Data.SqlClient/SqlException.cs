// Stand-in for Microsoft.Data.SqlClient's SqlException: what a failing command or connection
// throws through these stand-ins. It wraps the PostgreSQL error (NpgsqlException/PostgresException)
// and gives it the SQL Server error number that the code tests (Number), mapped from PostgreSQL's
// SQLSTATE.
using System.Data.Common;
using System.Net.Sockets;
using Npgsql;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlException : DbException
    {
        // SQLSTATE -> SQL Server error number of the same failure
        private static readonly Dictionary<string, int> Numbers = new()
        {
            ["42P01"] = 208,    // undefined table: invalid object name
            ["42703"] = 207,    // undefined column: invalid column name
            ["42883"] = 4121,   // undefined function: cannot find the user-defined function
            ["42601"] = 102,    // syntax error: incorrect syntax
            ["42P07"] = 2714,   // duplicate table: object already exists
            ["42723"] = 2714,   // duplicate function
            ["42501"] = 229,    // insufficient privilege: permission denied
            ["23505"] = 2627,   // unique violation
            ["23503"] = 547,    // foreign key violation: conflicted with a constraint
            ["23514"] = 547,    // check violation
            ["23502"] = 515,    // not null violation: cannot insert NULL
            ["22001"] = 8152,   // string data right truncation
            ["22003"] = 8115,   // numeric value out of range: arithmetic overflow
            ["22012"] = 8134,   // division by zero
            ["22P02"] = 245,    // invalid text representation: conversion failed
            ["22007"] = 241,    // invalid datetime format: conversion failed
            ["22008"] = 242,    // datetime field overflow: out-of-range value
            ["40P01"] = 1205,   // deadlock detected
            ["57014"] = -2,     // query canceled (statement timeout): timeout expired
            ["28P01"] = 18456,  // invalid password: login failed
            ["28000"] = 18456,  // invalid authorization
            ["3D000"] = 4060,   // invalid catalog name: cannot open database
            ["P0001"] = 50000,  // raise exception: RAISERROR's user message
        };

        private readonly string _sqlState;

        private SqlException(string message, int number, string sqlState, Exception innerException)
            : base(message, innerException)
        {
            Number = number;
            _sqlState = sqlState;
        }

        /// <summary>The SQL Server error number (208 invalid object name, 2627 unique key, ...).</summary>
        public int Number { get; }

        public override string SqlState => _sqlState;

        internal static SqlException From(NpgsqlException exception)
        {
            if (exception is PostgresException postgres)
            {
                return new SqlException(postgres.Message,
                    Numbers.TryGetValue(postgres.SqlState, out int number) ? number : 0,
                    postgres.SqlState, postgres);
            }

            // Failures below the server: timeouts are -2 as in SQL Server, socket errors keep their
            // socket error number (10061 connection refused, ...), anything else -1.
            int clientNumber = exception.InnerException switch
            {
                TimeoutException => -2,
                SocketException socket => (int)socket.SocketErrorCode,
                _ => -1
            };
            return new SqlException(exception.Message, clientNumber, exception.SqlState, exception);
        }
    }
}
