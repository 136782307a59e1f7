/*
 * Hint positions coded as row times 3 plus column, giving 0 to 8; BottomRight, for instance, is
 * 1*3+1 = 4.
 */
namespace Flex.Client.Components.IntroJs.Models
{
    /// <summary>
    /// Specifies how to position a hint.
    /// </summary>
    public enum IntroJsHintPosition
    {
        TopMiddle   = (0 * 3) + 0,
        TopLeft     = (0 * 3) + 1,
        TopRight    = (0 * 3) + 2,

        BottomLeft  = (1 * 3) + 0,
        BottomRight = (1 * 3) + 1,
        BottomMiddle= (1 * 3) + 2,

        MiddleLeft  = (2 * 3) + 0,
        MiddleRight = (2 * 3) + 1,
        MiddleMiddle= (2 * 3) + 2,
    }
}
