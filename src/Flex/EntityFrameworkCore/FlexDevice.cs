/*
 * Holds one device's name, type and platform numbers, token, identifier and keychain strings,
 * first and last times, and IP address. Block is a nullable bool that the constructor sets to
 * false, so a new device starts at false rather than null.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class FlexDevice
    {
        public virtual Guid UniqueKey { get; set; }
        public virtual string? DeviceName { get; set; }
        public virtual int? DeviceType { get; set; }
        public virtual int? DevicePlatform { get; set; }
        public virtual string? DeviceToken { get; set; }
        public virtual string? DeviceUDID { get; set; }
        public virtual string? OpenUDID { get; set; }
        public virtual string? Keychain { get; set; }
        public virtual DateTime? First { get; set; }
        public virtual DateTime? Last { get; set; }
        public virtual string? IPAddress { get; set; }
        public virtual bool? Block { get; set; }
      
        public FlexDevice()
        {
            Block = false;
        }
    }
}
