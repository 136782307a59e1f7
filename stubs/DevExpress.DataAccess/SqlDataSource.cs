// Stand-in for DevExpress.DataAccess's SQL data source: a data source, its queries and their tables
// are read from and written to the data source's XML element, so whatever is changed on them is
// what is saved.
using System.Xml.Linq;
using DevExpress.DataAccess.ConnectionParameters;

namespace DevExpress.DataAccess
{
    public enum DataProcessingMode
    {
        Server,
        Client
    }
}

namespace DevExpress.DataAccess.ConnectionParameters
{
    public abstract class DataConnectionParametersBase
    {
    }

    public class CustomStringConnectionParameters : DataConnectionParametersBase
    {
        public CustomStringConnectionParameters(string connectionString) => ConnectionString = connectionString;

        public string ConnectionString { get; set; }
    }
}

namespace DevExpress.DataAccess.Sql
{
    public class SqlDataSource
    {
        public SqlDataSource()
        {
            Element = new XElement("SqlDataSource");
        }

        public SqlDataSource(string connectionName)
        {
            Element = new XElement("SqlDataSource", new XElement("Connection", new XAttribute("Name", connectionName)));
        }

        protected XElement Element { get; private set; }

        public string Name
        {
            get => (string)Element.Attribute("Name");
            set => Element.SetAttributeValue("Name", value);
        }

        public string ConnectionName => (string)Element.Element("Connection")?.Attribute("Name");

        public IReadOnlyList<SqlQuery> Queries { get; private set; } = Array.Empty<SqlQuery>();

        public XElement SaveToXml() => new(Element);

        public void LoadFromXml(XElement element)
        {
            Element = element;
            Queries = element.Elements("Query")
                .Select(p => (string)p.Attribute("Type") == nameof(SelectQuery) ? new SelectQuery(p) : new SqlQuery(p))
                .ToList();
        }
    }

    /// <summary>
    /// A query of a data source; queries other than select queries are kept as they are.
    /// </summary>
    public class SqlQuery
    {
        internal SqlQuery(XElement element) => Element = element;

        protected XElement Element { get; }

        public string Name => (string)Element.Attribute("Name");
    }

    public class SelectQuery : SqlQuery
    {
        internal SelectQuery(XElement element) : base(element)
        {
            Tables = element.Element("Tables")?.Elements("Table").Select(p => new Table(p)).ToList() ?? new List<Table>();
        }

        public IReadOnlyList<Table> Tables { get; }

        public int Top
        {
            get => (int?)Element.Attribute("Top") ?? 0;
            set => Element.SetAttributeValue("Top", value == 0 ? null : (object)value);
        }

        public void Validate() => Validate(null);

        /// <summary>
        /// A select query reads at least one table; with a schema, each table must be one of it.
        /// </summary>
        public void Validate(Xpo.DB.DBSchema schema)
        {
            if (Tables.Count == 0)
                throw new ValidationException($"The query '{Name}' selects from no table.");

            var missing = schema == null ? null : Tables.FirstOrDefault(p => !schema.Tables.Concat(schema.Views).Any(t => t.Name == p.Name));
            if (missing != null)
                throw new ValidationException($"The table '{missing.Name}' of the query '{Name}' is not in the database.");
        }
    }

    public class Table
    {
        private readonly XElement _element;

        internal Table(XElement element) => _element = element;

        public string Name
        {
            get => (string)_element.Attribute("Name");
            set => _element.SetAttributeValue("Name", value);
        }

        public string Alias
        {
            get => (string)_element.Attribute("Alias");
            set => _element.SetAttributeValue("Alias", value);
        }

        /// <summary>
        /// The name that the query's columns use: the alias where there is one.
        /// </summary>
        public string ActualName => string.IsNullOrEmpty(Alias) ? Name : Alias;
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A connection to the database of a data source, through the SQL Server client.
    /// </summary>
    public class SqlDataConnection : IDisposable
    {
        private Microsoft.Data.SqlClient.SqlConnection _connection;

        public SqlDataConnection(string name, DataConnectionParametersBase connectionParameters)
        {
            Name = name;
            ConnectionParameters = connectionParameters;
        }

        public string Name { get; }

        public DataConnectionParametersBase ConnectionParameters { get; }

        internal Microsoft.Data.SqlClient.SqlConnection Open()
        {
            if (_connection == null)
            {
                var connectionString = (ConnectionParameters as CustomStringConnectionParameters)?.ConnectionString
                    ?? throw new NotSupportedException("Only connection strings are supported.");
                _connection = new Microsoft.Data.SqlClient.SqlConnection(connectionString);
                _connection.Open();
            }

            return _connection;
        }

        public void Dispose() => _connection?.Dispose();
    }
}
