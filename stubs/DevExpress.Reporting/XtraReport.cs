// Stand-in for DevExpress XtraReports: a report is its layout XML (root XtraReport with the
// DisplayName attribute and the SQL data sources under DataSources); it is kept, not rendered.
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DevExpress.DataAccess.Sql;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        private XElement _layout = new("XtraReport");

        public string DisplayName
        {
            get => (string)_layout.Attribute("DisplayName");
            set => _layout.SetAttributeValue("DisplayName", value);
        }

        internal IReadOnlyList<SqlDataSource> DataSources { get; private set; } = Array.Empty<SqlDataSource>();

        public void SaveLayoutToXml(Stream stream)
        {
            using var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
            _layout.Save(writer);
        }

        public void LoadLayoutFromXml(Stream stream)
        {
            _layout = XElement.Load(stream);
            DataSources = _layout.Element("DataSources")?.Elements("SqlDataSource")
                .Select(p =>
                {
                    var dataSource = new SqlDataSource();
                    dataSource.LoadFromXml(p);
                    return dataSource;
                })
                .ToList() ?? new List<SqlDataSource>();
        }
    }
}

namespace DevExpress.XtraReports.Native.Data
{
    public class UniqueDataSourceEnumerator
    {
        /// <summary>
        /// Each data source of the report once (a report has no subreports here).
        /// </summary>
        public IEnumerable<object> EnumerateDataSources(UI.XtraReport report, bool includeSubreports) =>
            report.DataSources.Distinct();
    }
}

namespace DevExpress.XtraReports.Expressions
{
    /// <summary>
    /// The functions that report expressions may call, besides the built-in ones.
    /// </summary>
    public static class CustomFunctions
    {
        private static readonly List<Data.Filtering.ICustomFunctionOperator> Functions = new();

        public static void Register(Data.Filtering.ICustomFunctionOperator customFunction)
        {
            if (Functions.All(p => p.Name != customFunction.Name))
                Functions.Add(customFunction);
        }
    }
}

namespace DevExpress.XtraReports.Import
{
    public static class DataSetToSqlDataSourceConverter
    {
        public static DataAccess.ConnectionParameters.DataConnectionParametersBase ParseConnectionParameters(string connectionString) =>
            new DataAccess.ConnectionParameters.CustomStringConnectionParameters(connectionString);
    }
}
