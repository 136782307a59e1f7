namespace Flex.Hardware
{
    /// <summary>
    /// The kind of a row of Groups (Groups.GroupType) under the names that the access level group
    /// store and its preprocessor give it; an access level group is of kind 1.
    /// </summary>
    public static class GroupType
    {
        public const int Personnel = 0;
        public const int AccessLevel = 1;
        public const int AccessLevelGroup = AccessLevel;
        public const int Level = AccessLevel;
    }
}
