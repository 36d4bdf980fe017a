/*
 * Base for checkout payment-method components: it supplies the basket service, the checkout data
 * cascaded under the name "CheckoutInfo", and the parameters a parent uses to mark a method
 * selected and to receive a string when one is chosen.
 */
namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;

using Microsoft.AspNetCore.Components;

public class PaymentMethodBase : ComponentBase
{
	[Inject]
	protected IWebBasketService BasketService { get; set; } = default!;

	[CascadingParameter(Name = "CheckoutInfo")]
	public CheckoutDTO CheckoutInfo { get; set; } = default!;
	[Parameter]
	public bool Selected { get; set; }
	[Parameter]
	public EventCallback<string> OnSelected { get; set; }
	[Parameter]
	public bool OnlyOption { get; set; }
}
