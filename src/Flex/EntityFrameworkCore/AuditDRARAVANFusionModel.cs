/*
 * Second context type over the shared base model, with its own options type.
 */
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore;

public class AuditDraravanFusionModel : BaseDraravanFusionModel
{
    public AuditDraravanFusionModel(DbContextOptions<AuditDraravanFusionModel> options) : base(options)
    {
    }
}
