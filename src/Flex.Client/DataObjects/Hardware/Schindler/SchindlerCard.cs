/*
 * Flat record of one key card: its ids, status, optional key number, facility code, active flag
 * and format, the holder's name and department, an optional validity window, and creation and
 * update dates. The nullable members may be absent; non-nullable ones default to zero or
 * DateTime.MinValue when unset.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.Schindler
{
    public class SchindlerCard
	{
	    public int KeyCardId { get; set; }
        
        public int UserId { get; set; }
	    
        public int Status { get; set; }
	    
        public long? KeyNumber { get; set; }

        public int? FacilityCode { get; set; }
	    
        public bool? Active { get; set; }
	    
        public string LastName { get; set; }
	    
        public string FirstName { get; set; }
	    
        public int? CredentialFormat { get; set; }
	    
        public DateTime? StartDate { get; set; }
	    
        public DateTime? StopDate { get; set; }

        public string Department { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateDate { get; set; }

	}
}
