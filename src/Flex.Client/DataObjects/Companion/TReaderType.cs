/*
 * Card reader models the code tells apart, with implicit values 0 to 5.
 */
namespace Flex.Client.DataObjects.Companion;

public enum TReaderType
{
    rtHIDProx232,
    rtIClass,
    rtCVT2232,
    rtCVT2247,
    rtHIDOmniKey,
    rtAllegionOEM200
}
