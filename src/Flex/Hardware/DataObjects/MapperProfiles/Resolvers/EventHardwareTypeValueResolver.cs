/*
 * Maps a transaction to the hardware type where its event came from by decoding the packed
 * address, only when SrcSystem is 0 and the address is not extended.
 */
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// AutoMapper resolver for retrieving an event's hardware type.
  /// </summary>
  public class EventHardwareTypeValueResolver : IValueResolver<Transaction, DataObjects.Event, HardwareType>
  {

    /// <summary>
    /// Resolves the Event Hardware Type.
    /// </summary>
    public HardwareType Resolve(Transaction source, DataObjects.Event destination, HardwareType destMember, ResolutionContext context)
    {
      int packedAddress = (int)(source.PackedAddress ?? 0);

      // This stays HardwareType.None when the decode below is skipped, so transactions from other
      // source systems or with extended addresses report no hardware type.
      HardwareType hwType = HardwareType.None;

      int site = 0;
      int ctrlr = 0;
      int subCtrlr = 0;
      int point = 0;

      if (source.SrcSystem == 0 && !Flex.Common.PackedAddress.IsExtended(packedAddress))
      {
        Flex.Common.PackedAddress.Decode(packedAddress, out hwType, out site, out ctrlr, out subCtrlr, out point);
      }

      return hwType;
    }

  }
}
