/*
 * Enumerates controller models, each with an explicit numeric code.
 */
using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.Enumerations
{
    public enum ControllerType
    {
        /// <summary>
        /// Unknown is minus one, below every defined code.
        /// </summary>
        Unknown = -1,
        Ssp = 0,
        Ssp_C = 1,
        Ssp_E = 2,
        Ssp_Aes = 3,
        Ssp_C_Aes = 4,
        Ssp_E_Aes = 5,
        Ssp_Null = 6,
        Ssp_Ep = 7,
        Ssp_D2 = 8,
        Ssp_D1 = 9,
        /// <summary>
        /// Codes are sparse from here on, so they cannot be treated as a contiguous range or array
        /// index.
        /// </summary>
        Ssp_Pim_1501 = 11,
        Ssp_M5IC = 13,
        Ssp_Ep4502 = 19,
        Ssp_MSICS = 22,
        Ssp_Pro22IC = 25,
        Ssp_Pw3K1IC = 30,
        Ssp_Pw5K1IC = 32,
        Ssp_Pw6K1IC = 40,
        Ssp_Prp32IC = 41,
        Ssp_SspDContx = 137
    }
}
