// Namespaces that files import but that hold no type of their own.
namespace Flex.Common.Security.Jwt { }
