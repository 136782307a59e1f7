/*
 * UserGroup links a user to a group within a tenant and carries an optional rights mask that
 * starts at 0. Its identity comes from the tenant, group and user IDs alone.
 */
namespace Flex.EntityFrameworkCore
{
    public class UserGroup
    {
        public UserGroup()
        {
            RightsMask = 0;
        }

        public virtual int TenantID { get; set; }
        public virtual int GroupID { get; set; }
        public virtual int UserID { get; set; }
        public virtual int? RightsMask { get; set; }

        public virtual Group? Group { get; set; }
        public virtual Personnel? Personnel { get; set; }

        /// <summary>
        /// RightsMask and the Group and Personnel navigations are ignored, so two links with
        /// different masks compare equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not UserGroup other)
            {
                return false;
            }

            if (!Equals(TenantID, other.TenantID))
            {
                return false;
            }

            if (!Equals(GroupID, other.GroupID))
            {
                return false;
            }

            if (!Equals(UserID, other.UserID))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash uses the same three IDs as Equals. For example, TenantID 1, GroupID 2 and
        /// UserID 3 give ((91+1)*7+2)*7+3 = 4525.
        /// </summary>
        public override int GetHashCode() =>
            (((13 * 7) + TenantID.GetHashCode()) * 7 + GroupID.GetHashCode()) * 7 + UserID.GetHashCode();
    }
}
