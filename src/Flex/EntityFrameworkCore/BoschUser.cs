/*
 * Holds one user row with an identifier, a group, a numeric passcode and a name; with no Equals
 * override, instances compare by reference.
 */
namespace Flex.EntityFrameworkCore
{
    public class BoschUser
    {
        public BoschUser()
        {

        }

        public virtual int BUserId { get; set; }
        public virtual int UserId { get; set; }
        public virtual int GroupId { get; set; }
        public virtual int Passcode { get; set; }
        public virtual string UserName { get; set; }
    }
}
