namespace Flex.Client.Services.Abstractions;

/// <summary>
/// A component whose loading state the <see cref="LoadStateProvider"/> tracks.
/// </summary>
public interface ILoadableComponent
{
    LoadState LoadState { get; }
}
