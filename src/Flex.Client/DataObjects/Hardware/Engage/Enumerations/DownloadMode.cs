/*
 * Which data a download covers: All, coded 0, or one single category.
 */
namespace Flex.Client.DataObjects.Hardware.Engage.Enumerations;

public enum DownloadMode
{
    All = 0,
    DoorSettings = 1,
    Credentials = 2,
    TimeSchedules = 3
}
