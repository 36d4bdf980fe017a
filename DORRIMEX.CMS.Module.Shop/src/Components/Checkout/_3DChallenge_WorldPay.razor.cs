/*
 * Shows a 3-D Secure challenge inside a modal. A new ChallengeDTO parameter renders a hidden POST
 * form aimed at an iframe. After that render, the component asks the JS module to open the
 * challenge and passes a .NET reference, so script can call OnChallengeReceived. The callback and
 * the modal's cancel both ask the module to run "destoryChallenge". The callback hands the
 * transaction ID and MD to the parent. Cancel clears the challenge and raises OnClose.
 * _opened3Dsecure makes "openChallenge" run once per challenge.
 */
namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.Blazor.Shared.UI.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

public class _3DChallenge_WorldPay : ComponentBase, IDisposable
{
	private ChallengeDTO? _currentChallenge;
	private DotNetObjectReference<_3DChallenge_WorldPay>? _objRef;
	/// <summary>
	/// True once "openChallenge" has been invoked for the current challenge. It is reset when a
	/// different challenge arrives or the modal closes, so the next challenge opens again.
	/// </summary>
	private bool _opened3Dsecure;
	private string _baseUrl = default!;

	[Parameter]
	public ChallengeDTO? Challenge { get; set; }
	[Parameter]
	public EventCallback<ChallengeResponseDTO> OnChallengeResponse { get; set; }
	[Parameter]
	public EventCallback<object?> OnClose { get; set; }
	[Parameter]
	public IJSObjectReference JsModule { get; set; } = default!;

	[Inject]
	private IStringLocalizer<_3DChallenge_WorldPay> L { get; set; } = default!;
	[Inject]
	private IConfiguration Configuration { get; set; } = default!;
	[Inject]
	private IJSRuntime JsRuntime { get; set; } = default!;
	[Inject]
	private NavigationManager NavManager { get; set; } = default!;
	[Inject]
	private IPaymentService PaymentService { get; set; } = default!;
	[Inject]
	private IToastService ToastService { get; set; } = default!;
	[Inject]
	private IWebBasketService BasketService { get; set; } = default!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The form and iframe exist only while a challenge is held. The form's target is the
		// iframe's name, so the POST of JWT and MD loads inside the iframe rather than the page.
		// MD carries the scheme, host and port worked out in OnInitialized.
		RenderFragment childContent = content =>
		{
			if (_currentChallenge is not null)
			{
				content.OpenElement(6, "form");
				content.AddAttribute(7, "id", "worldpay-challenge");
				content.AddAttribute(8, "target", "worldpay-challenge-iframe");
				content.AddAttribute(9, "action", _currentChallenge.Url);
				content.AddAttribute(10, "method", "POST");
				content.OpenElement(11, "input");
				content.AddAttribute(12, "type", "hidden");
				content.AddAttribute(13, "name", "JWT");
				content.AddAttribute(14, "value", _currentChallenge.Jwt);
				content.CloseElement();
				content.AddMarkupContent(15, "\r\n                ");
				content.OpenElement(16, "input");
				content.AddAttribute(17, "type", "hidden");
				content.AddAttribute(18, "name", "MD");
				content.AddAttribute(19, "value", _baseUrl);
				content.CloseElement();
				content.CloseElement();

				content.OpenElement(20, "iframe");
				content.AddAttribute(21, "id", "worldpay-challenge-iframe");
				content.AddAttribute(22, "name", "worldpay-challenge-iframe");
				content.AddAttribute(23, "src");
				content.AddContent(24, L["No iframe support"].Value);
				content.CloseElement();
			}
		};

		builder.OpenComponent<_Modal>(0);
		builder.AddComponentParameter(1, "Title", L["Title"].Value);
		// The modal is shown exactly while a challenge is held, so clearing _currentChallenge
		// hides it on the next render.
		builder.AddComponentParameter(2, "Shown", _currentChallenge is not null);
		builder.AddComponentParameter(3, "OnCancel", EventCallback.Factory.Create(this, OnModalClosed));
		builder.AddComponentParameter(4, "Size", "three-d-secure");
		builder.AddAttribute(5, "ChildContent", childContent);
		builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		Uri uri = new(NavManager.Uri);
		// GetLeftPart(UriPartial.Authority) keeps only scheme, host and port, dropping the path
		// and query of the current page.
		_baseUrl = uri.GetLeftPart(UriPartial.Authority);
	}

	protected override void OnParametersSet()
	{
		// This is a reference comparison. A new ChallengeDTO instance counts as new even with
		// equal contents and re-arms opening. The same instance passed again changes nothing.
		if (Challenge != _currentChallenge)
		{
			_currentChallenge = Challenge;
			_opened3Dsecure = false;
			StateHasChanged();
		}
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// This runs after every render. The guard makes the JS call happen once per challenge, and
		// only after the render that put the form and iframe into the DOM.
		if (_currentChallenge is not null &&
			!_opened3Dsecure)
		{
			_opened3Dsecure = true;
			// moved the form load here to the modal will have been open and fully loaded and can be reused without having to re-instantiate
			_objRef = DotNetObjectReference.Create(this);
			// The JS side gets the reference it needs to call OnChallengeReceived later, plus the
			// "HostUrl" configuration value.
			await JsModule.InvokeVoidAsync("openChallenge", _objRef, Configuration["HostUrl"]);
		}

		await base.OnAfterRenderAsync(firstRender);
	}

	private async Task OnModalClosed()
	{
		await JsModule.InvokeVoidAsync("destoryChallenge");

		// The parameter property is cleared locally too. If the parent later passes the same
		// challenge again, OnParametersSet sees it differ from null and opens it again.
		_opened3Dsecure = false;
		_currentChallenge = null;
		Challenge = null;
		await OnClose.InvokeAsync();
	}

	[JSInvokable]
	public async Task<bool> OnChallengeReceived(string transactionID, string MD)
	{
		await JsModule.InvokeVoidAsync("destoryChallenge");

		await OnChallengeResponse.InvokeAsync(new ChallengeResponseDTO()
		{
			TransactionID = transactionID,
			MD = MD
		});

		return true;
	}

	public void Dispose() => _objRef?.Dispose();
}
