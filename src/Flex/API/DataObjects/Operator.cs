using System;

namespace Flex.API.DataObjects;

/// <summary>
/// Describes a flex operator.
/// </summary>
public class Operator
{
    /// <summary>
    /// The unique key of the operator.
    /// </summary>
    public Guid UniqueKey { get; set; }

    /// <summary>
    /// The username of the operator.
    /// </summary>
    public string Username { get; set; }

    /// <summary>
    /// The name of the operator.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The email of the operator.
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// The profile name of the operator.
    /// </summary>
    public string Profile { get; set; }

    /// <summary>
    /// The UI index of the operator.
    /// </summary>
    public int? ViewIndex { get; set; }

    /// <summary>
    /// Indicates if the operator is enabled.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Indicates if the operator is allowed to access Flex web client.
    /// </summary>
    public bool AllowWebAccess { get; set; }

    /// <summary>
    /// Statistics about how the operator has logged into the application.
    /// </summary>
    public OperatorStatistics Statistics { get; set; } = new();
}
