using System;
using System.IO;
using Flex.Common.EnvironmentInfo;
using Microsoft.Extensions.Configuration;

namespace Flex.EntityFrameworkCore.Utils;

/// <summary>
/// Reads the database connection strings from the "ConnectionStrings" section of the settings.
/// </summary>
public static class ConnectionString
{
    /// <summary>
    /// The "DefaultConnection" of settings.json in the folder the hosts read their settings from
    /// ("config" under the working directory off Windows), overridden by environment variables.
    /// </summary>
    public static string Get
    {
        get
        {
            var basePath = new OsInfo().IsDocker || OsInfo.IsNotWindows
                ? Path.Combine(Directory.GetCurrentDirectory(), "config")
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex");

            var configuration = new ConfigurationBuilder()
                .SetBasePath(basePath)
                .AddJsonFile("settings.json", true)
                .AddEnvironmentVariables()
                .Build();

            return Build(configuration, "DefaultConnection");
        }
    }

    /// <summary>
    /// Returns the named connection string; a non-empty application name is added to it.
    /// </summary>
    public static string Build(IConfiguration configuration, string name, string applicationName = null)
    {
        var connectionString = configuration.GetConnectionString(name);

        if (string.IsNullOrEmpty(applicationName) || string.IsNullOrEmpty(connectionString))
            return connectionString;

        return connectionString.TrimEnd(';') + ";Application Name=" + applicationName;
    }
}
