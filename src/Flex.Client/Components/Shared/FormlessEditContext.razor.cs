/*
 * Hands child content an EditContext as a fixed cascading value without rendering any form
 * element. The context is either the one passed in or one built around Model. OnParametersSet
 * picks or rebuilds the context and moves the validation listener onto it. BuildRenderTree
 * cascades the context and passes it to ChildContent. Validate, ValidationMessages and
 * MarkAsUnmodified forward to the same context, so they need OnParametersSet to have run first.
 * When TreeShakeValidation is true, any validation state change re-renders this component.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Shared
{
    public class FormlessEditContext : ComponentBase, IDisposable
    {
        private EditContext _fixedEditContext;
        private readonly EventHandler<ValidationStateChangedEventArgs> _validationStateChangedHandler;

        public FormlessEditContext()
        {
            // The handler is built once and kept in a field, so the same delegate instance can be
            // added and later removed; a fresh lambda on each subscription could never be
            // detached.
            _validationStateChangedHandler = (sender, eventArgs) =>
            {
                if (TreeShakeValidation)
                    StateHasChanged();
            };
        }

        [Parameter] public EditContext EditContext { set; get; }

        [Parameter] public object Model { set; get; }

        [Parameter] public RenderFragment<EditContext> ChildContent { set; get; }

        [Parameter] public bool TreeShakeValidation { set; get; }

        protected override void OnParametersSet()
        {
            // Comparing the two null checks rejects both cases at once: both null gives true ==
            // true, and both set gives false == false, so exactly one of EditContext or Model must
            // be supplied.
            if ((EditContext == null) == (Model == null))
                throw new InvalidOperationException($"EditForm requires a Model parameter, or an EditContext parameter, but not both.");

            // The context is rebuilt on the first call, on every call where an EditContext is
            // passed (even the same one), or when Model is a different reference. Detaching first
            // keeps at most one subscription.
            if (_fixedEditContext == null || EditContext != null || Model != _fixedEditContext.Model)
            {
                DetachValidationStateChangedListener();
                _fixedEditContext = EditContext ?? new EditContext(Model);
                _fixedEditContext.OnValidationStateChanged += _validationStateChangedHandler;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The context's hash code is used as the region's sequence number. A replaced context
            // yields a different number, so the renderer treats the subtree as new and recreates
            // the children instead of diffing them against the old context.
            builder.OpenRegion(_fixedEditContext.GetHashCode());
            builder.OpenComponent<CascadingValue<EditContext>>(0);
            // IsFixed stops consumers from tracking the value; this works because a new context
            // already forces a rebuild through the region above.
            builder.AddAttribute(0, "IsFixed", true);
            builder.AddAttribute(1, "Value", _fixedEditContext);
            builder.AddAttribute(2, "ChildContent", ChildContent?.Invoke(_fixedEditContext));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        public bool Validate()
        {
            return _fixedEditContext.Validate();
        }

        public IEnumerable<string> ValidationMessages => _fixedEditContext.GetValidationMessages();

        public void MarkAsUnmodified()
        {
            _fixedEditContext.MarkAsUnmodified();
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The listener is removed before the virtual Dispose, so a derived override runs with the
        /// handler already detached.
        /// </summary>
        void IDisposable.Dispose()
        {
            DetachValidationStateChangedListener();
            Dispose(disposing: true);
        }

        private void DetachValidationStateChangedListener()
        {
            if (_fixedEditContext != null)
            {
                _fixedEditContext.OnValidationStateChanged -= _validationStateChangedHandler;
            }
        }
    }
}
