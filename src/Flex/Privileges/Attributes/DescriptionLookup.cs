using System.ComponentModel;
using Flex.Privileges.Description_Lookups;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Privileges.Attributes
{
 /// <summary>
 /// DescriptionLookup is a DescriptionAttribute that returns the Description value from an ADescriptionLookup 
 /// ADescriptionLookups must be able to be Dependency Injected.
 /// </summary>
 public class DescriptionLookup : DescriptionAttribute
 {
  public DescriptionLookup() { }
  public DescriptionLookup(string description) : base(description) { }
  /// <summary>
  /// sets the type of ADescriptionLookup that will override the default description
  /// </summary>
  public Type Lookup { get; set; }
  /// <summary>
  /// sets the key for the lookup, if lookup is null this will not be used
  /// </summary>
  public string Key { get; set; }
  /// <summary>
  /// returns the default description assigned
  /// </summary>
  public string Default { get { return this.DescriptionValue; } set { DescriptionValue = value; } }
  /// <summary>
  /// returns the Description value, this value will be checked against the Lookup type, if it does not exist we use the default
  /// </summary>
  public override string Description
  {
   get
   {
    // Never returns null, so callers can compare the result without null checks.
    return DescriptionValue == null ? string.Empty : DescriptionValue;
   }
  }

  /// <summary>
  /// if a lookup type is defined we will try to find an instance of the lookup type and call it's lookup function to get the value back.
  /// NOTE: there must be an implmentation of the DraravanFusionModel as the lookup functions expect a Dependency Injected DraravanFusionModel
  /// </summary>
  /// <param name="provider">ServiceProvider, should contain a DraravanFusionModel implmentation</param>
  public void LookupDescription(IServiceProvider provider)
  {
   // Resets to the default first, so any early return leaves the default description.
   DescriptionValue = Default;
   if (Lookup == null)
   {
    return;
   }

   // Only the base type itself or a direct subclass passes; a subclass two levels down is skipped.
   if (Lookup != typeof(ADescriptionLookup) && Lookup.BaseType != typeof(ADescriptionLookup))
   {
    return;
   }

   // Uses a registered service if there is one, otherwise builds the type with the provider
   // supplying constructor arguments such as the database context.
   var lookup = ActivatorUtilities.GetServiceOrCreateInstance(provider, Lookup) as ADescriptionLookup;
   if (lookup == null)
   {
    return;
   }

   var desc = lookup.Lookup(Key);

   // An empty lookup result keeps the default description.
   DescriptionValue = (string.IsNullOrEmpty(desc)) ? Default : desc;
  }
 }
}
