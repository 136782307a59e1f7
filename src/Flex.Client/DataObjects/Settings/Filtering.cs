/*
 * Holds a single nullable flag; null leaves tenant filtering unspecified rather than false.
 */
namespace Flex.Client.DataObjects.Settings
{
    public class Filtering
    {
        public bool? UsesTenantFiltering { get; set; }
    }
}
