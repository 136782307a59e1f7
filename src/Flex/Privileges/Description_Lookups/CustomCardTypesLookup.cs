/*
 * Resolves a numeric key to a card type description whose SystemType is 0, caching every result,
 * misses included as empty strings, in one static dictionary shared by all instances.
 */
using Flex.EntityFrameworkCore;

namespace Flex.Privileges.Description_Lookups
{
 public class CustomCardTypesLookup : ADescriptionLookup
 {
  static readonly Dictionary<string, string> StoredValues = new Dictionary<string, string>();
  public CustomCardTypesLookup(DraravanFusionModel context) : base(context) { }

  public override string Lookup(string key)
  {
   lock (StoredValues)
   {
    if (StoredValues.TryGetValue(key, out var cached)) { return cached; }
   }
   var ret = string.Empty;
   // A key that does not parse as an int returns empty and is never cached, so it is parsed again
   // on each call.
   if (!int.TryParse(key, out var id))
   {
    return ret;
   }
   var card = _context.DRARAVANCardTypes.FirstOrDefault(q => q.ID == id && q.SystemType == 0);
   if (card != null)
   {
    ret = card.Description;
   }
   lock (StoredValues)
   {
    StoredValues[key] = ret;
   }
   return ret;
  }
 }
}
