using System;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Supports Microsoft Identity table AspNetUserTokens (a user "token" is more like a shared secret key to be used to gain access)
    /// </summary>
    public class FlexV2OperatorToken
    {
        /// <summary>
        /// Supports Microsoft Identity table AspNetUserTokens (a user "token" is more like a shared secret key to be used to gain access)
        /// </summary>
        public FlexV2OperatorToken()
        {
        }

        /// <summary>
        /// Identity sierra key
        /// </summary>
        public virtual System.Guid OperatorId { get; set; }



        /// <summary>
        /// Identity provider
        /// </summary>
        public virtual string LoginProvider { get; set; }



        /// <summary>
        /// Token name
        /// </summary>
        public virtual string Name { get; set; }



        /// <summary>
        /// Shared secret
        /// </summary>
        public virtual string Value { get; set; }



        /// <summary>
        /// Operator record
        /// </summary>
        public virtual DRARAVANOperator OperatorRecord { get; set; }



        //// <summary>
        /// We extend Equals to avoid unexpected behaviors with hash tables (Dictionaries)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any non-token argument, including null, makes the comparison false.
            FlexV2OperatorToken p = obj as FlexV2OperatorToken;
            if (p == null)
                return false;
            else
            if (!Object.Equals(OperatorId, p.OperatorId)) return false;
            // Object.Equals is used so that two null provider strings still compare equal here.
            if (!Object.Equals(LoginProvider, p.LoginProvider)) return false;
            // Value is left out of equality, so two tokens with different secrets but the same
            // operator, provider and name count as one entry in a set or dictionary.
            if (!Object.Equals(Name, p.Name)) return false;
            return true;
        }



        /// <summary>
        /// We extend hashcode in order to avoid unexpected behaviors with hash tables (dictionaries)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal tokens always share a
            // hash code. Unlike Equals, this throws if LoginProvider or Name is null.
            int hash = 13;
            // The running value can overflow int; in the default unchecked context it wraps around
            // instead of throwing.
            hash = (hash * 7) + OperatorId.GetHashCode();
            hash = (hash * 7) + LoginProvider.GetHashCode();
            hash = (hash * 7) + Name.GetHashCode();
            return hash;
        }
    }
}
