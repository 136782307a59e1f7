/*
 * Kinds of access level group; AccessLevelGroup.GroupType serializes them by name.
 */
namespace Flex.Client.DataObjects.Hardware;

public enum AccessLevelType
{
    Standard,
    Escort
}
