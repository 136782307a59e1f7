/*
 * Declares an empty settings type that has no members or behavior.
 */
namespace Flex.Client.DataObjects.Settings.Station;

public class AlarmSound
{
}
