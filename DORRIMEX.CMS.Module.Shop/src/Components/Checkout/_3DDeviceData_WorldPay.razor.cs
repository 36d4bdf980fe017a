/*
 * Shows a hidden device data collection step for a card payment. While a DeviceDataCollectionDTO
 * is supplied, it renders a POST form with the card's Bin and JWT, aimed at a hidden iframe. After
 * rendering it calls initDDC on the script module passed in by the parent, handing it a .NET
 * reference. The JSON result comes back through OnReceiveDDC, is deserialized and forwarded to
 * OnDDCResponse, then the form is cleared and destroyDDC is called. _currentDDC and
 * _opened3Dsecure together make initDDC run once per new DDC object.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
	public class _3DDeviceData_WorldPay : ComponentBase, IDisposable
	{
		[Parameter] public DeviceDataCollectionDTO DDC { get; set; }
		[Parameter] public EventCallback<ThreeDDDCResponseDTO> OnDDCResponse { get; set; }
		[Parameter] public IJSObjectReference JsModule { get; set; }

		/// <summary>
		/// Set before the initDDC call is awaited, so a render that finishes while that call is
		/// pending does not start collection again; cleared when a different DDC arrives or a
		/// response is received.
		/// </summary>
		private bool _opened3Dsecure { get; set; } = false;
		private DotNetObjectReference<_3DDeviceData_WorldPay> _objRef;

		/// <summary>
		/// The DDC the render reads; OnReceiveDDC sets it to null so the form and iframe leave the
		/// page on the next render.
		/// </summary>
		private DeviceDataCollectionDTO _currentDDC;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (_currentDDC != null)
			{
				builder.OpenElement(0, "form");
				builder.AddAttribute(1, "id", "worldpay-ddi-form");
				builder.AddAttribute(2, "target", "worldpay-ddi-iframe");
				builder.AddAttribute(3, "name", "devicedata");
				builder.AddAttribute(4, "method", "POST");
				builder.AddAttribute(5, "action", _currentDDC.Url);

				builder.OpenElement(6, "input");
				builder.AddAttribute(7, "type", "hidden");
				builder.AddAttribute(8, "name", "Bin");
				builder.AddAttribute(9, "value", _currentDDC.Bin);
				builder.CloseElement();

				builder.OpenElement(11, "input");
				builder.AddAttribute(12, "type", "hidden");
				builder.AddAttribute(13, "name", "JWT");
				builder.AddAttribute(14, "value", _currentDDC.JWT);
				builder.CloseElement();

				builder.CloseElement();

				builder.OpenElement(15, "iframe");
				builder.AddAttribute(16, "id", "worldpay-ddi-iframe");
				builder.AddAttribute(17, "name", "worldpay-ddi-iframe");
				builder.AddAttribute(18, "src");
				builder.AddAttribute(19, "style", "width: 610px; min-height: 450px; height: 100%; display: none");
				builder.AddContent(20, L["No iframe support"].Value);
				builder.CloseElement();
			}
		}

		protected override void OnParametersSet()
		{
			// Reset the flag if visibility has changed
			if (DDC != _currentDDC)
			{
				Console.WriteLine("DeviceData - OnParamsSet");
				// The comparison is by reference, so a new DTO instance re-arms initDDC even when
				// its Url, Bin and JWT are unchanged.
				_currentDDC = DDC; // Update the current DDC

				_opened3Dsecure = false;

				StateHasChanged();
			}
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (_currentDDC != null && !_opened3Dsecure)
			{
				Console.WriteLine("DeviceData - initDDC");
				_opened3Dsecure = true;

				_objRef = DotNetObjectReference.Create(this);
				await JsModule.InvokeVoidAsync("initDDC", _objRef).ConfigureAwait(true);
			}

			await base.OnAfterRenderAsync(firstRender);
		}

		[JSInvokable]
		public async Task<bool> OnReceiveDDC(string jsonDDCResponse)
		{
			Console.WriteLine("DeviceData - OnReceiveDDC");

			// Uses default serializer options, so JSON property names must match the DTO's
			// property names in case.
			ThreeDDDCResponseDTO response = JsonSerializer.Deserialize<ThreeDDDCResponseDTO>(jsonDDCResponse);
			await OnDDCResponse.InvokeAsync(response);

			_currentDDC = null;
			_opened3Dsecure = false;

			await JsModule.InvokeVoidAsync("destroyDDC").ConfigureAwait(true);

			StateHasChanged();

			return true;
		}

		[Inject] private IStringLocalizer<_3DDeviceData_WorldPay> L { get; set; }
		[Inject] private IJSRuntime JsRuntime { get; set; }
		[Inject] private IPaymentService PaymentService { get; set; }
		[Inject] private IToastService ToastService { get; set; }
		[Inject] private IWebBasketService BasketService { get; set; }

		public void Dispose() => _objRef?.Dispose();
	}
}
