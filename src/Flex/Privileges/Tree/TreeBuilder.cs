/*
 * Turns the UserRights enumeration into a tree of folders and right leaves. Each enum value that
 * carries a Description and a Tree attribute, and no Ignore attribute, has its backslash-separated
 * folder path walked from one shared root. The walk creates only the folders that are missing,
 * then the right gets a ValueTreeData or SelectionTreeData leaf chosen by its control type.
 * Children are re-sorted by SortingIndex after every insert, and the root's children are returned.
 * Folder image URLs come from a URL helper built for the current action context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Flex.Privileges.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

// ReSharper disable  once CheckNamespace
namespace Flex.Privileges.Tree
{
    /// <summary>
    /// Class TreeBuilder.
    /// </summary>
    public class TreeBuilder
    {
        /// <summary>
        /// Finds the node.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>TreeData.</returns>
        private static TreeData FindNode(string path, TreeData parent)
        {
            // Searches depth first and checks each node before its children; a node matches when
            // either its Path or its Description equals the given text.
            if (parent == null)
                return null;

            if (parent.Path == path)
                return parent;

            if (parent.Description == path)
                return parent;

            // Children are searched in list order, and the search stops at the first subtree that
            // returns a match; a node with no children yields null.
            return parent.Rights.Select(node => FindNode(path, node)).FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// Builds the rights tree.
        /// </summary>
        /// <param name="provider"></param>
        /// <returns>IEnumerable&lt;TreeData&gt;.</returns>
        public IEnumerable<TreeData> BuildTreeData(IServiceProvider provider)
        {
            // Every declared UserRights value is processed in the order Enum.GetValues returns,
            // which is ascending by underlying value.
            return BuildTreeData(provider, Enum.GetValues(typeof(UserRights)));
        }

        /// <summary>
        /// Builds the tree path.
        /// </summary>
        /// <param name="helper">The URL helper.</param>
        /// <param name="path">The path.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="image">The image.</param>
        /// <param name="rootImage">The root image.</param>
        /// <param name="sortingIndex">The sorting index.</param>
        /// <returns>TreeData.</returns>
        private static TreeData BuildTreePath(IUrlHelper helper, string path, TreeData parent, string image, string rootImage, params int[] sortingIndex)
        {
            // Counts path levels, so that level n takes sortingIndex[n] when its folder is
            // created.
            int index = 0;
            while (true)
            {
                string currentPath;
                // Each pass takes the text before the first backslash: "A\B\C" is handled as "A",
                // then "B", then "C", and path is empty after the last pass.
                int pos = path.IndexOf(@"\", StringComparison.Ordinal);
                if (pos == -1)
                {
                    currentPath = path;
                    path = string.Empty;
                }
                else
                {
                    currentPath = path.Substring(0, pos);
                    path = path.Substring(pos + 1, path.Length - (pos + 1));
                }

                // An existing child is reused when its Path or Description equals the segment. New
                // folders set only Description, so later rights that share a prefix find them that
                // way.
                TreeData rightsTree = parent.Rights.FirstOrDefault(node => node.Path == currentPath || node.Description == currentPath);
                if (rightsTree == null)
                {
                    // rootImage applies only at the first level, because it is cleared after the
                    // first pass; deeper folders use image.
                    string currentImage = string.IsNullOrEmpty(rootImage) ? image : rootImage;
                    rightsTree = new TreeData(currentPath, parent)
                    {
                        Image = helper.Content("~/Images/rights/" + currentImage)
                    };
                    // A folder deeper than the sortingIndex entries keeps the default index 999.
                    if (sortingIndex.Any() && sortingIndex.Length > index)
                    {
                        rightsTree.SortingIndex = sortingIndex[index];
                    }

                    parent.Rights.Add(rightsTree);
                    // Sort replaces Rights with a new list ordered by SortingIndex; OrderBy is
                    // stable, so equal indexes keep their insertion order.
                    parent.Sort();
                }

                // A trailing backslash ends the walk at the last named folder, while an empty path
                // argument creates or reuses a folder with an empty description.
                if (string.IsNullOrEmpty(path))
                {
                    return rightsTree;
                }

                index++;
                // The folder that was found or created becomes the parent for the next segment.
                parent = rightsTree;
                rootImage = string.Empty;
            }
        }

        /// <summary>
        /// Builds the rights tree.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="userRights">User rights to process</param>
        /// <returns>IEnumerable&lt;TreeData&gt;.</returns>
        private static IEnumerable<TreeData> BuildTreeData(IServiceProvider provider, IEnumerable userRights)
        {
            // Neither service is null-checked, so the provider must supply IActionContextAccessor
            // and IUrlHelperFactory.
            IActionContextAccessor accessor = provider.GetService<IActionContextAccessor>();
            IUrlHelper urlHelper = provider.GetService<Microsoft.AspNetCore.Mvc.Routing.IUrlHelperFactory>().GetUrlHelper(accessor.ActionContext);
            var rootNode = new TreeData();
            // Casting each boxed item to UserRights requires the sequence to hold only UserRights
            // values.
            foreach (UserRights userRight in userRights)
            {
                Attribute[] attributes = userRight.GetAttributes<Attribute>();

                DescriptionAttribute description = attributes.FirstOrDefault(p => p is DescriptionAttribute) as DescriptionAttribute;
                Attributes.TreeAttribute treeAttribute = attributes.FirstOrDefault(p => p is Attributes.TreeAttribute) as Attributes.TreeAttribute;
                Attributes.IgnoreAttribute ignore = attributes.FirstOrDefault(p => p is Attributes.IgnoreAttribute) as Attributes.IgnoreAttribute;
                Attributes.HideIfDefaultAttribute defaultVisible = attributes.FirstOrDefault(p => p is Attributes.HideIfDefaultAttribute) as Attributes.HideIfDefaultAttribute;

                // Values that lack a Description or Tree attribute, or that carry Ignore, are left
                // out of the tree entirely.
                if (ignore == null && treeAttribute != null && description != null)
                {
                    // LookupDescription is called with the provider before Description is read, so
                    // the looked-up text is used.
                    if (description is Attributes.DescriptionLookup lookup)
                    {
                        lookup.LookupDescription(provider);
                    }
                    string desc = description.Description;

                    // With HideIfDefault present, a right whose description IsDefaultDescription
                    // reports as default is left out; without that attribute, the check is
                    // skipped.
                    if (defaultVisible == null || !userRight.IsDefaultDescription(desc))
                    {
                        // The path is walked from the root one folder at a time, so only missing
                        // folders are built.
                        TreeData topNode = BuildTreePath(urlHelper, treeAttribute.FullPath, rootNode, treeAttribute.Image, treeAttribute.RootImage, treeAttribute.Index);

                        ValueTreeData rightInfo;
                        // CheckBox gives a Boolean leaf. ComboBox gives a Selection leaf when
                        // AvailableValues is present and Secondary is absent, and a ReadWrite leaf
                        // otherwise.
                        switch (treeAttribute.ControlType)
                        {
                            case Enumerators.ControlType.CheckBox:
                                {
                                    rightInfo = new ValueTreeData(userRight, topNode)
                                    {
                                        Description = desc,
                                        Type = ValueTreeData.ValueType.Boolean
                                    };
                                    break;
                                }

                            case Enumerators.ControlType.ComboBox:
                                {
                                    if (!(attributes.FirstOrDefault(p => p is Attributes.SecondaryAttribute) is Attributes.SecondaryAttribute))
                                    {
                                        if (!(attributes.FirstOrDefault(p => p is Attributes.AvailableValuesAttribute) is Attributes.AvailableValuesAttribute availableValues))
                                        {
                                            rightInfo = new ValueTreeData(userRight, topNode)
                                            {
                                                Description = desc,
                                                Type = ValueTreeData.ValueType.ReadWrite
                                            };
                                        }
                                        else
                                        {
                                            rightInfo = new SelectionTreeData(userRight, topNode, availableValues.Values)
                                            {
                                                Description = desc
                                            };
                                        }
                                    }
                                    else
                                    {
                                        rightInfo = new ValueTreeData(userRight, topNode)
                                        {
                                            Description = desc,
                                            Type = ValueTreeData.ValueType.ReadWrite
                                        };
                                    }
                                    break;
                                }
                            default:
                                // Any other control type skips the right, but the folders already
                                // built for its path stay in the tree.
                                continue;
                        }
                        // The leaf takes the last Index entry for its place among its siblings;
                        // with no entries it keeps 999.
                        if (treeAttribute.Index.Any())
                        {
                            rightInfo.SortingIndex = treeAttribute.Index.Last();
                        }
                        topNode.Rights.Add(rightInfo);
                        // Re-sorting after each add keeps every folder's children ordered as
                        // rights arrive in enum order.
                        topNode.Sort();
                    }
                }
            }

            // Only the root's children are returned, copied into a new list sorted by
            // SortingIndex. The top-level folders still have Parent set to the dropped root node.
            return new List<TreeData>(rootNode.Rights.OrderBy(p => p.SortingIndex));
        }

    }
}
