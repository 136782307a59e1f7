namespace Flex.Client.Components.ProgressIndicator
{
    /// <summary>
    /// The default mode is to simply add a "display: none" style to <see cref="Flex.Client.Components.ProgressIndicator.ProgressIndicator"/>
    /// when it's not in use. Some users may have issues with this where the home component has any animations that don't play
    /// through correctly a second time. In this case, you can change <see cref="IndicatorOptions.HomeComponentHideMode"/> to <see cref="CssVisibilityHidden"/>
    /// to avoid the problem. However, this will leave text rendered in the home component which could be a cross application scripting
    /// vulnerability in some cases.
    ///
    /// Finally, you can also set <see cref="IndicatorOptions.HomeComponentHideMode"/> to <see cref="RemoveFromTree"/>. This will remove
    /// the progress indicator from the render tree all together when not running a task. This resolves the animation issue and also
    /// prevents text from rendering.
    /// </summary>
    public enum IndicatorChildContentHideModes
    {
        /// <summary>
        /// Zero value, so an unset HomeComponentHideMode falls back to this mode.
        /// </summary>
        CssDisplayNone,
        CssVisibilityHidden,
        RemoveFromTree,
    }
}
