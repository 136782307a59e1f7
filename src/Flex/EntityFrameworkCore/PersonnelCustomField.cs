/*
 * Property bag of vehicle details for one user, keyed by UniqueID. Year is stored as text, and the
 * class has no behaviour.
 */
#nullable disable

namespace Flex.EntityFrameworkCore
{
    public partial class PersonnelCustomField
    {
        public virtual int UniqueID { get; set; }
        public virtual int UserID { get; set; }
        public virtual string Decal { get; set; }
        public virtual string Make { get; set; }
        public virtual string Model { get; set; }
        public virtual string Year { get; set; }
        public virtual string Plate { get; set; }
    }
}
