using System;
using AutoMapper;
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.DataObjects.MapperProfiles.Converters
{
  /// <summary>
  /// AutoMapper converter for converting a legacy database integer field to an enumeration value.
  /// </summary>
  public class AlarmNotificationConverter : ITypeConverter<uint, AlarmNotification>
  {
    /// <summary>
    /// Converts a uint value to an enumeration value.
    /// </summary>
    public AlarmNotification Convert(uint source, AlarmNotification destination, ResolutionContext context)
    {
      // Only exact single values are matched, so a code with several flags set, other than
      // 0x800001, falls to the default.
      switch (source)
      {
        case 1:
          return AlarmNotification.Alarms;

        case 4:
          return AlarmNotification.Bumped;

        case 8:
          return AlarmNotification.Acknowledged;

        case 0x10:
          return AlarmNotification.Transferred;

        case 0x20:
          return AlarmNotification.ReturnToNormal;

        case 0x40:
          return AlarmNotification.Purge;

        case 0x200000:
          return AlarmNotification.Remove;

        case 0x400000:
          return AlarmNotification.Normal;

        case 0x800000:
          return AlarmNotification.ClearAll;

        // 0x800001 combines the ClearAll and Alarms bits but is its own code, mapped to Addin.
        case 0x800001:
          return AlarmNotification.Addin;

        // Unknown codes, including 0 and 2, become Normal, the same result as 0x400000.
        default:
          return AlarmNotification.Normal;


      }
    }
  }
}
