/*
 * Holds a copy of a person's name, contact, identity and text fields together with the moment the
 * record was deleted, and its identity is DateDeleted and USERID together. Equals and GetHashCode
 * read those two fields in the same order, so equal instances hash alike.
 */
namespace Flex.EntityFrameworkCore
{
    public class DeletedPersonnel
    {
        /// <summary>
        /// The constructor sets nothing, so all strings and nullable fields start null and USERID
        /// starts at 0.
        /// </summary>
        public DeletedPersonnel()
        {

        }

        public virtual System.DateTime DateDeleted { get; set; }
        public virtual int USERID { get; set; }
        public virtual System.Nullable<int> TenantID { get; set; }
        public virtual string LastName { get; set; }
        public virtual string FirstName { get; set; }
        /// <summary>
        /// Company is a nullable int here, not a reference to the Company class, so any link to a
        /// company goes through the number alone.
        /// </summary>
        public virtual System.Nullable<int> Company { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string City { get; set; }
        public virtual string State { get; set; }
        public virtual string ZIP { get; set; }
        public virtual string Department { get; set; }
        public virtual string HomePhone { get; set; }
        public virtual string WorkPhone { get; set; }
        public virtual string Location { get; set; }
        public virtual string EMailAddress { get; set; }
        public virtual string Title { get; set; }
        /// <summary>
        /// Site is a string in this class, while the other classes here hold Site as an int, so
        /// values cannot be compared across them without conversion.
        /// </summary>
        public virtual string Site { get; set; }
        public virtual string Country { get; set; }
        public virtual string Other { get; set; }
        public virtual System.Nullable<int> Flags { get; set; }
        public virtual string DLNumber { get; set; }
        public virtual string SSN { get; set; }
        public virtual System.Nullable<int> EmpID { get; set; }
        public virtual string MiddleName { get; set; }
        public virtual System.Nullable<System.DateTime> DOH { get; set; }
        public virtual string DRARAVANText1 { get; set; }
        public virtual string DRARAVANText2 { get; set; }
        public virtual string DRARAVANText3 { get; set; }
        public virtual System.Nullable<int> DRARAVANVal1 { get; set; }
        public virtual System.Nullable<int> DRARAVANVal2 { get; set; }
        public virtual System.Nullable<int> DRARAVANVal3 { get; set; }
        public virtual System.Nullable<int> Sponsor { get; set; }
        public virtual string Token { get; set; }
        public virtual string ReasonForVisit { get; set; }


        public override bool Equals(object obj)
        {
            DeletedPersonnel t = obj as DeletedPersonnel;
            if (t == null)
                return false;
            // DateDeleted is checked before USERID, the reverse of the order DeletedKeycard uses,
            // and the hash below folds the fields in this same order.
            if (!object.Equals(this.DateDeleted, t.DateDeleted))
                return false;
            if (!object.Equals(this.USERID, t.USERID))
                return false;
        
            return true;
        }

        

        public override int GetHashCode()
        {
            // The result is (13*7 + hash of DateDeleted)*7 + USERID, since an int hashes to its
            // own value.
            int hash = 13;
            hash = (hash * 7) + this.DateDeleted.GetHashCode();
            hash = (hash * 7) + this.USERID.GetHashCode();
            return hash;
        }
    }
}
