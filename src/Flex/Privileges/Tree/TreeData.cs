using System.Collections.Generic;
using System.Linq;
// ReSharper disable CheckNamespace

namespace Flex.Privileges.Tree
{
    using Newtonsoft.Json;
    /// <summary>
    /// The TreeData class contains rights strings, sorting index values  and other information necessary to create a visual rights tree structure. 
    /// </summary>
    public class TreeData
    {
        /// <summary>
        /// The default constructor which initializes the <see cref="TreeData"/> class.
        /// </summary>
        public TreeData()
        {
            // Rights is never null for a fresh node, so children can be added without a check.
            Rights = new List<TreeData>();
            // 999 places nodes without an explicit index after the indexed ones.
            SortingIndex = 999;
        }

        /// <summary>
        /// A constructor which initializes the <see cref="TreeData"/> class.
        /// </summary>
        public TreeData(string description, TreeData parent) : this()
        {
            // The description doubles as the folder name that FindNode matches on.
            Description = description;
            // Parent is only a back-reference here; the caller must also add this node to
            // parent.Rights.
            Parent = parent;
        }

        /// <summary>
        /// Gets or sets the description. The description will render as text in the visual browser tree structure.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the image. The image will render next to the text in the visual browser tree structure if set.
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// To support general JSON data export, the Parent TreeData node can be ignored for the serialization process and 
        /// avoid serialization of nested loops.
        /// </summary>
        [JsonIgnore]
        public TreeData Parent { get; set; }

        /// <summary>
        /// Get or set the rights path. The rights path basically defines in which sub-tree-folder the right can be located.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Get or set a holder for right data (which are in this use-case from type ValueTreeData instances).
        /// </summary>
        public virtual List<TreeData> Rights { get; set; }

        /// <summary>
        /// Gets or sets the sorting index. It is ignored for the JSON serialization process.
        /// </summary>
        [JsonIgnore]
        public int SortingIndex { get; set; }

        /// <summary>
        /// Sorts the right list by its sorting index.
        /// </summary>
        public void Sort()
        {
            // OrderBy is stable, so nodes with equal indexes keep their insertion order. The list
            // is replaced rather than sorted in place.
            Rights = new List<TreeData>(Rights.OrderBy(p => p.SortingIndex));
        }
    }
}
