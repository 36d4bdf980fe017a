/*
 * Renders a recipient form for each gift line when the cascaded checkout has gift recipients.
 * First name, surname and an optional greeting message are bound directly onto each recipient
 * object, and FluentValidation checks them inside an EditForm whose model is the whole checkout.
 * BuildRenderTree lays out the section and hands the form body to RenderRecipientsForm. That
 * method uses RenderNameField, AddBoundValue and AddValidationMessage to emit each input, its
 * change binder and its message. On a valid submit HandleValidSubmit sends the order id and
 * recipient list to the checkout service and shows a toast, while _saving blocks a second save and
 * swaps the button text.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public class _GiftRecipients : ComponentBase
{
    /// <summary>
    /// True while HandleValidSubmit awaits the save; the render reads it to add the disabled class
    /// and show the saving label.
    /// </summary>
    private bool _saving = false;

    [CascadingParameter(Name = "CheckoutInfo")] public CheckoutDTO? CheckoutInfo { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When GiftRecipients is null, null?.Count gives null and null > 0 is false, so both null
        // and an empty list return before anything is rendered.
        if (!(CheckoutInfo!.GiftRecipients?.Count > 0))
            return;

        builder.OpenElement(0, "section");
        builder.OpenElement(1, "h2");
        builder.AddMarkupContent(2, "<i class=\"fa fa-gift\"></i>");
        builder.AddContent(3, L["Recipient Details"].Value);
        builder.CloseElement();
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "body");
        builder.OpenElement(6, "p");
        builder.AddContent(7, L["Recipient Info"].Value);
        builder.CloseElement();
        builder.OpenComponent<EditForm>(8);
        // The edit context is built over the whole checkout, so one validator run covers every
        // recipient reached through it.
        builder.AddComponentParameter(9, "Model", CheckoutInfo);
        builder.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        // The EditContext argument is ignored; the body comes from RenderRecipientsForm, which
        // reads CheckoutInfo directly.
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment<EditContext>)(context => RenderRecipientsForm));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderRecipientsForm(RenderTreeBuilder builder)
    {
        // Placing FluentValidationValidator first hooks validation into the form's edit context,
        // so OnValidSubmit fires only when the rules pass.
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();

        // Each recipient reuses sequence numbers 1 to 19, as loops in render code do; no key is
        // set, so recipients are matched by their order in the list.
        foreach (var line in CheckoutInfo!.GiftRecipients)
        {
            builder.OpenElement(1, "p");
            builder.OpenElement(2, "strong");
            builder.AddContent(3, line.ProductName);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "grid-x grid-margin-x");
            // The setter and the expression both capture this recipient object, so typing writes
            // straight into the list HandleValidSubmit later sends, and the validation message
            // shows errors for this recipient's field only.
            RenderNameField(builder, 6, L["Firstname"].Value, "Firstname", line.Firstname,
                value => line.Firstname = value!, () => line.Firstname);
            RenderNameField(builder, 7, L["Surname"].Value, "Surname", line.Lastname,
                value => line.Lastname = value!, () => line.Lastname);
            // When the flag is set, the greeting label, textarea and its validation message are
            // all left out for this line.
            if (!line.DontShowGreetingMsgEntry)
            {
                builder.AddMarkupContent(8, "<div class=\"cell small-12\"><label>Personalised Message</label></div>");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "cell small-12");
                builder.OpenElement(11, "textarea");
                builder.AddAttribute(12, "placeholder", "Maximum 200 characters...");
                builder.AddAttribute(13, "cols", "1");
                builder.AddAttribute(14, "rows", "4");
                // AddBoundValue takes sequences 15 and 16, which is why the validation message
                // below starts at 17.
                AddBoundValue(builder, 15, line.GreetingMessage, value => line.GreetingMessage = value!);
                builder.CloseElement();
                AddValidationMessage(builder, 17, () => line.GreetingMessage);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(19, "<hr>");
        }

        builder.OpenComponent<ValidationSummary>(30);
        builder.CloseComponent();
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "grid-x grid-margin-x");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "cell small-8");
        builder.OpenElement(35, "p");
        builder.AddAttribute(36, "class", "text-warning");
        builder.AddContent(37, L["PressSave"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "cell small-4 text-right");
        builder.OpenElement(40, "button");
        builder.AddAttribute(41, "type", "submit");
        // Yields "button disabled" while saving and "button " otherwise; the submit type itself is
        // not removed.
        builder.AddAttribute(42, "class", "button " + (_saving ? "disabled" : ""));
        if (_saving)
        {
            builder.OpenElement(43, "span");
            builder.AddContent(44, L["Saving"].Value);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(45, "<i class=\"fas fa-save\"></i>");
            builder.OpenElement(46, "span");
            builder.AddContent(47, L["Save Changes"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderNameField(RenderTreeBuilder builder, int sequence, string label, string placeholder,
        string? value, Action<string?> setValue, Expression<Func<string>> forValue)
    {
        // The region gives the helper its own sequence space, so its numbers 0 to 9 do not clash
        // with the caller's; the caller's 6 or 7 identifies the whole region.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cell small-6 medium-6");
        builder.OpenElement(2, "label");
        builder.AddContent(3, label);
        builder.CloseElement();
        builder.OpenElement(4, "input");
        builder.AddAttribute(5, "type", "text");
        builder.AddAttribute(6, "placeholder", placeholder);
        AddBoundValue(builder, 7, value, setValue);
        builder.CloseElement();
        AddValidationMessage(builder, 9, forValue);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Writes at sequence and sequence + 1, so callers must leave the following number free.
    /// </summary>
    private void AddBoundValue(RenderTreeBuilder builder, int sequence, string? value, Action<string?> setValue)
    {
        builder.AddAttribute(sequence, "value", BindConverter.FormatValue(value));
        // The binder converts the changed text to a string and passes it to setValue; value is the
        // current value given to the binder.
        builder.AddAttribute(sequence + 1, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
        // Marks the onchange handler as updating the value attribute, keeping the renderer's copy
        // of the value in step with what the browser shows.
        builder.SetUpdatesAttributeName("value");
    }

    private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> forValue)
    {
        builder.OpenComponent<ValidationMessage<string>>(sequence);
        // Uses sequence + 1 for the For expression, so callers reserve two numbers here as well.
        builder.AddComponentParameter(sequence + 1, "For", forValue);
        builder.CloseComponent();
    }

    protected async Task HandleValidSubmit()
    {
        // Ignores a submit that arrives while an earlier save is still awaited.
        if (_saving)
            return;
        _saving = true;
        // The service reports success as a boolean; either way the entered values stay in the
        // form.
        if (await CheckoutService.SaveRecipients(CheckoutInfo!.OrderId, CheckoutInfo!.GiftRecipients))
        {
            ToastService.ShowToast(L["Success"], ToastLevel.Success);
        }
        else
        {
            ToastService.ShowToast(L["Error"], ToastLevel.Error);
        }

        // The callback created in BuildRenderTree re-renders the component again once this handler
        // completes, which picks up _saving being cleared.
        StateHasChanged();
        _saving = false;
    }

    [Inject] IStringLocalizer<_GiftRecipients> L { get; set; } = default!;
    [Inject] IToastService ToastService { get; set; } = default!;
    [Inject] ICheckoutService CheckoutService { get; set; } = default!;
}
