using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    /// <summary>
    /// A plain item list; it has the same short name as the widget in DORRIMEX.CMS.Common.Widgets.
    /// </summary>
    public class ItemList : PageWidget
    {
        public List<WidgetItem> Items { get; set; }
    }

}
