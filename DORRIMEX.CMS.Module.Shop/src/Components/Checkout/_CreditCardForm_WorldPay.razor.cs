/*
 * Runs a card checkout form and the 3-D Secure payment flow behind it. After the first render it
 * imports a script module and calls setupCheckoutForm with the integration key, the URL and a .NET
 * reference; the script uses that reference to call OnGeneratingSessionToken, OnTokenCreated and
 * OnError. OnTokenCreated asks PaymentService for a payment request whose DDC and Challenge feed
 * the two child components. Their callbacks lead to authentication, verification and
 * ProcessPayment, which completes the payment, applies vouchers and credits, confirms the order
 * and navigates to the success page. _paying and _payingStep drive the full-screen overlay, and
 * most failures are added to CheckoutInfo.ValidationErrors.
 */
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
	public class _CreditCardForm_WorldPay : ComponentBase, IAsyncDisposable
	{
		/// <summary>
		/// Must be cascaded by an ancestor: OnInitialized and BuildRenderTree read it without a
		/// null check.
		/// </summary>
		[CascadingParameter(Name = "CheckoutInfo")]
		public CheckoutDTO CheckoutInfo { get; set; }

		///////////////////////////////////////////////////////////////////////
		/// INIT
		///////////////////////////////////////////////////////////////////////

		private string _cardholderName;
		private DotNetObjectReference<_CreditCardForm_WorldPay> _objRef;

		/// <summary>
		/// Set before any await, so setup runs once per component instance; a failed setup is not
		/// retried, and the user is told to refresh instead.
		/// </summary>
		private bool _jsInitilazed = false;
		/// <summary>
		/// False until setupCheckoutForm has returned; while it is false the loading indicator
		/// shows and the Pay button is not rendered.
		/// </summary>
		private bool _formSetup = false;
		private bool _paying = false;
		/// <summary>
		/// Shown in the overlay as 'Step n out of 6': 1 session token, 2 payment request, 3
		/// authentication, 4 challenge verification, 5 payment completion, 6 vouchers, credits and
		/// order confirmation.
		/// </summary>
		private int _payingStep = 1;

		/// <summary>
		/// Non-null while a payment attempt is under way. Its DDC and Challenge are what the two
		/// 3-D Secure children receive. It is dropped on a request error or once
		/// CompletePaymentRequest returns.
		/// </summary>
		private PaymentRequestResponseDTO _paymentRequest;

		private IJSObjectReference _jsModule;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (!_formSetup)
			{
				builder.OpenComponent<_Loading>(0);
				builder.CloseComponent();
			}

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "id", "credit-card-container");
			// Hidden with CSS rather than left out, so the container and its field elements are
			// already in the DOM when setupCheckoutForm is called after the first render.
			builder.AddAttribute(3, "style", "display: " + (_formSetup ? "block" : "none"));

			builder.OpenElement(4, "form");
			builder.AddAttribute(5, "id", "worldpay-card-form");

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "grid-x grid-margin-x");

			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "cell small-12");
			builder.OpenElement(10, "label");
			builder.AddAttribute(11, "for", "ccName");
			builder.AddContent(12, L["Cardholder Name"].Value);
			builder.AddContent(13, "*");
			builder.CloseElement();
			builder.OpenElement(15, "input");
			builder.AddAttribute(16, "id", "ccName");
			builder.AddAttribute(17, "class", "field");
			builder.AddAttribute(18, "type", "text");
			builder.AddAttribute(19, "placeholder", "J DOE");
			// A hand-written form of binding on change: the formatted value goes out, the onchange
			// binder writes the text back to _cardholderName, and SetUpdatesAttributeName ties
			// that event to the value attribute.
			builder.AddAttribute(20, "value", BindConverter.FormatValue(_cardholderName));
			builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, value => _cardholderName = value, _cardholderName));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "cell small-12");
			builder.OpenElement(25, "label");
			builder.AddAttribute(26, "for", "ccNumber");
			builder.AddContent(27, L["Card Number"].Value);
			builder.AddContent(28, "*");
			builder.CloseElement();
			// Card number, expiry and security code are empty divs, not inputs, so no C# field
			// holds those values; only the cardholder name is bound here.
			builder.AddMarkupContent(29, "<div id=\"ccNumber\" class=\"field\"></div>");
			builder.CloseElement();

			builder.OpenElement(31, "div");
			builder.AddAttribute(32, "class", "cell small-12 medium-6");
			builder.OpenElement(33, "label");
			builder.AddAttribute(34, "for", "ccExpiryDate");
			builder.AddContent(35, L["Expiry Date (MM/YY)"].Value);
			builder.AddContent(36, "*");
			builder.CloseElement();
			builder.AddMarkupContent(37, "<div id=\"ccExpiryDate\" class=\"field\"></div>");
			builder.CloseElement();

			builder.OpenElement(39, "div");
			builder.AddAttribute(40, "class", "cell small-12 medium-6");
			builder.OpenElement(41, "label");
			builder.AddAttribute(42, "for", "ccCSV");
			builder.AddContent(43, L["Security Code"].Value);
			builder.AddContent(44, "*");
			builder.CloseElement();
			builder.AddMarkupContent(45, "<div id=\"ccCSV\" class=\"field\"></div>");
			builder.CloseElement();

			builder.OpenElement(47, "div");
			builder.AddAttribute(48, "class", "cell small-12");
			builder.OpenElement(49, "label");
			builder.AddContent(50, L["Billing Address"].Value);
			builder.CloseElement();
			builder.OpenComponent<_InvoiceAddress>(52);
			builder.AddComponentParameter(53, "AddressChanged", EventCallback.Factory.Create<AddressDTO>(this, OnInvoiceAddressChanged));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(55, "div");
			builder.AddAttribute(56, "class", "cell small-12 text-center");
			builder.AddAttribute(57, "style", "padding-top: 20px");
			// The Pay button appears only once a billing address exists and the script setup has
			// finished.
			if (CheckoutInfo.InvoiceAddress == null)
			{
				builder.AddMarkupContent(58, "<p class=\"error\">Please set your billing address first</p>");
			}
			else if (_formSetup)
			{
				builder.OpenElement(59, "button");
				builder.AddAttribute(60, "class", "button alert " + (_paying ? "disabled" : ""));
				builder.AddAttribute(61, "type", "submit");
				if (_paying)
				{
					builder.OpenElement(62, "span");
					builder.AddContent(63, L["Paying..."].Value);
					builder.CloseElement();
				}
				else
				{
					builder.OpenElement(64, "span");
					builder.AddContent(65, L["Pay Now"].Value);
					builder.CloseElement();
				}
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenComponent<_ValidationSummary>(67);
			builder.CloseComponent();

			builder.OpenComponent<_FullScreenLoadingOverlay>(69);
			builder.AddComponentParameter(70, "Visible", _paying);
			builder.AddComponentParameter(71, "Content", (RenderFragment)(content =>
			{
				content.OpenElement(72, "h2");
				content.AddContent(73, L["Processing Payment..."].Value);
				content.CloseElement();
				content.OpenElement(75, "h2");
				content.AddContent(76, L["Step {0} out of 6", _payingStep].Value);
				content.CloseElement();
				content.OpenComponent<_Loading>(78);
				content.CloseComponent();
			}));
			builder.CloseComponent();

			// Both children reuse this component's imported module, and they are mounted only
			// while a payment request exists.
			if (_paymentRequest != null)
			{
				builder.OpenComponent<_3DDeviceData_WorldPay>(79);
				builder.AddComponentParameter(80, "DDC", _paymentRequest?.DDC);
				builder.AddComponentParameter(81, "OnDDCResponse", EventCallback.Factory.Create<ThreeDDDCResponseDTO>(this, OnDDCResponse));
				builder.AddComponentParameter(82, "JsModule", _jsModule);
				builder.CloseComponent();

				builder.OpenComponent<_3DChallenge_WorldPay>(84);
				builder.AddComponentParameter(85, "Challenge", _paymentRequest?.Challenge);
				builder.AddComponentParameter(86, "OnChallengeResponse", EventCallback.Factory.Create<ChallengeResponseDTO>(this, OnChallengeResponse));
				builder.AddComponentParameter(87, "OnClose", EventCallback.Factory.Create<object>(this, OnChallengeClosed));
				builder.AddComponentParameter(88, "JsModule", _jsModule);
				builder.CloseComponent();
			}
		}

		protected override void OnInitialized()
		{
			// Edits to the name stay in _cardholderName; nothing in this component writes them
			// back to CheckoutInfo.
			_cardholderName = CheckoutInfo.CardHolderName;
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (!_jsInitilazed)
			{
				_jsInitilazed = true;
				try
				{

					// Without a key or URL the method stops early: _formSetup stays false, so the
					// loading indicator stays and the form container stays hidden.
					if (string.IsNullOrEmpty(CheckoutInfo.IntergrationKey) || string.IsNullOrEmpty(CheckoutInfo.IntergrationUrl))
					{
						CheckoutInfo.ValidationErrors.Add(L["Error Start"]);
						CheckoutInfo.NotifyValidationUpdates();

						return;
					}

					_jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/DORRIMEX.CMS.Module.Shop/Components/Checkout/_CreditCardForm_WorldPay.razor.js");

					_objRef = DotNetObjectReference.Create(this);
					await _jsModule.InvokeVoidAsync("setupCheckoutForm", _objRef, CheckoutInfo.IntergrationKey, CheckoutInfo.IntergrationUrl);

					// OnAfterRenderAsync does not re-render on its own, so StateHasChanged is
					// needed to swap the loading indicator for the form.
					_formSetup = true;

					StateHasChanged();
				}
				catch (Exception e)
				{
					// Any failure in the import or the setup call lands here; _formSetup stays
					// false.
					Console.WriteLine("Error starting JS: " + e.Message);
					
					CheckoutInfo.ValidationErrors.Add("Unfortunately there was an error while attemping to start the checkout process. Please refresh the page and try again.");
					CheckoutInfo.NotifyValidationUpdates();
				}
			}
		}

		[Inject] private IStringLocalizer<_CreditCardForm_WorldPay> L { get; set; }
		[Inject] private IJSRuntime JsRuntime { get; set; }
		[Inject] private NavigationManager NavManager { get; set; }
		[Inject] private IPaymentService PaymentService { get; set; }
		[Inject] private IToastService ToastService { get; set; }
		[Inject] private ICheckoutService CheckoutService { get; set; }

		private async Task OnInvoiceAddressChanged(AddressDTO address) {
			// The address is saved through CheckoutService before the local copy changes; if that
			// call throws, CheckoutInfo keeps its old address.
			await CheckoutService.UpdateInvoiceAddress(CheckoutInfo.OrderId, address);
			CheckoutInfo.InvoiceAddress = address;
			StateHasChanged();
		}

		///////////////////////////////////////////////////////////////////////
		/// CHECKOUT JS INTEROP
		///////////////////////////////////////////////////////////////////////

		[JSInvokable]
		public void OnGeneratingSessionToken()
		{
			// Opens the overlay at step 1 while the script is still producing the session token.
			_paying = true;
			_payingStep = 1;

			StateHasChanged();
		}

		[JSInvokable]
		public async Task OnTokenCreated(string sessionHref)
		{
			_paying = true;

			CheckoutInfo.ValidationErrors.Clear();
			CheckoutInfo.NotifyValidationUpdates();

			_payingStep = 2;
			StateHasChanged();

			// The name is checked only after the session token exists, so an empty name ends the
			// attempt at this point and the overlay closes.
			if (string.IsNullOrWhiteSpace(_cardholderName))
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Cardholder name should not be empty."]);
				CheckoutInfo.NotifyValidationUpdates();

				StateHasChanged();
				return;
			}

			_paymentRequest = await PaymentService.GeneratePaymentRequest(CheckoutInfo.OrderId, new PaymentRequestDTO {
				CardHolderName = _cardholderName,
				SessionHRef = sessionHref,
			});

			// On a request error the message is shown as returned and the attempt ends. Otherwise
			// _paying stays true, and the next render passes the DDC to the device data child,
			// which starts collection.
			if (!string.IsNullOrEmpty(_paymentRequest.Error))
			{
				CheckoutInfo.ValidationErrors.Add(_paymentRequest.Error);
				_paymentRequest = null;
				_paying = false;

				CheckoutInfo.NotifyValidationUpdates();
			}

			StateHasChanged();
		}

		[JSInvokable]
		public void OnError(string errorMessage)
		{
			if(errorMessage == "ERROR1")
			{
				//We ignore this, because it gets triggered when calling _iframe.remove();
				return;
			}

			// Any other script error ends the attempt and is shown as the script worded it.
			_paying = false;

			CheckoutInfo.ValidationErrors.Add(errorMessage);
			CheckoutInfo.NotifyValidationUpdates();

			StateHasChanged();
		}

		///////////////////////////////////////////////////////////////////////
		/// PAYMENT AUTH.
		///////////////////////////////////////////////////////////////////////

		private async Task OnDDCResponse(ThreeDDDCResponseDTO ddcResponse)
		{
			// Cleared first so the device data child receives a null DDC and stays empty. This
			// handler runs through an EventCallback whose receiver is this component, so a
			// re-render follows it without an explicit StateHasChanged.
			_paymentRequest.DDC = null;

			_payingStep = 3;
			AuthenticatePaymentResponseDTO result = await PaymentService.AuthenticatePaymentRequest(_paymentRequest.Id.Value, ddcResponse);

			if (result == null)
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Error Auth - Null"]);
				CheckoutInfo.NotifyValidationUpdates();
				
				return;
			}

			// Stored before branching. On 'challenged', the re-render hands it to the challenge
			// child and _paying stays true; the flow resumes in OnChallengeResponse or
			// OnChallengeClosed.
			_paymentRequest.Challenge = result.Challenge;

			// Only 'authenticated' goes on to payment. Every other known outcome, and any unknown
			// one, ends the attempt with its own localized message, so 'bypassed' counts as a
			// failure here.
			if (result.Outcome == "authenticated")
			{
				await ProcessPayment();
			}
			else if (result.Outcome == "authenticationFailed")
			{
				_paying = false;
				CheckoutInfo.ValidationErrors.Add(L["Error Auth - Failed"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else if (result.Outcome == "challenged")
			{
				StateHasChanged();
			}
			else if (result.Outcome == "notEnrolled")
			{
				_paying = false;
				CheckoutInfo.ValidationErrors.Add(L["Error Auth - NotEnrolled"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else if (result.Outcome == "unavailable")
			{
				_paying = false;
				CheckoutInfo.ValidationErrors.Add(L["Error Auth - Unavailable"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else if (result.Outcome == "bypassed")
			{
				_paying = false;
				CheckoutInfo.ValidationErrors.Add(L["Error Auth - Bypassed"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else if (result.Outcome == "card-expiry")
			{
				_paying = false;
				CheckoutInfo.ValidationErrors.Add(L["Error Auth - Card Expiry"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else
			{
				_paying = false;
				CheckoutInfo.ValidationErrors.Add(L["Error Auth - Unknown"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
		}

		private async Task OnChallengeResponse(ChallengeResponseDTO challengeResponse)
		{
			_payingStep = 4;
			// Re-rendered through InvokeAsync so the overlay shows step 4 before the verification
			// call is awaited.
			await InvokeAsync(StateHasChanged);

			string result = await PaymentService.VerifyPaymentRequest(_paymentRequest.Id.Value, challengeResponse);

			// On a null result the attempt ends and the overlay closes.
			if (result == null)
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Error Verify - Unknown"]);
				CheckoutInfo.NotifyValidationUpdates();

				return;
			}

			//If Done, we create the order
			_paymentRequest.Challenge = null;
			
			// Unlike the authentication outcome, 'bypassed' proceeds to payment at this stage.
			if (result is "authenticated" or "bypassed")
			{
				await ProcessPayment();
			}
			else if (result is "authenticationFailed" or "signatureFailed")
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Error Verify - Failed"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else if (result == "unavailable")
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Error Verify - Unavailable"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Error Verify - Unknown"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
		}

		private async Task ProcessPayment()
		{
			_payingStep = 5;
			await InvokeAsync(StateHasChanged);

			// Any non-empty string counts as failure, and a generic localized message is shown
			// instead of its text. The request is dropped either way, which unmounts both 3-D
			// Secure children.
			string paymentError = await PaymentService.CompletePaymentRequest(_paymentRequest.Id.Value);
			_paymentRequest = null;

			if (!string.IsNullOrEmpty(paymentError))
			{
				_paying = false;

				CheckoutInfo.ValidationErrors.Add(L["Error Process - Unknown"]);
				CheckoutInfo.NotifyValidationUpdates();
			}
			else
			{
				_payingStep = 6;
				await InvokeAsync(StateHasChanged);

				//We confirm the order if the payment is fully processed
				//We don't mind if it already is because ConfirmOrder has no effect on already confirmed orders
				try
				{
					// On an Error the outstanding amount is re-announced through CheckoutInfo and
					// the message goes to a toast rather than the validation summary.
					AmountOutstandingDTO amountOutstandingResult = await PaymentService.ProcessMoneyVouchersAndCredits(CheckoutInfo.OrderId);
					if (!string.IsNullOrEmpty(amountOutstandingResult.Error))
					{
						CheckoutInfo.NotifyAmountOutstanding();
						ToastService.ShowToast(amountOutstandingResult.Error, ToastLevel.Error);
						
						_paying = false;
						return;
					}

					// Only a zero remainder confirms the order. Any other amount, for example 5.00
					// still due, is reported as a critical error even though
					// CompletePaymentRequest returned no error.
					if (amountOutstandingResult.AmountOutstanding == decimal.Zero) {
						bool confirmed = await CheckoutService.ConfirmOrder(CheckoutInfo.OrderId);
						
						if (!confirmed) {
							ToastService.ShowToast("Error while confirming your order. Please try again or contact us.", ToastLevel.Error);
							CheckoutInfo.NotifyAmountOutstanding();
							
							_paying = false;
							return;
						}
					} else {
						Console.WriteLine("ERROR - failed to process money vouchers");

						CheckoutInfo.ValidationErrors.Add(L["Error Process - Critical"]);
						CheckoutInfo.NotifyValidationUpdates();

						_paying = false;
						return;
					}
				}
				catch (Exception)
				{
					Console.WriteLine("ERROR - unknown exception");

					CheckoutInfo.ValidationErrors.Add(L["Error Process - Critical"]);
					CheckoutInfo.NotifyValidationUpdates();

					_paying = false;
					await InvokeAsync(StateHasChanged);
					return;
				}

				// Navigate to success page
				NavManager.NavigateTo($"/payment-success?orderId={CheckoutInfo.OrderId}");
			}

			// Reached after a CompletePaymentRequest error and after the success navigation, and
			// closes the overlay in both cases.
			_paying = false;
			await InvokeAsync(StateHasChanged);
		}

		private void OnChallengeClosed()
		{
			// Abandons the attempt: DDC and Challenge are cleared so neither child receives
			// anything to show, while _paymentRequest itself stays set until a new token replaces
			// it.
			_paying = false;

			_paymentRequest.DDC = null;
			_paymentRequest.Challenge = null;

			StateHasChanged();
		}

		public async ValueTask DisposeAsync()
		{
			if (_jsModule != null)
			{
				// Runs only if setup got as far as importing the module. remove is called in the
				// script before the module reference is released, and the .NET reference is
				// disposed last.
				await _jsModule.InvokeVoidAsync("remove");
				await _jsModule.DisposeAsync();
			}
			_objRef?.Dispose();
		}
	}
}
