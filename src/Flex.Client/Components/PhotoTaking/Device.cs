/*
 * Holds one video input device's identifier and display label.
 */
namespace Flex.Client.Components.PhotoTaking
{
    public class Device
    {
        public string DeviceId { get; set; }
        public string Label { get; set; }
    }
}
