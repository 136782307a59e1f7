/*
 * Carries one failure as a field name, a message and the attempted value as text.
 */
namespace Flex.Client.DataObjects.Validation
{
    public class ValidationError
    {
        public string Field { get; set; }
        public string Message { get; set; }
        public string AttemptedValue { get; set; }
    }
}
