namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// Independent flags with no defaults set here, so each one starts false.
    /// </summary>
    public class FilteringOptions
    {
        public bool Operator { get; set; }
        public bool TenantsEnabled { get; set; }
        public bool TenantsFiltering { get; set; }
        public bool ExplicitTenantFiltering { get; set; }
        public bool ExplicitOperatorFiltering { get; set; }

        /// <summary>
        /// The right that filtering asks of the operator; unset (the first right) when it asks none.
        /// </summary>
        public Flex.Privileges.UserRights Security { get; set; }
    }

}
