using DORRIMEX.CMS.Common.Widgets;

namespace DORRIMEX.CMS.Common.Interfaces
{
    /// <summary>
    /// A component that shows one page widget: the page hands the widget in through this parameter.
    /// </summary>
    public interface IWidget
    {
        PageWidget Widget { get; set; }
    }
}
