/*
 * Groups the cardholder record rules as bool? flags. A Settings attribute ties each flag to a
 * stored setting name, to BoolValueConverter and to a default. The nested CardholderSelection
 * group is the only member without an attribute.
 */
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Rules for the cardholder records (blank and unique employee fields, duplicate cards and PINs).
/// </summary>
public class Cardholder
{
    /// <summary>
    /// Blank employee IDs and numbers default to allowed (true), while the two uniqueness rules
    /// below default to off (false).
    /// </summary>
    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Allow Blank Employee ID", DefaultValue = true)]
    public bool? AllowBlankEmployeeId { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Allow Blank Employee Number", DefaultValue = true)]
    public bool? AllowBlankEmployeeNumber { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Enforce Unique Employee ID", DefaultValue = false)]
    public bool? EnforceUniqueEmployeeId { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Enforce Unique Employee Number", DefaultValue = false)]
    public bool? EnforceUniqueEmployeeNumber { get; set; }

    /// <summary>
    /// Duplicate card numbers and duplicate PINs both default to disallowed (false).
    /// </summary>
    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Allow Duplicate Card Numbers", DefaultValue = false)]
    public bool? AllowDuplicateCardNumbers { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Allow Duplicate Pins", DefaultValue = false)]
    public bool? AllowDuplicatePins { get; set; }

    /// <summary>
    /// A nested group, not a stored value, created at construction so it is not null unless set to
    /// null.
    /// </summary>
    public CardholderSelection CardholderSelection { get; set; } = new();
}
