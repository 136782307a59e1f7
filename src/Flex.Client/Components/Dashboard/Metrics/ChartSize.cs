/*
 * Chart size choices, numbered from zero: Small, Medium and Large.
 */
namespace Flex.Client.Components.Dashboard.Metrics;

public enum ChartSize
{
    Small,
    Medium,
    Large
}
