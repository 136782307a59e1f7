/*
 * Class-level attribute that carries one JSON location string; the constructor throws
 * ArgumentNullException for an empty string as well as for null.
 */
namespace Flex.Localization.Json;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class JsonLocationAttribute : Attribute
{
    public JsonLocationAttribute(string jsonLocation)
    {
        if (string.IsNullOrEmpty(jsonLocation))
        {
            throw new ArgumentNullException(nameof(jsonLocation));
        }

        JsonLocation = jsonLocation;
    }

    public string JsonLocation { get; }
}
