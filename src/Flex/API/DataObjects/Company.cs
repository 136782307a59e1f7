/*
 * Company contact record with address fields, an id and a member count. Description attributes
 * give display labels to Address1 and Name.
 */
using System.ComponentModel;


namespace Flex.API.DataObjects
{
    public class Company
    {
        [Description("Address Line")]
        public string Address1 { get; set; } 
        public string Address2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }      
        [Description("Company/Contact Information")]
        public string Name { get; set; }   
        public string State { get; set; } 
        public int UniqueId { get; set; }  
        public string Zipcode { get; set; }
        public int MemberCount { get; set; }
    }
}
