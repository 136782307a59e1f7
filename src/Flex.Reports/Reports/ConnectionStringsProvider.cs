/*
 * Supplies the data source wizard with its connection names and resolves them to connection
 * parameters. Two names, FlexConnection and DefaultConnection, both point at the same database
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;
using DevExpress.XtraReports.Import;
using Microsoft.Extensions.Configuration;

using ConnectionString = Flex.EntityFrameworkCore.Utils.ConnectionString;

namespace Flex.Reports
{
    internal class ConnectionStringsProvider : IDataSourceWizardConnectionStringsProvider
    {
        /// <summary>
        /// Exists for instances built without arguments, which copy this value at construction
        /// time.
        /// </summary>
        public static IConfiguration Configuration { get; set; }

        private readonly IConfiguration _configuration;

        public ConnectionStringsProvider()
        {
            _configuration = Configuration;
        }

        public ConnectionStringsProvider(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Dictionary<string, string> GetConnectionDescriptions()
        {
            return new Dictionary<string, string>
            {
                { "FlexConnection", "Flex Database" },
                { "DefaultConnection", "Flex Database" }
            };
        }

        public DataConnectionParametersBase GetDataConnectionParameters(string name)
        {
            if (name == "FlexConnection" || name == "DefaultConnection")
            {
                // Connections from the application config file take precedence over the one built
                // from configuration.
                var connections = AppConfigHelper.GetConnections()
                    .ToDictionary(p => p.Key, p => p.Value.ConnectionString);

                // The configuration-built string is the fallback. It is replaced below only when
                // the config file defines DefaultConnection.
                string connectionString = ConnectionString.Build(_configuration, "DefaultConnection");
                if (connections.ContainsKey("DefaultConnection"))
                    connectionString = connections["DefaultConnection"];
                
                return DataSetToSqlDataSourceConverter.ParseConnectionParameters(connectionString);
            }

            // Any other name, including null, ends here with a plain Exception.
            throw new Exception("The connection string is undefined.");
        }
    }
}
