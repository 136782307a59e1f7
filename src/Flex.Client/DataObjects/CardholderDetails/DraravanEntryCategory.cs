/*
 * Categories of cardholder detail entries: title, site, location and department.
 */
namespace Flex.Client.DataObjects.CardholderDetails;

public enum DraravanEntryCategory
{
   Title,
   Site,
   Location,
   Department
}
