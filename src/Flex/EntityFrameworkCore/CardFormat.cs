/*
 * Describes one card format: a facility code, an offset, a function ID, flags and a set of length
 * and location pairs (FCLen/FCLoc, CHLen/CHLoc, ICLen/ICLoc, POLen/POLoc, plus PELoc). It also
 * carries a default marker, an optional AxisControllerCardFormat reference and the ControllerCard
 * links that tie the format to controllers. There is no Equals override, so instances compare by
 * reference.
 */
using System.Collections.Generic;

namespace Flex.EntityFrameworkCore
{
    public class CardFormat
    {
        public CardFormat()
        {

            // Every nullable field is set to 0 rather than left null, so a fresh instance reads as
            // zeros and null appears only when a caller assigns it. Description is not set here
            // and starts null.
            this.TableNumber = (short)0;
            this.FacilityCode = 0;
            this.Offset = 0;
            this.FunctionID = (short)0;
            this.Flags = (short)0;
            this.FCLen = (short)0;
            this.FCLoc = (short)0;
            this.CHLen = (short)0;
            this.CHLoc = (short)0;
            this.ICLen = (short)0;
            this.ICLoc = (short)0;
            this.BitsorMinDigits = (short)0;
            this.PELenorMaxDigits = (short)0;
            this.PELoc = (short)0;
            this.POLen = (short)0;
            this.POLoc = (short)0;
            this.UseAsDefault = 0;
            // The list of links starts empty, so callers can add to it without a null check.
            this.ControllerCards = new List<ControllerCard>();
        }

        public virtual int CardFormatID { get; set; }
        public virtual string Description { get; set; }
        public virtual System.Nullable<short> TableNumber { get; set; }
        public virtual System.Nullable<int> FacilityCode { get; set; }
        public virtual System.Nullable<int> Offset { get; set; }
        public virtual System.Nullable<short> FunctionID { get; set; }
        public virtual System.Nullable<short> Flags { get; set; }
        public virtual System.Nullable<short> FCLen { get; set; }
        public virtual System.Nullable<short> FCLoc { get; set; }
        public virtual System.Nullable<short> CHLen { get; set; }
        public virtual System.Nullable<short> CHLoc { get; set; }
        public virtual System.Nullable<short> ICLen { get; set; }
        public virtual System.Nullable<short> ICLoc { get; set; }
        public virtual System.Nullable<short> BitsorMinDigits { get; set; }
        public virtual System.Nullable<short> PELenorMaxDigits { get; set; }
        public virtual System.Nullable<short> PELoc { get; set; }
        public virtual System.Nullable<short> POLen { get; set; }
        public virtual System.Nullable<short> POLoc { get; set; }
        public virtual System.Guid UniqueKey { get; set; }
        public virtual int UseAsDefault { get; set; }
        /// <summary>
        /// This single reference is not set in the constructor and starts null, unlike the list
        /// below it.
        /// </summary>
        public virtual AxisControllerCardFormat AxisControllerCardFormat { get; set; }
        public virtual IList<ControllerCard> ControllerCards { get; set; }
    }
}
