
/*
 * Page widget holding the login intro title, intro text and registration text.
 */
namespace DORRIMEX.CMS.Common.Widgets.Account;

public class LoginInfo : PageWidget
{
    public string? IntroTitle { get; set; }
    public string? IntroText { get; set; }
    public string? RegisterText { get; set; }
}
