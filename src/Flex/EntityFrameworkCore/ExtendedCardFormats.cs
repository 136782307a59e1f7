/*
 * Holds one card format definition: a credential type, the largest card and facility values, a
 * default facility code, a card mask, six parity mask strings, and ReverseBytes and ReverseBits
 * stored as ints. MaxCardValue is a long while MaxFacValue is an int, so card values can go past
 * the int range. The constructor starts DefFacCode, ReverseBytes and ReverseBits at 0.
 */
using System.ComponentModel;

namespace Flex.EntityFrameworkCore
{
    public class ExtendedCardFormats
    {
        public virtual int ID { get; set; }
        public virtual int CredentialType { get; set; }
        public virtual string? Description { get; set; }
        public virtual long MaxCardValue { get; set; }
        public virtual int MaxFacValue { get; set; }
        public virtual int DefFacCode { get; set; }
        public virtual string? CardMask { get; set; }
        public virtual string? ParityMask1 { get; set; }
        public virtual string? ParityMask2 { get; set; }
        public virtual string? ParityMask3 { get; set; }
        public virtual int ReverseBytes { get; set; }
        public virtual int ReverseBits { get; set; }
        public virtual string? ParityMask4 { get; set; }
        public virtual string? ParityMask5 { get; set; }
        public virtual string? ParityMask6 { get; set; }

        public ExtendedCardFormats()
        {
            DefFacCode = 0;
            ReverseBytes = 0;
            ReverseBits = 0;
        }
    }
}
