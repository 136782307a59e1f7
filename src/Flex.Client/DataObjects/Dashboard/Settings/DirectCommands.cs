/*
 * Direct command widget settings: a list of command Guids, empty by default.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings;

public class DirectCommands
{
	public List<Guid> Commands { get; set; } = new List<Guid>();
}
