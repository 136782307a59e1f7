namespace Flex.Client.Components.IntroJs.Models;

/// <summary>
/// The tour's options, read from the "IntroJsOptions" configuration section.
/// </summary>
public class IntroJsOptions
{
}
