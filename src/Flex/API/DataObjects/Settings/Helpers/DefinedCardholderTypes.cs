namespace Flex.API.DataObjects.Settings.Helpers
{
    /// <summary>
    /// These numbers are the dictionary keys used by the cardholder type converter. Custom0 to
    /// Custom4 must stay at 6 to 10.
    /// </summary>
    public enum DefinedCardholderTypes
    {
        Normal = 0,
        Visitor = 1,
        Temp = 2,
        Disable = 3,
        Contractor = 4,
        Vendor = 5,
        Custom0 = 6,
        Custom1 = 7,
        Custom2 = 8,
        Custom3 = 9,
        Custom4 = 10,

        // The types whose rights the cardholder rules check by name; no stored type takes these
        // values, so such a check falls to the employee right.
        Employee = 11,
        Student = 12,
        Government = 13,
        VIP = 14,
        Resident = 15,
        Prisoner = 16,
        Guard = 17,
        Security = 18,
    }
}
