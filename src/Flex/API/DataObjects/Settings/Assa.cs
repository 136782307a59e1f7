namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Settings of the ASSA ABLOY integration; the server reads none of them yet.
/// </summary>
public class Assa
{
}
