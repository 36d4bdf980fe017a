/*
 * A page widget with a list of WidgetItems, an AlignTextBoxHeight flag and an HTML id.
 */
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets
{
    public class ItemList : PageWidget
    {
        public List<WidgetItem> Items { get; set; }

        public bool AlignTextBoxHeight { get; set; }

        public string HtmlId { get; set; }
    }
}
