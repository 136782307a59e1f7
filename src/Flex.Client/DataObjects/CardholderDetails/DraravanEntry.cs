/*
 * An ordered key/value entry; the four subclasses add no members and only give each kind of entry
 * its own type.
 */
using Flex.Client.Services.Abstractions;

namespace Flex.Client.DataObjects.CardholderDetails;

public class DraravanEntry
{
    public int Order { get; set; }
    public string? Key { get; set; }
    public string? Value { get; set; }
}

public class DepartmentEntry : DraravanEntry { }
public class LocationEntry : DraravanEntry {}
public class SiteEntry : DraravanEntry {}
public class TitleEntry : DraravanEntry {}
