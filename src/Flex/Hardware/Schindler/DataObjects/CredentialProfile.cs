/*
 * Plain data holder for a credential profile, linking an interface to a master group and recording
 * its last download time.
 */
using System;

namespace Flex.Hardware.Schindler.DataObjects
{
    public class CredentialProfile
    {
        public int Status { get; set; }
        public int InterfaceId { get; set; }
        public int MasterGroup { get; set; }
        public int LastMasterGroup { get; set; }
        public string ProfileName { get; set; }
        public DateTime? LastDownloadDate { get; set; }
    }
}
