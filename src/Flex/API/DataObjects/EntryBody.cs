using Flex.API.DataObjects.Enumerations;

namespace Flex.API.DataObjects
{
    /// <summary>
    /// The category is an enumeration here, but DraravanEntry holds it as a string.
    /// </summary>
    public class EntryBody
    {
        public string Description { get; set; }
        public DraravanEntryCategory Category { get; set; }
    }
}
