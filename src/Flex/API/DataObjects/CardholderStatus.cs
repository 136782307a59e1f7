namespace Flex.API.DataObjects
{
    /// <summary>
    /// Whether a cardholder is in use; a deactivated cardholder keeps the record and the cards.
    /// </summary>
    public enum CardholderStatus
    {
        Active = 0,
        Inactive = 1
    }
}
