using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.Layout;

[Authorize]
public partial class Sidebar : ComponentBase
{

}
