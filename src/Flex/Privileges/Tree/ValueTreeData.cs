using System.Collections.Generic;
using Newtonsoft.Json;
// ReSharper disable  once CheckNamespace

namespace Flex.Privileges.Tree
{
    /// <summary>
    /// The ValueTreeData extends the TreeData class with specialized content for directly accessible rights. A directly accessible right is usually called in the 
    /// constructor of a controller or class. Usually this is not the technical way to describe a rights structure, but the way which often appears in technical use-cases.
    /// </summary>
    /// <seealso cref="TreeData" />
    public class ValueTreeData : TreeData
    {
        /// <summary>
        /// The value type definies what type of value is under the right in the tree structure (see TreeData). In the JavaScript browser tool, the different types will render the related HTML controls (checkbox for boolean). 
        /// </summary>
        public enum ValueType
        {
            /// <summary>
            /// A Boolean ValueTreeData tree structure represents a flag which has a value (accessible through UserRight property) and a description.
            /// </summary>
            Boolean,
            /// <summary>
            /// A ReadWrite ValueTreeData tree structure reprents an internal single right-value or a value which is assigned automatically (through the Description - Attribute  value and the right name in the rights-enumeration).
            /// </summary>
            ReadWrite,
            /// <summary>
            /// A Selection ValueTreeData tree structure represents a dedicated list of available values. Each value has a Key, which will be stored in the rights table, and dedicated text, which the user can choose for get.
            /// </summary>
            Selection
        }

        /// <summary>
        /// The default constructor which initializes the <see cref="ValueTreeData"/> class.
        /// </summary>
        public ValueTreeData(UserRights userRight)
        {
            // This constructor does not call the base constructor with arguments, so SortingIndex
            // starts at 999.
            UserRight = userRight;
        }

        /// <summary>
        /// A constructor which initializes the <see cref="ValueTreeData"/> class.
        /// </summary>
        public ValueTreeData(UserRights userRight, TreeData parent) : this(userRight)
        {
            // Rights is overridden here and not given a value by this class, so it starts as null
            // on a value node.
            Parent = parent;
        }

        /// <summary>
        /// ValueTreeData is the endpoint of the rights-tree structure, so its childs are ignored for the JSON serialization process.
        /// </summary>
        [JsonIgnore]
        public override List<TreeData> Rights { get; set; }

        /// <summary>
        /// The UserRight refers to the UserRights enumeration. The attribute UserRight usually outputs the number (value) of this UserRights enumeration.
        /// </summary>
        public UserRights UserRight { get; }

        /// <summary>
        /// The type defines which kind of value the right holds. Usually this is assumed to be a boolean value.
        /// The JavaScript rights tool will adapt the necessary controls, so the end-user can see controls matching to the content. 
        /// For boolean, a checkbox will be drawn, for ReadWrite a textbox, for Selection a control with dedicated selection.
        /// </summary>
        public ValueType Type { get; set; }
    }
}
