/*
 * Holds the current WebPage and ISO language and maps a template string to the widget Type or page
 * Type.
 */
using DORRIMEX.CMS.Common.Widgets;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IWebsiteService
    {
        WebPage WebPage { get; set; }
        string CurrentIsoLanguage { get; set; }

        Type GetWidgetType(string template);

        Type GetPageType(string template);

    }
}
