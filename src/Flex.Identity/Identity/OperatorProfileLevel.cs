namespace Flex.Identity;

/// <summary>
/// Administrator level of an operator profile as the database stores it (OperatorAdminLevel);
/// tokens carry Internal and System swapped.
/// </summary>
public enum OperatorProfileLevel
{
    Internal = 1,
    System = 3
}
