/*
 * Follows the same shape as FlexClient, with SystemID and UniqueKey but no ApiKey: name,
 * description, nullable Enabled, optional operator key and a DRARAVANOperator reference. It also
 * holds a FlexIntegrationsCannotInvoke list and a FlexV2KeyRestriction list, which the constructor
 * starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class FlexIntegration
    {
        public virtual int SystemID { get; set; }
        public virtual string? Name { get; set; }
        public virtual string? Description { get; set; }
        public virtual bool? Enabled { get; set; }
        public virtual Guid? OperatorKey { get; set; }
        public virtual Guid UniqueKey { get; set; }
        public virtual IList<FlexIntegrationsCannotInvoke>? FlexIntegrationsCannotInvokes { get; set; }
        public virtual DRARAVANOperator? OperatorRecord { get; set; }
        public virtual IList<FlexV2KeyRestriction>? Restrictions { get; set; }

        public FlexIntegration()
        {
            FlexIntegrationsCannotInvokes = new List<FlexIntegrationsCannotInvoke>();
            Restrictions = new List<FlexV2KeyRestriction>();
        }

    }
}
