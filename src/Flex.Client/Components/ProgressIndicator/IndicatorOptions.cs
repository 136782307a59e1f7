/*
 * Settings for a progress indicator: how child content is hidden, and which component type renders
 * it (DefaultTemplate unless changed).
 */
namespace Flex.Client.Components.ProgressIndicator;

public class IndicatorOptions
{
	public IndicatorChildContentHideModes ChildContentHideMode { get; set; }
	public Type IndicatorTemplate { get; set; } = typeof(DefaultTemplate);
}
