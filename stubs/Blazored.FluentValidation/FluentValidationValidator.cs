// Stand-in for the Blazored.FluentValidation package, which the package source does not serve.
// Written from this project's callers: only the members they use.
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

/// <summary>
/// Placed inside an EditForm: runs the model's FluentValidation validator (the Validator parameter,
/// else the one registered for the model's type) when a field changes and when the form is
/// validated, and shows its messages through the form's ValidationMessageStore.
/// </summary>
public class FluentValidationValidator : ComponentBase, IDisposable
{
    [CascadingParameter] private EditContext CurrentEditContext { get; set; }

    [Inject] private IServiceProvider ServiceProvider { get; set; }

    [Parameter] public IValidator Validator { get; set; }

    private ValidationMessageStore _messages;

    protected override void OnInitialized()
    {
        if (CurrentEditContext == null)
            throw new InvalidOperationException($"{nameof(FluentValidationValidator)} must be placed inside an EditForm.");

        _messages = new ValidationMessageStore(CurrentEditContext);
        CurrentEditContext.OnValidationRequested += OnValidationRequested;
        CurrentEditContext.OnFieldChanged += OnFieldChanged;
    }

    /// <summary>Validates the whole model with the synchronous rules and shows the messages.</summary>
    public bool Validate()
    {
        var result = GetValidator().Validate(NewContext());
        Show(result, null);
        return result.IsValid;
    }

    /// <summary>Validates the whole model, asynchronous rules included, and shows the messages.</summary>
    public async Task<bool> ValidateAsync()
    {
        var result = await GetValidator().ValidateAsync(NewContext());
        Show(result, null);
        return result.IsValid;
    }

    private async void OnValidationRequested(object sender, ValidationRequestedEventArgs e) => await ValidateAsync();

    private async void OnFieldChanged(object sender, FieldChangedEventArgs e)
    {
        var result = await GetValidator().ValidateAsync(NewContext());
        Show(result, e.FieldIdentifier);
    }

    private IValidationContext NewContext() =>
        (IValidationContext)Activator.CreateInstance(typeof(ValidationContext<>).MakeGenericType(CurrentEditContext.Model.GetType()), CurrentEditContext.Model);

    private IValidator GetValidator()
    {
        var validator = Validator ?? (IValidator)ServiceProvider.GetService(typeof(IValidator<>).MakeGenericType(CurrentEditContext.Model.GetType()));
        return validator ?? throw new InvalidOperationException($"No validator found for {CurrentEditContext.Model.GetType().Name}.");
    }

    /// <summary>
    /// Replaces the messages of the whole form, or of one field when a field changed.
    /// </summary>
    private void Show(ValidationResult result, FieldIdentifier? field)
    {
        if (field == null)
            _messages.Clear();
        else
            _messages.Clear(field.Value);

        foreach (var failure in result.Errors)
        {
            var identifier = ToFieldIdentifier(CurrentEditContext.Model, failure.PropertyName);
            if (field == null || identifier.Equals(field.Value))
                _messages.Add(identifier, failure.ErrorMessage);
        }

        CurrentEditContext.NotifyValidationStateChanged();
    }

    /// <summary>
    /// Follows a property path such as "Address.Line1" or "Lines[2].Name" to the object that owns
    /// the last property.
    /// </summary>
    private static FieldIdentifier ToFieldIdentifier(object model, string propertyPath)
    {
        var parts = propertyPath.Split('.');
        var owner = model;
        for (int i = 0; i < parts.Length - 1 && owner != null; i++)
            owner = ReadPart(owner, parts[i]);

        var last = parts[^1];
        var bracket = last.IndexOf('[');
        if (bracket >= 0)
            last = last[..bracket];

        return new FieldIdentifier(owner ?? model, last);
    }

    private static object ReadPart(object owner, string part)
    {
        var bracket = part.IndexOf('[');
        var name = bracket >= 0 ? part[..bracket] : part;
        var value = owner.GetType().GetProperty(name)?.GetValue(owner);
        if (bracket >= 0 && value is System.Collections.IEnumerable items && int.TryParse(part[(bracket + 1)..^1], out var index))
            return items.Cast<object>().ElementAtOrDefault(index);
        return value;
    }

    public void Dispose()
    {
        if (CurrentEditContext != null)
        {
            CurrentEditContext.OnValidationRequested -= OnValidationRequested;
            CurrentEditContext.OnFieldChanged -= OnFieldChanged;
        }
    }
}
