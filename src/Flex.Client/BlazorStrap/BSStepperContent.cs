/*
 * Concrete stepper content component; its behaviour comes entirely from CodeBSStepperContent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;
namespace BlazorStrap;
[Authorize]
public class BSStepperContent : CodeBSStepperContent
{
}
