/*
 * Keeps validation messages from the server in its own message store on the cascading EditContext,
 * so the form's validation displays show them beside client-side errors. These errors stay until
 * the form validates again, which clears all of them, or until the user edits a field, which
 * clears only that field's messages.
 */
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Validation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Flex.Client.Components.Shared;

/// <summary>
///     This component allows for back-end validation errors to get shown
///     within a blazor EditForm
/// </summary>
public class ServerSideValidator : ComponentBase
{
    private ValidationMessageStore _messageStore;

    [CascadingParameter] private EditContext CurrentEditContext { get; set; }

    protected override void OnInitialized()
    {
        if (CurrentEditContext == null)
            throw new InvalidOperationException(
                $"{nameof(ServerSideValidator)} requires a cascading " +
                $"parameter of type {nameof(EditContext)}. For example, you can use {nameof(ServerSideValidator)} " +
                $"inside an {nameof(EditForm)}.");

        _messageStore = new ValidationMessageStore(CurrentEditContext);

        CurrentEditContext.OnValidationRequested += (_, _) => _messageStore.Clear();
        CurrentEditContext.OnFieldChanged += (_, e) => _messageStore.Clear(e.FieldIdentifier);
    }

    /// <summary>
    /// Each dictionary key must match a model property name because it becomes the FieldIdentifier,
    /// and every string in its list becomes one message on that field.
    /// </summary>
    public void DisplayErrors(Dictionary<string, List<string>> errors)
    {
        foreach (var err in errors)
            _messageStore.Add(CurrentEditContext.Field(err.Key), err.Value);

        // Without this notification the ValidationMessage and ValidationSummary components would
        // not redraw to show the added messages.
        CurrentEditContext.NotifyValidationStateChanged();
    }

    public void DisplayErrors(JSendResponse response)
    {
        if (!response.HasFailedValidation())
            return;

        var errors = response.Deserialize<ValidationError[]>();

        foreach (var err in errors)
            _messageStore.Add(CurrentEditContext.Field(err.Field), err.Message);

        CurrentEditContext.NotifyValidationStateChanged();
    }
}
