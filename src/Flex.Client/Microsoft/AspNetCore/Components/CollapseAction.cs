namespace Microsoft.AspNetCore.Components;

/// <summary>
/// What a Bootstrap collapse element is told to do.
/// </summary>
public enum CollapseAction
{
    Toggle,
    Show,
    Hide
}
