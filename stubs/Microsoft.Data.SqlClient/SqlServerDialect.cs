// Stand-in for Microsoft.Data.SqlClient (SQL Server client): the part that turns what the code
// writes for SQL Server into what PostgreSQL (through Npgsql) reads. Used by SqlConnection and
// SqlCommand here and by the UseSqlServer stand-in (Microsoft.EntityFrameworkCore.SqlServer).
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace Microsoft.Data.SqlClient
{
    internal static class SqlServerDialect
    {
        /// <summary>
        /// SQL Server's datetime has no kind: whatever DateTime is written is stored as given and
        /// read back unspecified. Npgsql does the same only in its legacy timestamp mode, which has
        /// to be switched on before Npgsql is first used.
        /// </summary>
        internal static void UseSqlServerDateTimes() =>
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

        #region Connection strings

        /// <summary>
        /// Turns a SQL Server connection string (Server=host[,port][\instance];Database=...;
        /// User Id=...;Password=...) into Npgsql's form. Keywords Npgsql itself knows (Host, Port,
        /// ...) pass through; SQL Server keywords with no PostgreSQL counterpart are dropped.
        /// </summary>
        internal static string TranslateConnectionString(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                return connectionString;

            var source = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var target = new NpgsqlConnectionStringBuilder();
            foreach (string key in source.Keys)
            {
                string value = Convert.ToString(source[key], CultureInfo.InvariantCulture);
                switch (key.Replace(" ", "").Replace("_", "").ToLowerInvariant())
                {
                    case "server":
                    case "datasource":
                    case "address":
                    case "addr":
                    case "networkaddress":
                        SetServer(target, value);
                        break;
                    case "database":
                    case "initialcatalog":
                        target.Database = value;
                        break;
                    case "userid":
                    case "uid":
                    case "user":
                    case "username":
                        target.Username = value;
                        break;
                    case "password":
                    case "pwd":
                        target.Password = value;
                        break;
                    case "connecttimeout":
                    case "connectiontimeout":
                    case "timeout":
                        target.Timeout = Math.Min(int.Parse(value, CultureInfo.InvariantCulture), 1024);
                        break;
                    case "commandtimeout":
                        target.CommandTimeout = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "applicationname":
                    case "app":
                        target.ApplicationName = value;
                        break;
                    case "maxpoolsize":
                        target.MaxPoolSize = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "minpoolsize":
                        target.MinPoolSize = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "encrypt":
                        if (value.ToLowerInvariant() is "true" or "yes" or "mandatory" or "strict")
                            target.SslMode = SslMode.Require;
                        break;
                    // Windows sign-in, certificate trust and MARS have no PostgreSQL counterpart here:
                    // without User Id, Npgsql takes PGUSER/PGPASSWORD or the operating-system user.
                    case "integratedsecurity":
                    case "trustedconnection":
                    case "trustservercertificate":
                    case "multipleactiveresultsets":
                        break;
                    default:
                        try
                        {
                            target[key] = value;
                        }
                        catch (ArgumentException)
                        {
                            // a SQL Server-only keyword (Workstation ID, Packet Size, ...)
                        }
                        break;
                }
            }

            return target.ConnectionString;
        }

        // Server is host, host,port, tcp:host,port or host\instance; "." and "(local)" are this machine.
        private static void SetServer(NpgsqlConnectionStringBuilder target, string value)
        {
            string server = value.Trim();
            if (server.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
                server = server.Substring(4);
            int comma = server.IndexOf(',');
            if (comma >= 0)
            {
                target.Port = int.Parse(server.Substring(comma + 1).Trim(), CultureInfo.InvariantCulture);
                server = server.Substring(0, comma);
            }
            int slash = server.IndexOf('\\');
            if (slash >= 0)
                server = server.Substring(0, slash);
            if (server is "" or "." or "(local)")
                server = "localhost";
            target.Host = server;
        }

        #endregion

        #region Command text

        private enum Kind { Space, Comment, Literal, Quoted, Word, Other }

        private readonly record struct Token(Kind Kind, string Text);

        /// <summary>
        /// Rewrites the T-SQL forms that PostgreSQL reads differently: [name] becomes "name" (case
        /// kept), a name after dbo. is quoted so its case is kept (dbo is the schema "dbo"), a
        /// mixed-case alias after AS is quoted for the same reason, and GETDATE(), GETUTCDATE(),
        /// NEWID() and ISNULL( become PostgreSQL's. Strings, comments and quoted names are left
        /// as they are, so SQL already in PostgreSQL's form comes through unchanged.
        /// </summary>
        internal static string RewriteCommand(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;

            List<Token> tokens = Tokenize(sql);
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                if (token.Kind != Kind.Word && token.Kind != Kind.Quoted)
                    continue;

                int next = NextSignificant(tokens, i);
                string name = token.Kind == Kind.Quoted ? token.Text.Trim('"') : token.Text;

                // dbo.Name / [dbo].[Name]: schema dbo, the name keeps its case
                if (name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next == i + 1 && next < tokens.Count && tokens[next].Text == ".")
                {
                    tokens[i] = new Token(Kind.Quoted, "\"dbo\"");
                    if (next + 1 < tokens.Count && tokens[next + 1].Kind == Kind.Word)
                        tokens[next + 1] = new Token(Kind.Quoted, Quote(tokens[next + 1].Text));
                    continue;
                }

                if (token.Kind != Kind.Word)
                    continue;

                // AS MixedCase: PostgreSQL would fold the alias to lower case
                if (name.Equals("AS", StringComparison.OrdinalIgnoreCase) && next < tokens.Count && tokens[next].Kind == Kind.Word && IsMixedCase(tokens[next].Text))
                {
                    tokens[next] = new Token(Kind.Quoted, Quote(tokens[next].Text));
                    continue;
                }

                bool call = next < tokens.Count && tokens[next].Text == "(";
                if (!call)
                    continue;
                int close = NextSignificant(tokens, next);
                bool empty = close < tokens.Count && tokens[close].Text == ")";
                switch (name.ToUpperInvariant())
                {
                    case "GETDATE" when empty:
                    case "SYSDATETIME" when empty:
                        tokens[i] = new Token(Kind.Word, "LOCALTIMESTAMP");
                        tokens.RemoveRange(i + 1, close - i);
                        break;
                    case "GETUTCDATE" when empty:
                    case "SYSUTCDATETIME" when empty:
                        tokens[i] = new Token(Kind.Word, "(now() AT TIME ZONE 'utc')");
                        tokens.RemoveRange(i + 1, close - i);
                        break;
                    case "NEWID" when empty:
                    case "NEWSEQUENTIALID" when empty:
                        tokens[i] = new Token(Kind.Word, "gen_random_uuid");
                        break;
                    case "ISNULL":
                        tokens[i] = new Token(Kind.Word, "coalesce");
                        break;
                }
            }

            var result = new StringBuilder(sql.Length + 16);
            foreach (Token token in tokens)
                result.Append(token.Text);
            return result.ToString();
        }

        private static int NextSignificant(List<Token> tokens, int index)
        {
            int i = index + 1;
            while (i < tokens.Count && tokens[i].Kind is Kind.Space or Kind.Comment)
                i++;
            return i;
        }

        private static bool IsMixedCase(string word) => word.Any(char.IsUpper) && word.Any(char.IsLower);

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    tokens.Add(new Token(Kind.Space, sql[start..i]));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    tokens.Add(new Token(Kind.Comment, sql[start..i]));
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    tokens.Add(new Token(Kind.Comment, sql[start..i]));
                }
                else if (c == '\'' || c == '"')
                {
                    // 'string' and "name", each with its quote doubled inside
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == c && i + 1 < sql.Length && sql[i + 1] == c) i += 2;
                        else if (sql[i] == c) { i++; break; }
                        else i++;
                    }
                    tokens.Add(new Token(c == '"' ? Kind.Quoted : Kind.Literal, sql[start..i]));
                }
                else if (c == '$' && DollarTag(sql, i) is string tag)
                {
                    // $tag$ ... $tag$ (a PostgreSQL function body) is copied as it is
                    int end = sql.IndexOf(tag, i + tag.Length, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + tag.Length;
                    tokens.Add(new Token(Kind.Literal, sql[start..i]));
                }
                else if (c == '[' && BracketName(sql, i) is string name)
                {
                    i += name.Length + 2;
                    tokens.Add(new Token(Kind.Quoted, Quote(name)));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < sql.Length && IsWordChar(sql[i])) i++;
                    tokens.Add(new Token(Kind.Word, sql[start..i]));
                }
                else if (c == '@' || char.IsDigit(c))
                {
                    i++;
                    while (i < sql.Length && IsWordChar(sql[i])) i++;
                    tokens.Add(new Token(Kind.Other, sql[start..i]));
                }
                else
                {
                    i++;
                    tokens.Add(new Token(Kind.Other, sql[start..i]));
                }
            }
            return tokens;
        }

        // $$ or $tag$ at index; a $1 parameter is no tag
        private static string DollarTag(string sql, int index)
        {
            int i = index + 1;
            while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_')) i++;
            if (i >= sql.Length || sql[i] != '$' || (i > index + 1 && char.IsDigit(sql[index + 1])))
                return null;
            return sql.Substring(index, i - index + 1);
        }

        // [name] as SQL Server quotes it; not an array subscript such as value[1] or ARRAY[...]
        private static string BracketName(string sql, int index)
        {
            if (index > 0 && (IsWordChar(sql[index - 1]) || sql[index - 1] is ']' or ')' or '"'))
                return null;
            int end = sql.IndexOf(']', index + 1);
            if (end <= index + 1)
                return null;
            string name = sql.Substring(index + 1, end - index - 1);
            if (!(char.IsLetter(name[0]) || name[0] is '_' or '#') || name.IndexOfAny(new[] { '\'', '(', ')', ',', '[', '\n' }) >= 0)
                return null;
            return name;
        }

        #endregion

        #region Results

        /// <summary>
        /// SQL Server's INFORMATION_SCHEMA gives NUMERIC_PRECISION as tinyint (byte), PostgreSQL's
        /// as integer: a value of that column read through an INFORMATION_SCHEMA query comes back
        /// as SQL Server gives it.
        /// </summary>
        internal static object CatalogValue(string sql, string column, object value)
        {
            if (value is int number && number is >= 0 and <= byte.MaxValue
                && column.Equals("numeric_precision", StringComparison.OrdinalIgnoreCase)
                && sql.Contains("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
                return (byte)number;
            return value;
        }

        #endregion

        #region Model store types and defaults

        private static readonly Regex StoreTypePattern = new(@"^\s*\[?(\w+)\]?\s*(?:\(\s*([^)]*?)\s*\))?\s*$", RegexOptions.Compiled);

        /// <summary>
        /// The PostgreSQL store type for a SQL Server store type; types both read alike (int,
        /// bigint, smallint, real, numeric(p,s), decimal(p,s), date, char(n)) and unknown ones
        /// stay as they are.
        /// </summary>
        internal static string MapStoreType(string storeType)
        {
            Match match = StoreTypePattern.Match(storeType);
            if (!match.Success)
                return storeType;
            string facet = match.Groups[2].Success ? match.Groups[2].Value : null;
            bool max = string.Equals(facet, "max", StringComparison.OrdinalIgnoreCase);
            switch (match.Groups[1].Value.ToLowerInvariant())
            {
                case "nvarchar":
                case "varchar":
                    return max ? "text" : facet == null ? "varchar" : $"varchar({facet})";
                case "nchar":
                    return facet == null ? "char" : $"char({facet})";
                case "ntext":
                case "text":
                case "xml":
                    return "text";
                case "uniqueidentifier":
                    return "uuid";
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    return "timestamp without time zone";
                case "datetimeoffset":
                    return "timestamp with time zone";
                case "bit":
                    return "boolean";
                case "tinyint":
                    return "smallint";
                case "float":
                    return "double precision";
                case "money":
                    return "numeric(19,4)";
                case "smallmoney":
                    return "numeric(10,4)";
                case "varbinary":
                case "binary":
                case "image":
                case "timestamp":
                case "rowversion":
                    return "bytea";
                default:
                    return storeType;
            }
        }

        /// <summary>
        /// A SQL Server default expression as PostgreSQL reads it, for a boolean, a timestamp or
        /// another column: redundant parentheses go,
        /// 0/1 on a boolean become false/true, a m/d/yyyy date literal becomes ISO, and the
        /// functions become PostgreSQL's.
        /// </summary>
        internal static string MapDefault(string expression, bool isBoolean, bool isDateTime)
        {
            string sql = StripParentheses(expression.Trim());

            Match convert = Regex.Match(sql, @"^convert\s*\(\s*\[?bit\]?\s*,\s*(.*)\)$", RegexOptions.IgnoreCase);
            if (convert.Success)
                sql = StripParentheses(convert.Groups[1].Value.Trim());

            if (isBoolean && long.TryParse(sql, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long flag))
                return flag != 0 ? "true" : "false";

            if (isDateTime && sql.Length > 2 && sql[0] == '\'' && sql[^1] == '\''
                && DateTime.TryParse(sql[1..^1], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";

            // CHECKSUM has no PostgreSQL counterpart; hashtext gives the same kind of int hash
            sql = Regex.Replace(sql, @"checksum\s*\(\s*newid\s*\(\s*\)\s*\)", "hashtext(gen_random_uuid()::text)", RegexOptions.IgnoreCase);
            return RewriteCommand(sql);
        }

        // ((0)) -> 0, (getdate()) -> getdate(); (a)+(b) keeps its parentheses
        private static string StripParentheses(string sql)
        {
            while (sql.Length >= 2 && sql[0] == '(' && sql[^1] == ')')
            {
                int depth = 0;
                for (int i = 0; i < sql.Length; i++)
                {
                    if (sql[i] == '(') depth++;
                    else if (sql[i] == ')') depth--;
                    if (depth == 0 && i < sql.Length - 1)
                        return sql;
                }
                sql = sql[1..^1].Trim();
            }
            return sql;
        }

        #endregion
    }
}
