/*
 * A Selection-type rights leaf whose choices are keyed by their position in the values given, so
 * "Low" and "High" become keys 0 and 1; repeated texts get separate keys.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Flex.Privileges.Tree
{
    internal class SelectionTreeData : ValueTreeData
    {
        public Dictionary<int, string> AvailableValues { get; set; } = new Dictionary<int, string>();

        public SelectionTreeData(UserRights userRight, TreeData parent, params string[] values) : base(userRight, parent)
        {
            Type = ValueType.Selection;
            for (int n = 0; n < values.Length; n++)
            {
                string value = values[n];
                AvailableValues.Add(n, value);
            }
        }
    }
}
