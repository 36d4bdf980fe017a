
/*
 * Page widget type adding no settings of its own to PageWidget.
 */
namespace DORRIMEX.CMS.Common.Widgets.Checkout;

public class CheckoutInfo : PageWidget
{
}
