/*
 * Lists the categories of an entry, with 0 meaning unknown.
 */
namespace Flex.API.DataObjects
{
    /// <remarks>
    /// Source: PtDataAccessObjects.Structs
    /// </remarks>
    public enum DraravanEntryCategory
    {
        Unknown = 0,
        Title = 1,
        Site = 2,
        Location = 3,
        Department = 4
    }
}
