/*
 * Renders a localized introduction and an email field bound two-way to EmailAddress, with no
 * submit action of its own.
 */
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public class _ForgotPassword : ComponentBase
{
    /// <summary>
    /// Supplies the Intro and Email texts by key, with resources resolved for this component type.
    /// </summary>
    [Inject] private IStringLocalizer<_ForgotPassword> L { get; set; }
    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    public string EmailAddress { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");
        builder.OpenElement(2, "p");
        builder.AddContent(3, (string)L["Intro"]);
        builder.CloseElement();
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cell form-group");
        builder.OpenElement(6, "label");
        builder.AddAttribute(7, "for", "email");
        builder.AddContent(8, (string)L["Email"]);
        builder.CloseElement();
        builder.OpenElement(9, "input");
        builder.AddAttribute(10, "id", "email");
        builder.AddAttribute(11, "type", "email");
        builder.AddAttribute(12, "value", BindConverter.FormatValue(EmailAddress));
        // CreateBinder assigns the input's new text to EmailAddress on the change event rather
        // than on each keystroke, then re-renders this component.
        builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, value => EmailAddress = value, EmailAddress));
        // Tells the renderer that this event updates the value attribute, which keeps the DOM
        // value in step with EmailAddress when the property changes.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
