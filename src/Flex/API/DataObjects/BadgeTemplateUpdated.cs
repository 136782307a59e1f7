/*
 * Holds a badge template's name and the time it was last printed.
 */
using System;


namespace Flex.API.DataObjects
{
    public class BadgeTemplateUpdated
    {
        public DateTime LastPrinted { get; set; }
        public string TemplateName { get; set; }
    }
}
