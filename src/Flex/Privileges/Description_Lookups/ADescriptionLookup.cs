/*
 * Base for lookups that turn a string key into a description using an injected database context.
 */
using Flex.EntityFrameworkCore;

namespace Flex.Privileges.Description_Lookups
{
 public abstract class ADescriptionLookup
 {
  protected readonly DraravanFusionModel _context;
  public ADescriptionLookup(DraravanFusionModel context)
  {
   _context = context;
  }
  public abstract string Lookup(string key);
 }
}
