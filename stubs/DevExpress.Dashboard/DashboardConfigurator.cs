// Stand-in for DevExpress.DashboardWeb: the dashboard storage and state contracts, and the
// configurator that holds the storage, the data sources, the schema and connection providers and
// the events of the dashboard engine (which is not rebuilt, so they are not raised here).
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWeb.Native;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;

namespace DevExpress.DashboardWeb
{
    public class DashboardInfo
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }

    public interface IEditableDashboardStorage
    {
        IEnumerable<DashboardInfo> GetAvailableDashboardsInfo();

        XDocument LoadDashboard(string dashboardID);

        void SaveDashboard(string dashboardID, XDocument dashboard);

        string AddDashboard(XDocument dashboard, string dashboardName);
    }

    public interface IDashboardStateService
    {
        DashboardState GetState(string dashboardId, XDocument dashboard);
    }

    /// <summary>
    /// Data sources that every dashboard may use, by name.
    /// </summary>
    public class DataSourceInMemoryStorage
    {
        internal Dictionary<string, XElement> DataSources { get; } = new();

        public void RegisterDataSource(string dataSourceName, XElement dataSourceXml) => DataSources[dataSourceName] = dataSourceXml;
    }

    public class CustomParametersWebEventArgs : EventArgs
    {
        public List<DashboardParameter> Parameters { get; } = new();
    }

    public class ConfigureDataConnectionWebEventArgs : EventArgs
    {
        public string ConnectionName { get; set; }

        public DataConnectionParametersBase ConnectionParameters { get; set; }
    }

    public class ConnectionErrorWebEventArgs : EventArgs
    {
        public string DashboardId { get; set; }

        public string DataSourceName { get; set; }

        public string ConnectionName { get; set; }

        public Exception Exception { get; set; }
    }

    public class CustomFilterExpressionWebEventArgs : EventArgs
    {
        public string TableName { get; set; }

        public CriteriaOperator FilterExpression { get; set; }
    }

    public class DashboardConfigurator : IDataSourceWizardCustomizationProvider
    {
        internal IEditableDashboardStorage DashboardStorage { get; private set; }

        internal IDashboardStateService DashboardStateService { get; private set; }

        internal DataSourceInMemoryStorage DataSourceStorage { get; private set; }

        internal IDBSchemaProviderEx DBSchemaProvider { get; private set; }

        internal IDataSourceWizardConnectionStringsProvider ConnectionStringsProvider { get; private set; }

        internal ISqlDataSourceWizardServiceCreator SqlDataSourceWizardServiceCreator { get; private set; }

        public event EventHandler<CustomParametersWebEventArgs> CustomParameters;

        public event EventHandler<ConfigureDataConnectionWebEventArgs> ConfigureDataConnection;

        public event EventHandler<ConnectionErrorWebEventArgs> ConnectionError;

        public event EventHandler<CustomFilterExpressionWebEventArgs> CustomFilterExpression;

        public void SetDashboardStorage(IEditableDashboardStorage storage) => DashboardStorage = storage;

        public void SetDashboardStateService(IDashboardStateService stateService) => DashboardStateService = stateService;

        public void SetDataSourceStorage(DataSourceInMemoryStorage storage) => DataSourceStorage = storage;

        public void SetDBSchemaProvider(IDBSchemaProviderEx provider) => DBSchemaProvider = provider;

        public void SetConnectionStringsProvider(IDataSourceWizardConnectionStringsProvider provider) => ConnectionStringsProvider = provider;

        public void SetSqlDataSourceWizardServiceCreator(ISqlDataSourceWizardServiceCreator creator) => SqlDataSourceWizardServiceCreator = creator;
    }
}

namespace DevExpress.DashboardWeb.Native
{
    public interface ISqlDataSourceWizardServiceCreator
    {
        DataAccess.Native.Web.ISqlDataSourceWizardService CreateSqlDataSourceWizardService(DataAccess.Native.Web.SqlDataSourceWizardServiceContext context);
    }

    public interface IDataSourceWizardCustomizationProvider
    {
        void SetSqlDataSourceWizardServiceCreator(ISqlDataSourceWizardServiceCreator creator);
    }
}
