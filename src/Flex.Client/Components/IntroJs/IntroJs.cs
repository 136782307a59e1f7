namespace Flex.Client.Components.IntroJs;

/// <summary>
/// The guided tour service that AddIntroJs registers; the client starts no tour, so it has no
/// members yet.
/// </summary>
public class IntroJs
{
}

/// <summary>
/// The tour's events, registered beside <see cref="IntroJs"/>.
/// </summary>
public class IntroJsInteropEvents
{
}
