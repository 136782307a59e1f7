using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents a KeycardBiometric record.
    /// </summary>
    public class KeycardBiometric
    {
        /// <summary>
        /// MinScore is the only column set explicitly. Template stays null until assigned.
        /// </summary>
        public KeycardBiometric()
        {
            this.MinScore = 0;
        }

        /// <summary>
        /// Database column KeyCardID in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual int KeyCardID { get; set; }

        /// <summary>
        /// Database column BIOType in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual int BIOType { get; set; }

        /// <summary>
        /// Database column Flags in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual int Flags { get; set; }

        /// <summary>
        /// Database column MinScore in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual int MinScore { get; set; }

        /// <summary>
        /// Database column TemplateSize in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual int TemplateSize { get; set; }

        /// <summary>
        /// Database column Template in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual byte[] Template { get; set; }

        /// <summary>
        /// Database column DateAdded in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual DateTime DateAdded { get; set; }

        /// <summary>
        /// Database column DateUpdated in table cpodbo.Flex_KeycardBiometrics
        /// </summary>
        public virtual DateTime DateUpdated { get; set; }

        /// <summary>
        /// A biometric is identified by the card and biometric type. Template, MinScore and the
        /// dates are ignored, so two templates of one type for one card count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            KeycardBiometric p = obj as KeycardBiometric;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.KeyCardID.Equals(p.KeyCardID) == false)
            {
                return false;
            }
            if (this.BIOType.Equals(p.BIOType) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, KeyCardID=100 and BIOType=2 give 13*7+100=191, then 191*7+2=1339.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + KeyCardID.GetHashCode();
            hash = hash * 7 + BIOType.GetHashCode();
            return hash;
        }

    }
}
