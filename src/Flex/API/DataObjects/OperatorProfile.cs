using System.Collections.Generic;
using Flex.API.Enumerations;
using Flex.Authorization;

namespace Flex.API.DataObjects;

/// <summary>
/// Describes a flex operator profile.
/// </summary>
public class OperatorProfile
{
    /// <summary>
    /// The name of the operator profile.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Defines the level of access that the profile has to features and reports.
    /// </summary>
    /// <remarks>
    ///<see href="Enumerations.AdministratorLevel"/>
    /// </remarks>
    public AdministratorLevel? AdminLevel { get; set; }

    /// <summary>
    /// The Active Director path.
    /// </summary>
    public string ActiveDirectoryPath { get; set; }

    /// <summary>
    /// The number of operators the profile is applied to.
    /// </summary>
    public int MemberCount { get; set; }

    /// <summary>
    /// Collection of rights the operator profile has.
    /// </summary>
    /// <remarks>
    ///<see href="OperatorRight"/>
    /// </remarks>
    public OperatorRight[] Rights { get; set; }

    /// <summary>
    /// The tenant Ids assigned to the operator profile.
    /// </summary>
    [RequiresAdministratorLevel(Flex.Privileges.Enumerators.AdminLevel.Tenant)]
    public IEnumerable<int> Tenants { get; set; }

    // The profile's settings for reports and exports, which the update writes when they are given.
    public string CategoryName { get; set; }
    public string Description { get; set; }
    public string HomeServer { get; set; }
    public int? ActionOnFull { get; set; }
    public string DefaultSortFilter { get; set; }
    public bool? Inactive { get; set; }
    public bool? OverrideExportSettings { get; set; }
    public bool? AllowReadOnlyExport { get; set; }
    public bool? BatchEmails { get; set; }
    public int? BatchTimeOut { get; set; }
    public int? PpsTraceFileCacheTimeout { get; set; }
    public int? ProcessingTraceFileCacheTimeout { get; set; }
    public int? MaxRowCount { get; set; }
    public int? ReportPageSize { get; set; }
    public string BackupLocation { get; set; }
}
