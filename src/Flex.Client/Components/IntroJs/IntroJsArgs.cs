/*
 * Holds a nullable current step number and a nullable direction string.
 */
namespace Flex.Client.Components.IntroJs;
public class IntroJsArgs
{
    public int? CurrentStep { get; set; }
    public string? Direction { get; set; }
}
