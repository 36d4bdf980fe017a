/*
 * Lets a visitor look up a sales agreement by a GUID, taken from the page's "id" query value or
 * typed into a lookup, then draw, confirm and save a signature for it. SafService loads the
 * agreement and stores the signature, while a JavaScript module imported after the first render
 * owns the signature pad. The agreement can load before that module exists, so both the parameter
 * handler and the first-render handler tell the module when a signature image is already present.
 * The captured image stays in _image from the sign click until the finish click or the dialog
 * closes.
 */
#nullable disable
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Web;

namespace DORRIMEX.CMS.Module.Shop.Widgets.SAF;

public partial class _eSign : ComponentBase
{
    [Parameter]
    public PageWidget Widget { get; set; } = null!;

    [Inject]
    private IToastService ToastService { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Inject]
    private ISafService SafService { get; set; } = null!;

    private bool _loading = true;
    private string _image = "";
    private Common.DTOs.SAF.SafDTO _saf;
    private string _sPublicId = "";
    private string _warning = "";
    private bool _showConfirmSignature;
    private Guid _publicId;
    private IJSObjectReference _jsModule;
    private bool _jsInitialsed;
    private bool _searching;

    protected override async Task OnParametersSetAsync()
    {
        // The whole query is lowercased before parsing, so the key must be "id"; Guid.TryParse
        // accepts lowercase hex, so a GUID still parses.
        var paramList = HttpUtility.ParseQueryString(new Uri(NavigationManager.Uri).Query.ToLower());
        _sPublicId = paramList.Get("id");

        if (!string.IsNullOrEmpty(_sPublicId) && Guid.TryParse(_sPublicId, out _publicId))
        {
            _loading = true;
            _saf = await SafService.GetSaf(_publicId);
            // On the first pass _jsModule is still null because it is only imported after
            // rendering, so OnAfterRenderAsync repeats this call.
            if (_saf?.HasImage == true && _jsModule != null)
            {
                await _jsModule.InvokeVoidAsync("hasSignature");
            }
        }

        _loading = false;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && !_jsInitialsed)
        {
            _jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import",
                "./_content/DORRIMEX.CMS.Module.Shop/Widgets/SAF/_eSign.razor.js?v=1");
            await _jsModule.InvokeVoidAsync("init");
            _jsInitialsed = true;
            if (_saf?.HasImage == true)
            {
                await _jsModule.InvokeVoidAsync("hasSignature");
            }
        }
    }

    public async Task OnClickSign()
    {
        // An empty string from the pad means nothing was drawn, which ends the flow here before
        // the confirmation opens.
        _image = await _jsModule.InvokeAsync<string>("getSignature");
        if (string.IsNullOrEmpty(_image))
        {
            ToastService.ShowToast("Please sign in the box provided.", Common.Enumerations.ToastLevel.Error);
            return;
        }

        _showConfirmSignature = true;

        StateHasChanged();
    }

    private void OnCloseConfirmSig()
    {
        _showConfirmSignature = false;
        _image = "";
    }

    private async Task OnClickFinish()
    {
        // A null or empty response means success; any other text is an error message shown to the
        // user.
        var response = await SafService.SaveSignature(_image, _publicId);
        if (string.IsNullOrEmpty(response))
        {
            _showConfirmSignature = false;
            _loading = true;
            // Reloads the agreement so the view shows its saved, signed state.
            _saf = await SafService.GetSaf(_publicId);
            await _jsModule.InvokeVoidAsync("scrollToTop");
            _loading = false;
        }
        else
        {
            ToastService.ShowToast(
                response + " Please try refreshing the page or contacting your sales representative for further assistance.",
                Common.Enumerations.ToastLevel.Fatal);
        }
    }

    private async Task OnClickLookup()
    {
        // _searching blocks a second lookup while one is still awaiting the service.
        if (_searching || string.IsNullOrEmpty(_sPublicId)) return;
        _warning = "";
        if (!Guid.TryParse(_sPublicId, out _publicId))
        {
            _warning = "This does not appear to be a valid ID, please check and try again";
            return;
        }
        _searching = true;
            
        _saf = await SafService.GetSaf(_publicId);
        if( _saf == null )
        {
            _warning = "Could not find your sales agreement from that ID. Please check and try again";
        }
        else
        {
            if ( _saf?.HasImage == true )
            {
                await _jsModule.InvokeVoidAsync("hasSignature");
            }
        }
       
        _searching = false;
    }
}
