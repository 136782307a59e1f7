/*
 * Turns an operator's rights bit array into OperatorRight records. ToOperatorRights walks every
 * UserRights value and calls GetRight on each one. GetRight reads the right's attributes to decide
 * whether the right is shown, and ValueToInt decides whether it is read as a boolean or as a
 * multi-valued bitset.
 */
using Flex.API.DataObjects;
using Flex.Privileges.Attributes;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RightType = Flex.API.DataObjects.RightType;

namespace Flex.Privileges
{
    public static class UserRightsExtensions
    {
        public static OperatorRight GetRight(this UserRights userRight, BitArray rights)
        {   //If its not a tree permission or ignored permission
            var privileges = userRight.GetAttributes<Attribute>();
            var description = privileges.FirstOrDefault(p => p is DescriptionAttribute) as DescriptionAttribute;
            var tree = privileges.FirstOrDefault(p => p is TreeAttribute) as TreeAttribute;
            var exclude = privileges.FirstOrDefault(p => p is IgnoreAttribute);
            // Only rights with both a Tree and a Description attribute, and no Ignore attribute,
            // produce a record.
            if (exclude != null || tree == null || description == null)
                return null;

            //Decipher the enumeration bits into a rights (0,1,2)
            var values = privileges.FirstOrDefault(p => p is AvailableValuesAttribute) as AvailableValuesAttribute;
            // Both values come back from ValueToInt, and the data type picks which one is used.
            var (dataType, boolValue, intValue) = userRight.ValueToInt(rights);
            switch (dataType)
            {
                case ControlType.Boolean:
                {
                    return new OperatorRight { 
                        Right = userRight, 
                        Type = RightType.Boolean, 
                        Value = boolValue 
                    };
                }
                case ControlType.Bitset:
                {
                    if (values is null)
                    {
                        // The stored value is shifted down by one and floored at 0. Example: 2
                        // becomes state 1, while both 0 and 1 become state 0.
                        return new OperatorRight { 
                            Right = userRight, 
                            Type = RightType.ReadWrite, 
                            Value = (ReadWriteState)(intValue == 0 ? 0 : intValue - 1) 
                        };
                    }
                    else
                    {
                        // A right with listed available values keeps its raw number as the
                        // selected option.
                        return new OperatorRight
                        {
                            Right = userRight,
                            Type = RightType.Selection,
                            Value = intValue,
                        };
                    }
                }
            }
            // Any other data type gives no record.
            return null;
        }
        public static IEnumerable<OperatorRight> ToOperatorRights(this BitArray self)
        {
            if (self == null)
                return Array.Empty<OperatorRight>();

            Func<OperatorRight, bool> predicate = (OperatorRight right) => right != null;
            // The nulls from skipped rights are dropped, so the result holds only displayable
            // rights.
            return Enum.GetValues(typeof(UserRights)).Cast<UserRights>().Select(item => GetRight(item, self)).Where(predicate);
        }
    }
}
