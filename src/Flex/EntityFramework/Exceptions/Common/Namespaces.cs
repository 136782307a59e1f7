// Namespaces that files of this part import but from which nothing is used; no file declares them,
// and C# needs each imported namespace to exist. They hold no types.
// EntityFramework.Exceptions.Common is the namespace of the EntityFrameworkCore.Exceptions package,
// which is not served here; DraravanFusionModelExtensions only imports it.

namespace EntityFramework.Exceptions.Common { }
namespace Flex.Database.BaseClasses { }
namespace Flex.Database.CommandDefinition { }
namespace Flex.Database.LiftEntities { }
namespace Flex.Database.LogEntities { }
namespace Flex.DatabaseTools { }
namespace Flex.Domain.Entities { }
namespace Flex.Entities.Draravan { }
namespace Flex.Entities.Draravan.Flx { }
namespace Flex.EntityFrameworkCore.Metadata { }
namespace Flex.EntityFrameworkCore.SelfIdentify { }
namespace Flex.LogLib { }
namespace Flex.Model { }
namespace Flex.Model.DependencyInjection.Entities.Actions { }
namespace Flex.Models { }
namespace Flex.ServiceHost.Modules.Dispatch.Models.EF { }
namespace Flex.ServiceHost.Modules.Operator.Models.EF { }
namespace Flex.ServiceHost.Modules.System.Models.EF { }
namespace HidCheckTool.Models { }
