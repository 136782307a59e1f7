/*
 * One entry of a route definition, keyed by Index, that points at an object through PackedAddress,
 * ObjectType and an optional UniqueKey. The constructor sets ObjectType to 0. RouteID,
 * PackedAddress and UniqueKey start null.
 */
using System;

namespace Flex.EntityFrameworkCore
{
    public partial class RoutingTable
    {
        public RoutingTable()
        {
            ObjectType = 0;
        }

        public virtual int Index { get; set; }

        /// <summary>
        /// APi:ID
        /// </summary>
        public virtual int? PackedAddress { get; set; }

        public virtual int? RouteID { get; set; }
        public virtual int? ObjectType { get; set; }
        public virtual Guid? UniqueKey { get; set; }

        public virtual RouteDefinition RouteDefinition { get; set; }
    }
}
