namespace Flex.Privileges.Enumerators
{
    /// <summary>
    /// The administrator level an operator needs, compared with the operator's level (0 none,
    /// 1 local, 2 regional, 3 system): any administrator may manage profiles, only a system
    /// administrator assigns tenants.
    /// </summary>
    public enum AdminLevel
    {
        None = 0,
        Administrator = 1,
        Master = 2,
        Tenant = 3
    }
}
