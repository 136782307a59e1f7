/*
 * Equality comparer for Acknowledgments that matches on UniqueKey plus AcknowledgmentText, so
 * hash-based collections treat separately created but matching objects as one entry.
 */
using System;
using System.Collections.Generic;

namespace Flex.API.DataObjects.Settings.Helpers
{
    internal class AcknowledgmentComparer : IEqualityComparer<Acknowledgments>
    {
        public bool Equals(Acknowledgments x, Acknowledgments y)
        {
            return ReferenceEquals(x, y) || x is not null && y is not null && x.UniqueKey.Equals(y.UniqueKey) && object.Equals(x.AcknowledgmentText, y.AcknowledgmentText);
        }

        public int GetHashCode(Acknowledgments obj)
        {
            var hashAck = obj.UniqueKey.GetHashCode();
            // A null text hashes to 0, consistent with object.Equals treating two null texts as
            // equal.
            var hashText = obj.AcknowledgmentText == null ? 0 : obj.AcknowledgmentText.GetHashCode();

            return hashAck ^ hashText;
        }
    }
}
