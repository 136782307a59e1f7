/*
 * Holds one flagged card by ID with a user number, flag type and description; the constructor sets
 * UserID and the nullable FlagType to 0.
 */
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class FlaggedCard
    {
        public virtual int ID { get; set; }
        public virtual int UserID { get; set; }
        public virtual int? FlagType { get; set; }
        public virtual string? Description { get; set; }

        public FlaggedCard()
        {
            UserID = 0;
            FlagType = 0;
        }
    }
}
