/*
 * Shows the user's contact preferences through the _ContactPreferences child and saves them when
 * asked. On initialization the stored preferences are loaded into Widget.RegisterInfo, the same
 * object passed to the child. SavePreferences copies whatever RegisterInfo holds at click time
 * into a DTO, sends it to the account service, and shows a success or error toast. Widget and its
 * RegisterInfo must be set before initialization, because both methods dereference them.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public class _MyContactPreferences : ComponentBase
{
    [Parameter] public MyAccount Widget { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IAccountService AccountService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddMarkupContent(1, "<div class=\"widget-header\"><div class=\"grid-x\"><div class=\"cell shrink icon\"><i class=\"fas fa-cog\"></i></div>\r\n            <div class=\"cell auto text\"><h2>Contact Preferences</h2></div>\r\n            <div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div></div></div>\r\n\r\n    ");
        builder.OpenElement(2, "content");

        builder.OpenComponent<_ContactPreferences>(3);
        // The child receives the RegisterInfo object itself, so values loaded in
        // OnInitializedAsync are what it displays after the next render.
        builder.AddComponentParameter(4, "Widget", Widget.RegisterInfo);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n        ");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "grid-x");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "cell small-12 text-right");
        builder.OpenElement(10, "a");
        builder.AddAttribute(11, "class", "button");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SavePreferences));
        builder.AddMarkupContent(13, "<span>Save Changes</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Blazor may render once before the awaited fetch returns, so the child can first show
    /// whatever RegisterInfo held beforehand; it re-renders after this method completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var contactPreferences = await AccountService.GetContactPreferences();
        // The DTO's MarketingFlags and Newsletters map onto RegisterInfo's MarketingOptions and
        // NewsletterOptions; SavePreferences reverses this mapping.
        Widget.RegisterInfo.ProtectionOptions = contactPreferences.ProtectionOptions;
        Widget.RegisterInfo.MarketingOptions = contactPreferences.MarketingFlags;
        Widget.RegisterInfo.NewsletterOptions = contactPreferences.Newsletters;
    }

    public async Task SavePreferences()
    {
        var pref = new ContactPreferencesDTO()
        {
            ProtectionOptions = Widget.RegisterInfo.ProtectionOptions,
            MarketingFlags = Widget.RegisterInfo.MarketingOptions,
            Newsletters = Widget.RegisterInfo.NewsletterOptions
        };

        // The boolean result from the service decides which toast appears; nothing on the
        // component is changed either way.
        if (await AccountService.SaveContactPreferences(pref))
        {
            ToastService.ShowToast("Contact Preferences Saved", ToastLevel.Success);
        }
        else
        {
            ToastService.ShowToast("Error Saving Contact Preferences", ToastLevel.Error);
        }
    }
}
