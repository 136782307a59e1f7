/*
 * Card format choices, custom, proprietary and fixed formats, numbered from zero.
 */
namespace Flex.Client.DataObjects.Companion;

public enum TCardFormats
{
    cfCustom,
    cfH10301,
    cfH10302,
    cfH10304,
    cfProprietary,
    cfM32Bit,
    cfM37Bit,
}
