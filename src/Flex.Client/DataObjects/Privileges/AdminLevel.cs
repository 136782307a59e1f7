/*
 * Admin scope levels: None is 0, then Local 1, Regional 2, System 3.
 */
namespace Flex.Client.DataObjects.Privileges;

public enum AdminLevel
{
    None = 0,
    Local,
    Regional,
    System,
}
