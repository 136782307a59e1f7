namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// The kinds of rows in Groups (GroupType).
    /// </summary>
    public enum e_PersonnelGroupType
    {
        Group = 0,
        AccessLevelGroup = 1
    }

    /// <summary>
    /// What a group's default access row grants (GroupDefaultAccessLevels.AccessTypeID).
    /// </summary>
    public enum e_AccessType
    {
        AccessLevel = 0,
        AccessLevelGroup = 1
    }
}

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// The outside system a group belongs to (Groups.External).
    /// </summary>
    public enum ExternalType
    {
        None = 0,
        Axm = 1
    }
}

namespace DRARAVAN.DataAccess
{
    /// <summary>
    /// The kinds of rows in Groups (GroupType), as the access control engine names them.
    /// </summary>
    public enum GroupType
    {
        Personnel = 0,
        AccessLevel = 1
    }
}
