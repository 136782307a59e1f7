/*
 * Carries an integer Id and a LoginProvider string, with no behaviour.
 */
namespace Flex.Client.DataObjects
{
    public class ExternalProvider
    {
        public int Id { get; set; }
        public string LoginProvider { get; set; }
    }
}
