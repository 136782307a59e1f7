/*
 * Describes a group with its name, type, masks and activation window. Navigation properties link
 * it to access levels, users, default access levels, external system downloads and one
 * SchindlerProfile.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    public partial class Group
    {
        public Group()
        {
            // Counters and masks start at zero, including the nullable GroupRestrictions and
            // GroupOwnerMask, while Activation, Deactivation and the text fields stay null.
            this.GroupRestrictions = 0;
            this.GroupOwnerMask = 0;
            this.SubGroupType = 0;
            this.RightsMask = 0;
            this.EscortCode = 0;
            this.TSDefault = 0;
            this.External = 0;

            // The four collections start empty so items can be added to a new group without a null
            // check; SchindlerProfile is not created here and stays null until assigned.
            this.AccessLevelGroups = new List<AccessLevelGroup>();
            this.UserGroups = new List<UserGroup>();
            this.GroupDefaultAccessLevels = new List<GroupDefaultAccessLevel>();
            this.ExternalSystemDownloads = new List<ExternalSystemDownload>();
        }


        public virtual int GroupID { get; set; }



        public virtual string GroupName { get; set; }



        public virtual int? GroupType { get; set; }



        public virtual string GroupDescription { get; set; }



        public virtual string GroupIcon { get; set; }



        public virtual int? GroupRestrictions { get; set; }



        public virtual int? GroupOwnerMask { get; set; }



        public virtual int SubGroupType { get; set; }



        public virtual int RightsMask { get; set; }



        public virtual int EscortCode { get; set; }



        /// <summary>
        /// Both dates are nullable, so a group may have no start, no end, or neither.
        /// </summary>
        public virtual DateTime? Activation { get; set; }



        public virtual DateTime? Deactivation { get; set; }



        public virtual int TSDefault { get; set; }



        public virtual Guid UniqueKey { get; set; }



        public virtual int External { get; set; }



        public virtual IList<AccessLevelGroup> AccessLevelGroups { get; set; }



        public virtual IList<UserGroup> UserGroups { get; set; }



        public virtual IList<GroupDefaultAccessLevel> GroupDefaultAccessLevels { get; set; }



        public virtual IList<ExternalSystemDownload> ExternalSystemDownloads { get; set; }



        public virtual SchindlerProfile SchindlerProfile { get; set; }
    }
}
