/*
 * Maps a transaction to the controller number of the event's hardware by decoding the
 * transaction's packed address, and yields 0 unless SrcSystem is 0 and the address is not
 * extended.
 */
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// AutoMapper resolver for retrieving an event controller number.
  /// </summary>
  public class EventControllerValueResolver : IValueResolver<Transaction, DataObjects.Event, int>
  {

    /// <summary>
    /// Resolves the event controller number.
    /// </summary>
    public int Resolve(Transaction source, DataObjects.Event destination, int destMember, ResolutionContext context)
    {
      int packedAddress = (int)(source.PackedAddress ?? 0);

      HardwareType hwType = HardwareType.None;

      int site = 0;
      int ctrlr = 0;
      int subCtrlr = 0;
      int point = 0;

      // Any other source system, or an extended address, skips decoding and leaves ctrlr at its
      // initial 0.
      if (source.SrcSystem == 0 && !Flex.Common.PackedAddress.IsExtended(packedAddress))
      {
        Flex.Common.PackedAddress.Decode(packedAddress, out hwType, out site, out ctrlr, out subCtrlr, out point);
      }

      return ctrlr;
    }

  }
}
