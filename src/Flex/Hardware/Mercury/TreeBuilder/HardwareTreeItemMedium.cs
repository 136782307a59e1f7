/*
 * Declares a HardwareTreeItem subclass with no members of its own; all behaviour comes from the
 * base.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Flex.Hardware.Mercury.TreeBuilder
{
    public class  HardwareTreeItemMedium  : Flex.Hardware.DataObjects.HardwareTreeItem
    {
        public HardwareTreeItemMedium()
        {

        }
    }
}
