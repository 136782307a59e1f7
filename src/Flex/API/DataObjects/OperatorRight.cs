using Flex.Privileges;

namespace Flex.API.DataObjects;

/// <summary>
/// Describes an operator right.
/// </summary>
public class OperatorRight
{
    /// <summary>
    /// The right used to determine what the operator of the profile can access.
    /// </summary>
    /// <remarks>
    ///<see href="Privileges.UserRights"/>
    /// </remarks>
    public UserRights Right { get; set; }

    /// <summary>
    /// The type of right.
    /// </summary>
    /// <remarks>
    ///<see href="RightType"/>
    /// </remarks>
    public RightType Type { get; set; }

    /// <summary>
    /// The value has different meanings depending on the Right.
    /// </summary>
    public object Value { get; set; }
}
