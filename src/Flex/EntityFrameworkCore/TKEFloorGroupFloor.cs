/*
 * Links a floor number to a floor group ID with front and rear time zones; identity is the pair ID
 * and FloorNo, so a HashSet keeps one entry per group and floor pair.
 */
namespace Flex.EntityFrameworkCore
{
    public class TKEFloorGroupFloor
    {
        public TKEFloorGroupFloor()
        {
            FrontTZ = 0;
            RearTZ = 0;
        }

        public virtual int ID { get; set; }
        public virtual int FloorNo { get; set; }
        public virtual int FrontTZ { get; set; }
        public virtual int RearTZ { get; set; }


        public override bool Equals(object obj)
        {
            var c = obj as TKEFloorGroupFloor;
            if (c == null)
            {
                return false;
            }
            if (!object.Equals(this.ID, c.ID)) { return false; }
            if (!object.Equals(this.FloorNo, c.FloorNo)) { return false; }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is (91 + ID) * 7 + FloorNo; ID 2 and FloorNo 3 give 93 * 7 + 3 = 654.
            var iRslt = 13 * 7;
            iRslt = (iRslt + this.ID.GetHashCode()) * 7;
            iRslt = iRslt + this.FloorNo.GetHashCode();

            return iRslt;
        }
    }
}
