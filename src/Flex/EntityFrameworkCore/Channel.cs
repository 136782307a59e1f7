/*
 * Holds one communication channel's settings, such as port, baud rate, timeout, retry, modem name
 * and encryption flag, together with its SiteDriver and the controllers reached through it.
 */
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class Channel
    {
        public Channel()
        {

            // The nullable settings start at 0 instead of null. ModemName, Description, DNAUSN and
            // SiteDriver are not set here, so they begin null.
            this.Site = 0;
            this.Channel1 = (byte)0;
            this.ChannelType = 0;
            this.COMPort = 0;
            this.BaudRate = 0;
            this.TimeOut = 0;
            this.TCPIPRetry = 0;
            this.RTSControl = (short)0;
            this.RightsMask = 0;
            this.TLSEncryption = 0;
            // The controller list starts empty so controllers can be added directly; with no
            // Equals override, channels compare by reference.
            this.ControllerRecords = new List<Controller>();
        }

        public virtual int ChannelID { get; set; }
        public virtual System.Nullable<int> Site { get; set; }
        public virtual System.Nullable<byte> Channel1 { get; set; }
        public virtual System.Nullable<int> ChannelType { get; set; }
        public virtual System.Nullable<int> COMPort { get; set; }
        public virtual System.Nullable<int> BaudRate { get; set; }
        public virtual System.Nullable<int> TimeOut { get; set; }
        public virtual System.Nullable<int> TCPIPRetry { get; set; }
        public virtual string ModemName { get; set; }
        public virtual System.Nullable<short> RTSControl { get; set; }
        public virtual string Description { get; set; }
        public virtual System.Nullable<int> RightsMask { get; set; }
        public virtual System.Nullable<int> DNAUSN { get; set; }
        public virtual System.Nullable<int> TLSEncryption { get; set; }
        public virtual System.Guid UniqueKey { get; set; }
        public virtual SiteDriver SiteDriver { get; set; }
        public virtual IList<Controller> ControllerRecords { get; set; }
    }
}
