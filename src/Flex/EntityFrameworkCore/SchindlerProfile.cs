/*
 * Holds one named profile row tied to a GroupId, with timestamps, a SchindlerSetting link and a
 * Group navigation; the constructor only sets InterfaceId to 1.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public class SchindlerProfile
    {
        public SchindlerProfile()
        {
            InterfaceId = 1;
        }

        public virtual int Id { get; set; }
        public virtual int GroupId { get; set; }
        public virtual string ProfileName { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual DateTime LastUpdateDate { get; set; }
        public virtual int InterfaceId { get; set; }

        public virtual SchindlerSetting SchindlerSetting { get; set; }
        public virtual Group Group { get; set; }
    }
}
