using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// A webhook registered by one operator; the payload is stored in ProtectedData.
    /// </summary>
    public class FlexV2WebHookRegistration
    {
        public FlexV2WebHookRegistration()
        {
        }


        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual string Id { get; set; }



        /// <summary>
        /// Identity sierra operator id
        /// </summary>
        public virtual Guid User { get; set; }



        /// <summary>
        /// A byte array named RowVer, suited to a concurrency token if the mapping sets one.
        /// </summary>
        public virtual byte[] RowVer { get; set; }



        public virtual string ProtectedData { get; set; }



        public virtual DRARAVANOperator OperatorRecord { get; set; }



        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any other type, including null, makes the comparison false.
            FlexV2WebHookRegistration p = obj as FlexV2WebHookRegistration;
            if (p == null)
                return false;
            else
            if (!Object.Equals(Id, p.Id)) return false;
            // Identity is the pair Id and User; RowVer and ProtectedData are left out.
            if (!Object.Equals(User, p.User)) return false;
            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares. Throws if Id is null.
            int hash = 13;
            // The multiply-add can wrap in an unchecked context; it does not throw.
            hash = (hash * 7) + Id.GetHashCode();
            hash = (hash * 7) + User.GetHashCode();
            return hash;
        }
    }
}
