/*
 * Treats two CardMode objects as equal when their UniqueKey, Description and Multiplier all match,
 * and builds the hash from the same three fields so that equal modes share a hash.
 */
using Flex.EntityFrameworkCore;
using Flex.Liquid;

namespace Flex.API.DataObjects.Settings.Helpers;

internal class CardModeComparer : IEqualityComparer<CardMode>
{
    public bool Equals(
        CardMode x,
        CardMode y)
    {
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        if (x == null
            || y == null)
        {
            return false;
        }

        return x.UniqueKey.Equals(y.UniqueKey)
               && object.Equals(x.Description, y.Description)
               && x.Multiplier.Equals(y.Multiplier);
    }

    public int GetHashCode(CardMode obj)
    {
        var hashUniqueKey = obj.UniqueKey.GetHashCode();
        // A null Description hashes as 0, matching Equals, where two null descriptions compare
        // equal.
        var hashDescription = obj.Description == null ? 0 : obj.Description.GetHashCode();
        var hashMultiplier = obj.Multiplier.GetHashCode();
        return hashUniqueKey ^ hashDescription ^ hashMultiplier;
    }
}
