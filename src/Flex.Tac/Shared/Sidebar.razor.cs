using BlazorStrap;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;

namespace Flex.AspNetCore.Shared;

public partial class Sidebar
{
}
