/*
 * Maps each tag kind to an HTML element name held in its Description attribute, with explicit
 * values 0 to 5.
 */
using System.ComponentModel;

namespace BlazorStrap
{
    public enum TagType
    {
        #region D

        [Description("blockquote")]
        BlockQuote = 0,
        [Description("canvas")]
        Canvas = 1,
        [Description("cite")]
        Cite = 2,
        [Description("code")]
        Code = 3,
        [Description("div")]
        Division = 4,

        #endregion

        #region H

        [Description("h5")]
        Header = 5,

        #endregion

        #region P

        /// <summary>
        /// With no explicit value, Paragraph follows Header and so equals 6.
        /// </summary>
        [Description("p")]
        Paragraph,

        #endregion
    }
}
