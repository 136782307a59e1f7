using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// AutoMapper resolver for retrieving the point number of the hardware where the event originated.
  /// </summary>
  public class EventPointNumberValueResolver : IValueResolver<Transaction, DataObjects.Event, int>
  {

    /// <summary>
    /// Resolves the Event Point Number.
    /// </summary>
    public int Resolve(Transaction source, DataObjects.Event destination, int destMember, ResolutionContext context)
    {
      // A null packed address is read as 0 before the decode check.
      int packedAddress = (int)(source.PackedAddress ?? 0);

      HardwareType hwType = HardwareType.None;

      int site = 0;
      int ctrlr = 0;
      int subCtrlr = 0;
      int point = 0;

      // Only source system 0 with a non-extended address is decoded; every other event reports
      // point 0.
      if (source.SrcSystem == 0 && !Flex.Common.PackedAddress.IsExtended(packedAddress))
      {
        Flex.Common.PackedAddress.Decode(packedAddress, out hwType, out site, out ctrlr, out subCtrlr, out point);
      }

      return point;
    }

  }
}
