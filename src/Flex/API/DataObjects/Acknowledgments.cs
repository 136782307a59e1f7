/*
 * Plain data holder that pairs an integer key with acknowledgment text.
 */
namespace Flex.API.DataObjects;

public class Acknowledgments
{
    public int UniqueKey { get; set; }
    public string AcknowledgmentText { get; set; }
}
