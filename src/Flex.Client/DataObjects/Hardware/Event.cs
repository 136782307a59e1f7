/*
 * Carries one event record with its cardholder and hardware fields; the name helpers build a
 * display name, and the explicit cast lifts only the hardware fields into a HardwareTreeItem,
 * leaving the person fields behind.
 */
namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// A hardware event (transaction) as the API sends it.
/// </summary>
public class Event
{
    public int UniqueId { get; set; }
    public int EventDescriptionId { get; set; }
    public bool Display { get; set; }
    public DateTime Transaction { get; set; }
    public DateTime Panel { get; set; }
    public string? TransactionData { get; set; }
    public string? CardNumber { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public Guid? CardholderKey { get; set; }
    public string? HardwareAddress { get; set; }
    public string? HardwareDescription { get; set; }
    public string? HardwareType { get; set; }
    public Guid? HardwareUniqueKey { get; set; }

    /// <summary>
    /// Whitespace-only names count as absent, so " " and null give false.
    /// </summary>
    public bool HasFullName() => !string.IsNullOrWhiteSpace(FirstName) || !string.IsNullOrWhiteSpace(LastName);

    /// <summary>
    /// Trim drops the gap when a part is missing: "Ann" and null give "Ann".
    /// </summary>
    public string FullName() => $"{FirstName} {LastName}".Trim();

    /// <summary>The hardware item the event came from.</summary>
    public static explicit operator HardwareTreeItem(Event value) => new()
    {
        Address = value.HardwareAddress,
        Description = value.HardwareDescription,
        Type = value.HardwareType,
        UniqueKey = value.HardwareUniqueKey
    };
}
