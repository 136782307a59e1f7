// Stand-in for Microsoft.Data.SqlClient's SqlParameter. It is an NpgsqlParameter, so it goes into
// a SqlCommand as well as into EF Core raw SQL (FromSqlRaw/ExecuteSqlRaw), which hands DbParameter
// objects straight to the PostgreSQL command. A name with or without "@" matches @name in the SQL.
using Npgsql;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlParameter : NpgsqlParameter
    {
        public SqlParameter()
        {
        }

        public SqlParameter(string parameterName, object value)
            : base(parameterName, value)
        {
        }
    }
}
