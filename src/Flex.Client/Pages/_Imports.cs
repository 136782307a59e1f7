/*
 * Declares an empty component that requires an authorized user and renders inside MainLayout.
 */
using Flex.Client.Components.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Pages;

[Authorize]
[Layout(typeof(MainLayout))]
public class _Imports : ComponentBase { }
