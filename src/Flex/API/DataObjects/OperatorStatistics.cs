using System;

namespace Flex.API.DataObjects;

/// <summary>
/// Statistics about an operator's login activity.
/// </summary>
public class OperatorStatistics
{
    /// <summary>
    /// Indicates if the operator is locked out.
    /// </summary>
    public bool LockedOut { get; set; }

    /// <summary>
    /// The number logon attempts made by the operator.
    /// </summary>
    public int? LogonAttempts { get; set; }

    /// <summary>
    /// The number of failed logon attempts made by the operator.
    /// </summary>
    public int? FailedLogons { get; set; }

    /// <summary>
    /// The number of successful logons made by the operator.
    /// </summary>
    public int? SuccessfulLogons { get; set; }

    /// <summary>
    /// The date and time the operator was created.
    /// </summary>
    public DateTime? Created { get; set; }

    /// <summary>
    /// The last date and time the operator logged into Flex.
    /// </summary>
    public DateTime? LastLogon { get; set; }
}
