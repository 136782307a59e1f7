/*
 * Resolves a setting name to the first string value of the matching setting under a fixed station
 * name, caching every result, misses included as empty strings, in one static dictionary shared by
 * all instances.
 */
using Flex.EntityFrameworkCore;

namespace Flex.Privileges.Description_Lookups
{
 public class SettingsLookup : ADescriptionLookup
 {
  static readonly Dictionary<string, string> StoredValues = new Dictionary<string, string>();
  public SettingsLookup(DraravanFusionModel context) : base(context) { }

  public override string Lookup(string key)
  {
   lock (StoredValues) { if (StoredValues.TryGetValue(key, out var cached)) { return cached; } }
   var ret = string.Empty;
   var setting = _context.DRARAVANSettings.FirstOrDefault(q => q.SettingName == key && q.StationName == "GLOBALDNA");
   if (setting != null)
   {
    ret = setting.StringSetting1;
   }
   lock (StoredValues) { StoredValues[key] = ret; }
   return ret;
  }
 }
}
