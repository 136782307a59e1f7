/*
 * Decodes one UserRights entry from an operator's rights bit array into a usable permission
 * answer. The constructor reads the right's Tree, Secondary, Description and Ignore attributes,
 * takes the primary value from the bits, and optionally adds a secondary bit field. The query
 * methods then interpret Value according to whether the right is YesNo or ReadWrite.
 */
using Flex.Privileges;
using Flex.Privileges.Attributes;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace Flex.Authorization
{
    public class RightsDetail : IRightsDetail
    {
        #region Constructor

        /// <summary>
        /// Construction is internal, so instances come from within this assembly, such as the
        /// OperatorRightsStore indexer.
        /// </summary>
        internal RightsDetail(BitArray rights, UserRights right) => BreakoutRight(rights, right);

        #endregion

        #region Methods

        private void BreakoutRight(BitArray rights, UserRights right)
        {
            try
            {
                var attributes = right.GetAttributes<Attribute>();

                Description = attributes.FirstOrDefault(p => p is DescriptionAttribute) as DescriptionAttribute;
                Ignore = attributes.FirstOrDefault(p => p is IgnoreAttribute) as IgnoreAttribute;
                Tree = attributes.FirstOrDefault(p => p is TreeAttribute) as TreeAttribute;
                // Value extracts this right's primary bits from the array. Everything below
                // adjusts or interprets that number.
                Value = right.Value(rights);

                // A YesNo control returns here, so Secondary and Permission stay unset. A right
                // with no Tree attribute, or another control type, keeps the default TypeOfRight
                // and falls through.
                switch (Tree?.ControlType)
                {
                    case ControlType.ReadWrite:
                        TypeOfRight = RightType.ReadWrite;
                        break;
                    case ControlType.YesNo:
                        TypeOfRight = RightType.YesNo;
                        return;
                    default:
                        break;
                }

                Secondary = attributes.FirstOrDefault(p => p is SecondaryAttribute) as SecondaryAttribute;

                if (Secondary == null)
                {
                    Permission = (OperatorPermission)Value;
                    return;
                }

                // The secondary field is read at its own offset and width, and one more than its
                // value is added. For example, a primary Value of 0 with secondary bits holding 2
                // gives Value 3, which is then cast to OperatorPermission.
                var secondaryValue = rights.GetBits<int>(Secondary.Offset, Secondary.BitCount);

                Value += (secondaryValue + 1);
                // Any exception in decoding is swallowed, leaving the properties already assigned
                // and the rest at their defaults. The query methods then answer according to those
                // values.
                Permission = (OperatorPermission)Value;
            }
            catch
            {
                // ignored
            }
        }

        #endregion

        #region IRightsDetail

        public RightType TypeOfRight { get; set; }
        public TreeAttribute Tree { get; private set; }
        public SecondaryAttribute Secondary { get; private set; }
        public DescriptionAttribute Description { get; private set; }
        public IgnoreAttribute Ignore { get; private set; }
        public int Value { get; set; }
        public OperatorPermission Permission { get; private set; }
        public bool IsRequired() =>
            HasPermission();

        /// <summary>
        /// A YesNo right passes only with Value exactly 1. A ReadWrite right passes with any value
        /// above None. Any other TypeOfRight always yields false.
        /// </summary>
        public bool HasPermission()
        {
            switch (TypeOfRight)
            {
                case RightType.YesNo:
                    if (Value == 1)
                    {
                        return true;
                    }
                    break;
                case RightType.ReadWrite:
                    if (Value > (int)OperatorPermission.None)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }
        /// <summary>
        /// Maps HTTP verbs to access levels, ignoring case. DELETE, POST and PUT need write access:
        /// YesNo equal to 1 or ReadWrite equal to ReadWrite. GET uses the read test. Every other
        /// verb, such as PATCH or HEAD, returns false.
        /// </summary>
        public bool HasPermission(string httpMethod)
        {
            var method = httpMethod.ToLower();
            switch (method)
            {
                case "delete":
                case "post":
                case "put":
                    switch (TypeOfRight)
                    {
                        case RightType.YesNo:
                            if (Value == 1)
                            {
                                return true;
                            }
                            break;
                        case RightType.ReadWrite:
                            if (Value == (int)OperatorPermission.ReadWrite)
                            {
                                return true;
                            }
                            break;
                    }

                    break;
                case "get":
                    return HasPermission();
            }

            return false;
        }
        public bool CanRead()
        {
            switch (TypeOfRight)
            {
                case RightType.YesNo:
                    if (Value == 1)
                    {
                        return true;
                    }
                    break;
                case RightType.ReadWrite:
                    if (Value > (int)OperatorPermission.None)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Write access is stricter than read for ReadWrite rights, which need exactly the
        /// ReadWrite value. YesNo rights treat 1 as both read and write.
        /// </summary>
        public bool CanWrite()
        {
            switch (TypeOfRight)
            {
                case RightType.YesNo:
                    if (Value == 1)
                    {
                        return true;
                    }
                    break;
                case RightType.ReadWrite:
                    if (Value == (int)OperatorPermission.ReadWrite)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Produces the text fragment readOnly: true or readOnly: false, the inverse of CanWrite(),
        /// for inclusion in client-side component options.
        /// </summary>
        public string ReadOnlyDxAttr()
        {
            if (CanWrite())
            {
                return "readOnly: false";
            }

            return "readOnly: true";
        }
        #endregion
    }
}
