namespace Flex.API.DataObjects
{
    /// <summary>
    /// One of the fixed cardholder types (Normal, Visitor, ... and the five custom ones) and
    /// whether the operator may give it.
    /// </summary>
    public class CardholderType
    {
        public virtual int UniqueId { get; set; }
        public virtual string Description { get; set; }
        public virtual bool CanAssign { get; set; }
    }
}
