using Flex.Hardware.DataObjects;
using System.Runtime.CompilerServices;

namespace System.Collections.Generic
{
    /// <summary>
    /// Lazy depth-first flattening; nothing runs until the result is enumerated.
    /// </summary>
    public static partial class EnumerableExtension
    {
        /// <summary>
        /// Flattens an IEnumerable of HardwareTreeItem. Adapted from https://stackoverflow.com/questions/3737787/recursively-flatten-net-collection-properties-into-another-collection
        /// </summary>
        public static IEnumerable<HardwareTreeItem> FlattenTree(this IEnumerable<HardwareTreeItem> source)
        {
            // Initialize a linked list with the source items.
            LinkedList<HardwareTreeItem>? list = new LinkedList<HardwareTreeItem>(source);

            // Each pass yields one node, so the output is pre-order. For a tree A(B(C),D), E the
            // order is A, B, C, D, E.
            while (list.Count > 0)
            {
                // Remove the first recursive element from the list and return it.
                HardwareTreeItem? item = list.First!.Value;
                // The parent is yielded before its children are expanded, so a consumer that stops
                // early never pays for the subtrees.
                yield return item;

                // Removal happens after the yield, so the list still holds the item while the
                // caller inspects it.
                list.RemoveFirst();

                // Locate the next node in the list of nodes.
                LinkedListNode<HardwareTreeItem>? nextNode = list.First;

                // Check if this tree has any children.
                if (item is HardwareTreeCollection<HardwareTreeItem> collection)    // Cast has to be to an HardwareTreeCollection<HardwareTreeItem>
                {
                    // Iterate over all children and add them to the list of nodes at the
                    // correct location.
                    if (collection.Items is not null)
                    {
                        // Inserting each child before the same next node keeps the children in
                        // their original order, ahead of the parent's following siblings.
                        foreach (HardwareTreeItem newItem in collection.Items)
                        {
                            // Check if any nodes are still left in the linked list.
                            if (nextNode is not null)
                            {
                                // Add children before this entry. We will reach this tree entry again
                                // after all child entries have been recursively iterated.
                                list.AddBefore(nextNode, newItem);
                            }
                            else // Last element of the vector, we are at the end of the bottom hierarchical level.
                            {
                                // With nothing left after the item, AddLast in sequence also keeps
                                // the children in their original order.
                                list.AddLast(newItem);
                            }
                        }
                    }
                }
            }
        }

    }
}
