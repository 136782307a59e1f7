/*
 * Holds a company's name and address fields and the list of personnel linked to it.
 */
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class Company
    {
        public Company()
        {

            // RightsMask starts at 0 rather than null, and Personnels starts as an empty list, so
            // a new company has no linked people. Equals is not overridden.
            this.RightsMask = 0;
            this.Personnels = new List<Personnel>();
        }

        public virtual int CompanyID { get; set; }
        public virtual string Company1 { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string City { get; set; }
        public virtual string State { get; set; }
        public virtual string Zip { get; set; }
        public virtual string Country { get; set; }
        public virtual System.Nullable<int> RightsMask { get; set; }
        public virtual IList<Personnel> Personnels { get; set; }
    }
}
