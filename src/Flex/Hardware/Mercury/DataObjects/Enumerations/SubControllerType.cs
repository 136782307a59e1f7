/*
 * Enumerates subcontroller models by explicit numeric code; members are not declared in numeric
 * order.
 */
using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.Enumerations
{
    public enum SubControllerType
    {
        Rsc1 = 80,
        Isc16 = 81,
        Osc16 = 82,
        Rscdt = 83,
        Rsc2 = 84,
        RscD2 = 85,
        Rsc4502 = 86,
        RscIp = 87,
        RscD1 = 88,
        /// <summary>
        /// Values drop back here: 49 through 55 sit below the earlier block of 80 to 88.
        /// </summary>
        Grinx = 49,
        Salto = 50,
        Vrinx = 52,
        Vionx8 = 53,
        Gionx24 = 54,
        Aperio = 55,
        Virtual = 92,
        RsiBio = 98,
        Gareway = 101,
        Engage = 102,
        /// <summary>
        /// This group uses 33 to 36, lower still, so declaration order never implies ordering by
        /// value.
        /// </summary>
        Pw5K1R1 = 33,
        Pw5K1R2 = 34,
        Pw5K1In = 35,
        Pw5K1Out = 36,
        Pro22R2 = 221,
        Pro22In = 222,
        Pro2Out = 223,
        M52RP = 71,
        M52SRP = 72,
        M58RP = 76,
        M520In = 73,
        M516DO = 74,
        M516DOR = 75,
        M52K = 77,
        Inovonics = 104,
        Msacs = 140,
        MsI8S = 141,
        MsR8S = 142
    }
}
