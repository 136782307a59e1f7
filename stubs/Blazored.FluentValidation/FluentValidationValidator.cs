// Stand-in for Blazored.FluentValidation (not served here): puts the messages of the model's
// FluentValidation validator into the EditContext, for the whole form and for each changed field.
using FluentValidation;
using FluentValidation.Internal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.FluentValidation
{
    public class FluentValidationValidator : ComponentBase, IDisposable
    {
        [CascadingParameter] private EditContext CurrentEditContext { get; set; }

        [Inject] private IServiceProvider ServiceProvider { get; set; }

        private EditContext _subscribed;
        private ValidationMessageStore _messages;

        protected override void OnParametersSet()
        {
            if (CurrentEditContext == null)
                throw new InvalidOperationException($"{nameof(FluentValidationValidator)} requires a cascading EditContext, as inside an EditForm.");
            if (ReferenceEquals(_subscribed, CurrentEditContext)) return;
            Unsubscribe();
            _subscribed = CurrentEditContext;
            _messages = new ValidationMessageStore(_subscribed);
            _subscribed.OnValidationRequested += OnValidationRequested;
            _subscribed.OnFieldChanged += OnFieldChanged;
        }

        private void OnValidationRequested(object sender, ValidationRequestedEventArgs e)
        {
            var result = Validate(_subscribed.Model, null);
            if (result == null) return;
            _messages.Clear();
            foreach (var error in result.Errors)
                _messages.Add(ToField(_subscribed.Model, error.PropertyName), error.ErrorMessage);
            _subscribed.NotifyValidationStateChanged();
        }

        private void OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            var field = e.FieldIdentifier;
            var result = Validate(field.Model, field.FieldName);
            if (result == null) return;
            _messages.Clear(field);
            foreach (var error in result.Errors)
                _messages.Add(field, error.ErrorMessage);
            _subscribed.NotifyValidationStateChanged();
        }

        /// <summary>Runs the validator of the model's type, for one property or all; null when it has none.</summary>
        private global::FluentValidation.Results.ValidationResult Validate(object model, string property)
        {
            var validator = FindValidator(model.GetType());
            if (validator == null) return null;
            var selector = property == null
                ? ValidatorOptions.Global.ValidatorSelectors.DefaultValidatorSelectorFactory()
                : new MemberNameValidatorSelector(new[] { property });
            var context = new ValidationContext<object>(model, new PropertyChain(), selector);
            // Validation is synchronous here, so a validator with async rules such as MustAsync
            // makes FluentValidation throw; the real component validates with ValidateAsync, both
            // for the form and for a field.
            return validator.Validate(context);
        }

        /// <summary>An IValidator of the type from the services, else the first validator class of it in the loaded assemblies.</summary>
        private IValidator FindValidator(Type modelType)
        {
            var validatorType = typeof(IValidator<>).MakeGenericType(modelType);
            if (ServiceProvider.GetService(validatorType) is IValidator registered) return registered;
            var found = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Array.Empty<Type>(); } })
                .FirstOrDefault(t => !t.IsAbstract && !t.IsGenericTypeDefinition && validatorType.IsAssignableFrom(t));
            return found == null ? null : (IValidator)ActivatorUtilities.GetServiceOrCreateInstance(ServiceProvider, found);
        }

        /// <summary>The field of a property path such as "Address.Street" or "Items[2].Name".</summary>
        private static FieldIdentifier ToField(object model, string path)
        {
            var parts = path.Split('.');
            for (var i = 0; i < parts.Length - 1 && model != null; i++)
            {
                var name = parts[i];
                var index = name.IndexOf('[');
                var value = model.GetType().GetProperty(index < 0 ? name : name[..index])?.GetValue(model);
                if (index >= 0 && value is System.Collections.IEnumerable items)
                    value = items.Cast<object>().ElementAtOrDefault(int.Parse(name[(index + 1)..^1]));
                if (value == null) return new FieldIdentifier(model, path);
                model = value;
            }
            return new FieldIdentifier(model, parts[^1]);
        }

        private void Unsubscribe()
        {
            if (_subscribed == null) return;
            _subscribed.OnValidationRequested -= OnValidationRequested;
            _subscribed.OnFieldChanged -= OnFieldChanged;
        }

        public void Dispose() => Unsubscribe();
    }
}
