/*
 * Renders a logout panel with two buttons: one that signs out only this device and one that signs
 * out all devices, each passing a flag to AccountService.LogOff. While the call runs, _saving adds
 * a "disabled" CSS class to both buttons, which changes only their look.
 */
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public class _Logout : ComponentBase
{
    private bool _saving;
    
    [CascadingParameter] public AccountInfoDTO AccountInfo { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private IModalService ModalService { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IAccountService AccountService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddMarkupContent(1, "<div class=\"widget-header\"><div class=\"grid-x\"><div class=\"cell shrink icon\"><i class=\"fas fa-arrow-right-from-bracket\"></i></div>\r\n                <div class=\"cell auto text\"><h2>Logout</h2></div>\r\n                <div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div></div></div>\r\n        ");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "content");

        builder.OpenElement(4, "a");
        builder.AddAttribute(5, "class", "button " + (_saving ? "disabled" : ""));
        // Each lambda fixes the scope flag: false for this device only, true for every device.
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickLogout(false)));
        builder.AddMarkupContent(7, "<span>Logout of just this device</span>");
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n        ");

        builder.OpenElement(9, "a");
        builder.AddAttribute(10, "class", "button alert " + (_saving ? "disabled" : ""));
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickLogout(true)));
        builder.AddMarkupContent(12, "<span>Logout of all your devices</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
    
    /// <summary>
    /// The click callback targets this component, so Blazor re-renders once the task finishes and
    /// the reset _saving clears the disabled styling.
    /// </summary>
    private async Task OnClickLogout(bool all)
    {
        _saving = true;
        await AccountService.LogOff(all);
        _saving = false;
    }
}
