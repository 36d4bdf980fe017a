/*
 * Page widget configuring registration: whether date of birth is required, intro texts,
 * data-protection options, and marketing and newsletter options as widget items.
 */
using DORRIMEX.CMS.Common.DTOs.Account;

namespace DORRIMEX.CMS.Common.Widgets.Account;

public class RegisterInfo : PageWidget
{
    public bool RequireDob { get; set; }
    public string? StayInTouchIntro { get; set; }
    public string? YourInterestsIntro { get; set; }
    public string? NewsletterIntro { get; set; }
    public List<DataProtectionOptionDTO>? ProtectionOptions { get; set; }
    public List<WidgetItem>? MarketingOptions { get; set; }
    public List<WidgetItem>? NewsletterOptions { get; set; }
}
