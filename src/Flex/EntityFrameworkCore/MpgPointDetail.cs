using System;

namespace Flex.EntityFrameworkCore
{
    public partial class MpgPointDetail
    {
        /// <summary>
        /// This class has no Equals override; rows compare by reference despite the composite key
        /// described below.
        /// </summary>
        public virtual Guid UniqueKey { get; set; }
        public virtual Int64? RowID { get; set; }

        /// <summary>
        /// Parent ID (which MPG does this belong to)
        /// </summary>
        public virtual int MPGID { get; set; }

        /// <summary>
        /// Composite Key of Node type
        /// 
        /// Reference table definition: MPGDetail, and MPGDetailVO.java
        /// </summary>
        public virtual int? Site { get; set; }
        public virtual int? Controller { get; set; }
        public virtual int? MpgNo { get; set; }
        public virtual int? SubController { get; set; }
        /// <summary>
        /// Id is the device number within the address formed by the fields above.
        /// </summary>
        public virtual int? Id { get; set; }

        /// <summary>
        /// Composite Key indicator
        /// 4096 - InputPoints - PPoints
        /// 4100 - Doors
        /// 4148 - Output Points - PPoints
        /// 
        /// Keep in mind this can have NULL value things like MP34 GUTS has a string value to indicate the point type
        /// </summary>
        public virtual int PointType { get; set; }

        /// <summary>
        /// Not part of the composite Key.  This is a derived field
        /// </summary>
        public virtual string DeviceName { get; set; }

        /// <summary>
        /// Not part of the composite Key.  This is a derived field
        /// </summary>
        public virtual decimal? PackedAddress { get; set; }

        /// <summary>
        /// Not part of the composite Key.  This is a derived field
        /// </summary>
        public virtual string Address { get; set; }

        public virtual MPG MPG { get; set; }
    }
}
