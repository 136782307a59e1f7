/*
 * Printer kinds, several named types plus a custom one, numbered from zero.
 */
namespace Flex.Client.DataObjects.Companion;

public enum TPrinterType
{
    ptFargo,
    ptNisca,
    ptMagicard,
    ptCustom,
    ptZebra
}
