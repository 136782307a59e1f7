/*
 * Printer station options, numbered from zero: psIClass, then psProx.
 */
namespace Flex.Client.DataObjects.Companion;

public enum TPrinterStation
{
    psIClass,
    psProx,
}
