// Stand-in for DevExpress.DashboardCommon: a dashboard is its XML (root Dashboard, its SQL data
// sources under DataSources); changes to its data sources' tables are changes to that XML.
using System.Xml.Linq;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DashboardCommon
{
    public class Dashboard
    {
        private XDocument _document = new(new XElement("Dashboard"));

        public IReadOnlyList<object> DataSources { get; private set; } = Array.Empty<object>();

        public void LoadFromXDocument(XDocument document)
        {
            _document = new XDocument(document);
            // Only SqlDataSource elements become data sources in this stub. The real Dashboard
            // also loads its other kinds of data source from the XML, such as Excel and object
            // data sources.
            DataSources = _document.Root?.Element("DataSources")?.Elements("SqlDataSource")
                .Select(p =>
                {
                    var dataSource = new DashboardSqlDataSource();
                    dataSource.LoadFromXml(p);
                    return (object)dataSource;
                })
                .ToList() ?? new List<object>();
        }

        public XDocument SaveToXDocument() => new(_document);
    }

    public class DashboardSqlDataSource : SqlDataSource
    {
        internal DashboardSqlDataSource()
        {
        }

        public DashboardSqlDataSource(string name, string connectionName) : base(connectionName)
        {
            Name = name;
        }

        public DataProcessingMode DataProcessingMode
        {
            get => Enum.TryParse<DataProcessingMode>((string)Element.Attribute("DataProcessingMode"), out var mode) ? mode : DataProcessingMode.Server;
            set => Element.SetAttributeValue("DataProcessingMode", value);
        }
    }

    public class DashboardParameter
    {
        public DashboardParameter(string name, Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; }

        public Type Type { get; }

        public object Value { get; set; }
    }

    public class DashboardParameterState
    {
        public DashboardParameterState(string name, object value, Type type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; }

        public object Value { get; }

        public Type Type { get; }
    }

    public class DashboardState
    {
        public List<DashboardParameterState> Parameters { get; } = new();
    }
}
