/*
 * Holds one client identified by an ApiKey Guid, with name, description, nullable Enabled flag,
 * system number, optional operator key and a DRARAVANOperator reference. It carries a
 * FlexClientsCannotInvoke list, whose entries hold Name and Service strings and refer back by
 * ApiKey and by a FlexClient reference, and a FlexV2KeyRestriction list; the constructor starts
 * both lists empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class FlexClient
    {
        public virtual Guid ApiKey { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Description { get; set; }
        public virtual bool? Enabled { get; set; }
        public virtual int SystemID { get; set; }
        public virtual Guid? OperatorKey { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual IList<FlexClientsCannotInvoke>? FlexClientsCannotInvokes { get; set; }
        public virtual DRARAVANOperator? OperatorRecord { get; set; }
        public virtual IList<FlexV2KeyRestriction>? Restrictions { get; set; }

        public FlexClient()
        {
            FlexClientsCannotInvokes = new List<FlexClientsCannotInvoke>();
            Restrictions = new List<FlexV2KeyRestriction>();
        }
    }
}
