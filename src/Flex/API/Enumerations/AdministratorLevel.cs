/*
 * Lists administrator levels, numbered from none (0) up to system (3).
 */
namespace Flex.API.Enumerations
{
    public enum AdministratorLevel
    {
        None = 0,
        Local = 1,
        Regional = 2,
        System = 3
    }
}
