using System.ComponentModel;
using Flex.Privileges;
using Flex.Privileges.Attributes;
using Flex.Privileges.Enumerators;

namespace Flex.Authorization
{
    /// <summary>
    /// One right of the operator, decoded from the profile's rights bits (see RightsDetail).
    /// </summary>
    public interface IRightsDetail
    {
        RightType TypeOfRight { get; }

        TreeAttribute Tree { get; }

        SecondaryAttribute Secondary { get; }

        DescriptionAttribute Description { get; }

        IgnoreAttribute Ignore { get; }

        int Value { get; }

        OperatorPermission Permission { get; }

        bool IsRequired();

        bool HasPermission();

        bool HasPermission(string httpMethod);

        bool CanRead();

        bool CanWrite();

        string ReadOnlyDxAttr();
    }
}
