/*
 * Holds one connection setting row: address, optional port and timing values, a default master
 * group number, a report port and a name, plus lists of the profiles and master groups that belong
 * to it.
 */
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class SchindlerSetting
    {
        public SchindlerSetting()
        {
            // ReportPort is the only non-nullable number given a default, 6060; the nullable
            // timing values stay null until set.
            ReportPort = 6060;
            // The three lists start empty, so a new setting can collect children right away.
            SchindlerCardsProfiles = new List<SchindlerCardsProfile>();
            SchindlerProfiles = new List<SchindlerProfile>();
            SchindlerMasterGroups = new List<SchindlerMasterGroup>();
        }

        public virtual int InterfaceID { get; set; }
        public virtual string IPAddress { get; set; }
        public virtual int? Port { get; set; }
        public virtual int? DefaultMasterGroup { get; set; }
        public virtual int? RetrySeconds { get; set; }
        public virtual int? MaxAckSeconds { get; set; }
        public virtual int? ImAliveSeconds { get; set; }
        public virtual int ReportPort { get; set; }
        public virtual string Name { get; set; }

        public virtual IList<SchindlerCardsProfile> SchindlerCardsProfiles { get; set; }
        public virtual IList<SchindlerProfile> SchindlerProfiles { get; set; }
        public virtual IList<SchindlerMasterGroup> SchindlerMasterGroups { get; set; }
    }
}
