/*
 * Describes one point inside an MPG, keyed by MPGID, PointType and PointNumber. It carries address
 * parts and navigations to its MPG and to a door, an input point or an output point. A new
 * instance gets PointType 1 and 0 for its address fields. Equality and hashing use only the three
 * key fields.
 */
namespace Flex.EntityFrameworkCore
{
    public partial class MPGDetail
    {
        public MPGDetail()
        {
            // PointType is the only field this constructor sets to a nonzero value. MPGID and
            // PointNumber are left at 0.
            PointType = 1;
            Site = 0;
            Controller = 0;
            MPGNo = 0;
            SubController = 0;
            DeviceID = 0;
        }

        public virtual int MPGID { get; set; }
        public virtual int PointType { get; set; }
        public virtual int PointNumber { get; set; }
        public virtual int Site { get; set; }
        public virtual int Controller { get; set; }
        public virtual int MPGNo { get; set; }
        public virtual int SubController { get; set; }
        public virtual int DeviceID { get; set; }
        /// <summary>
        /// API:Floor Count
        /// </summary>
        public virtual int? PackedAddress { get; set; }

        public virtual MPG MPG { get; set; }
        public virtual Door Door { get; set; }
        public virtual InputPoint InputPoint { get; set; }
        public virtual OutputPoint OutputPoint { get; set; }

        /// <summary>
        /// A null or non-MPGDetail argument returns false. The address fields and PackedAddress do
        /// not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MPGDetail compareTo))
            {
                return false;
            }
            if (!Equals(MPGID, compareTo.MPGID))
                return false;
            if (!Equals(PointType, compareTo.PointType))
                return false;
            if (!Equals(PointNumber, compareTo.PointNumber))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // With MPGID 5, PointType 1 and PointNumber 2 the hash is ((91+5)*7+1)*7+2 = 4713.
            // This matches Equals, because equal key triples always produce equal hashes.
            return ((13 * 7 + MPGID.GetHashCode()) * 7 + PointType.GetHashCode()) * 7 + PointNumber.GetHashCode();
        }
    }
}
