namespace Flex.Hardware
{
    /// <summary>
    /// What the access level group controller's messages name as their record type.
    /// </summary>
    public enum ObjectType
    {
        AccessLevelGroup,
        AccessLevelGroups,
        CredentialVerification
    }
}
