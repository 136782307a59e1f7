/*
 * Declares one method that takes another T to prepare for JSON serialization.
 */
namespace Flex.API.Helpers.Settings
{
    internal interface IJsonSerialize<T>
    {
        void PrepareFlexJsonSerialize(T other);
    }
}
