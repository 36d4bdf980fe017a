
/*
 * Page widget that wraps an optional RegisterInfo widget.
 */
namespace DORRIMEX.CMS.Common.Widgets.Account;

public class MyAccount : PageWidget
{
    public RegisterInfo? RegisterInfo { get; set; }
}
