namespace Flex.Client.Components.IntroJs.Models
{
    /// <summary>
    /// Represents one of the four major directions.
    /// </summary>
    public enum IntroJsPosition
    {
        /// <summary>
        /// Numbers are explicit, so reordering members leaves each direction's value unchanged.
        /// </summary>
        Top    = 0,
        Left   = 1,
        Bottom = 2,
        Right  = 3
    }
}
