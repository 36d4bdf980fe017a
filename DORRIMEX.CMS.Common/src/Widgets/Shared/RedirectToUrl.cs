/*
 * A page widget carrying only a target URL beyond the base fields.
 */
namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    public class RedirectToUrl : PageWidget
    {
        public string Url { get; set; }
    }
}
