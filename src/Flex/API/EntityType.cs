using Flex.Localization;

namespace Flex.API
{
    /// <summary>
    /// The kinds of record a message names; each is the localization key of its name, so a cast to
    /// Localize gives that key.
    /// </summary>
    public enum EntityType
    {
        Credential = Localize.Credential,
        Personnel = Localize.Personnel
    }
}
