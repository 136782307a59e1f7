/*
 * Holds one named group row with create and update timestamps, a link to its SchindlerSetting and
 * a list of SchindlerCardsProfile entries.
 */
using System;
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class SchindlerMasterGroup
    {
        public SchindlerMasterGroup()
        {
            InterfaceId = 1;
            // The list starts empty, so callers can add profiles to a new group without a null
            // check.
            SchindlerCardsProfiles = new List<SchindlerCardsProfile>();
        }

        public virtual int Id { get; set; }
        public virtual string GroupName { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual DateTime LastUpdateDate { get; set; }
        public virtual int InterfaceId { get; set; }

        public virtual SchindlerSetting SchindlerSetting { get; set; }
        public virtual IList<SchindlerCardsProfile> SchindlerCardsProfiles { get; set; }
    }
}
