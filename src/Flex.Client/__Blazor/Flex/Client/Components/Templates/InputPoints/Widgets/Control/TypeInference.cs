/*
 * Helpers that add generic components to a render tree for widget markup: each opens the
 * component, sets its attributes under sequence numbers the caller passes, and closes it, so the
 * types of the arguments fix the component's T. The output-point toggle forwards to the
 * input-point one, so both build the same Toggle<T>.
 */
using BlazorStrap;
using DevExpress.Blazor;
using Flex.Client.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

// The type inference helpers that the Razor compiler writes beside a component that opens generic
// components; the widgets below were kept in their compiled form and call them.

namespace __Blazor.Flex.Client.Components.Templates.InputPoints.Widgets.Control
{
    internal static class TypeInference
    {
        /// <summary>
        /// T is inferred from __arg5, the Value, and the ValueChanged callback in __arg6 must take
        /// the same type.
        /// </summary>
        public static void CreateToggle_0<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, string __arg0, int __seq1, string __arg1, int __seq2, string __arg2,
            int __seq3, Color __arg3, int __seq4, Color __arg4, int __seq5, T __arg5, int __seq6, Action<T> __arg6)
        {
            // seq numbers the component frame and each __seqN one attribute; these stay fixed
            // across renders so diffing can match frames.
            __builder.OpenComponent<Toggle<T>>(seq);
            __builder.AddAttribute(__seq0, "Class", __arg0);
            __builder.AddAttribute(__seq1, "On", __arg1);
            __builder.AddAttribute(__seq2, "Off", __arg2);
            __builder.AddAttribute(__seq3, "OnColor", __arg3);
            __builder.AddAttribute(__seq4, "OffColor", __arg4);
            __builder.AddAttribute(__seq5, "Value", __arg5);
            __builder.AddAttribute(__seq6, "ValueChanged", __arg6);
            __builder.CloseComponent();
        }
    }
}

namespace __Blazor.Flex.Client.Components.Templates.OutputPoints.Widgets.Control
{
    internal static class TypeInference
    {
        public static void CreateToggle_0<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, string __arg0, int __seq1, string __arg1, int __seq2, string __arg2,
            int __seq3, Color __arg3, int __seq4, Color __arg4, int __seq5, T __arg5, int __seq6, Action<T> __arg6) =>
            InputPoints.Widgets.Control.TypeInference.CreateToggle_0(__builder, seq, __seq0, __arg0, __seq1, __arg1,
                __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5, __seq6, __arg6);
    }
}

namespace __Blazor.Flex.Client.Components.Templates.Macros.Widget.EventsTimeframe
{
    internal static class TypeInference
    {
        /// <summary>
        /// T comes from the element type of __arg0, the chart's Data.
        /// </summary>
        public static void CreateDxChart_0<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, IEnumerable<T> __arg0, int __seq1, RenderFragment __arg1)
        {
            __builder.OpenComponent<DxChart<T>>(seq);
            __builder.AddAttribute(__seq0, "Data", __arg0);
            __builder.AddAttribute(__seq1, "ChildContent", __arg1);
            // All attributes go between OpenComponent and CloseComponent.
            __builder.CloseComponent();
        }
    }
}
