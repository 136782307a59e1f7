/*
 * Holds the settings of one card format as plain settable properties: a card mask, three parity
 * masks, facility code and card value limits, bit and byte reversal values, and a credential type.
 */
namespace Flex.Hardware.DataObjects
{
    /// <summary>
    /// Server side class for the CardFormat
    /// </summary>
    public class CardFormat
    {
        public string CardMask { get; set; }

        public int CredentialType { get; set; }

        public int DefaultFacilityCode { get; set; }

        public string Description { get; set; }
            
        public int Id { get; set; }

        /// <summary>
        /// A long, so maximum card values above the int range fit.
        /// </summary>
        public long MaxCardValue { get; set; }

        public int MaxFacilityCode { get; set; }

        public string ParityMask1 { get; set; }
        
        public string ParityMask2 { get; set; }
        
        public string ParityMask3 { get; set; }
        
        public int ReverseBits { get; set; }
        
        public int ReverseBytes { get; set; }
    }
}
