/*
 * Pairs a numeric id with the name of a login provider.
 */
namespace Flex.UI.DataObjects
{
    public class ExternalProvider
    {
        public int Id { get; set; }
        public string LoginProvider { get; set; }
    }
}
