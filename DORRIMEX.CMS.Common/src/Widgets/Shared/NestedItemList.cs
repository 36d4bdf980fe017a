/*
 * A page widget holding a tree of WidgetItemExtended entries, starting empty, with flags for tabs,
 * layout direction, title and expansion.
 */
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    public class NestedItemList : PageWidget
    {
        public List<WidgetItemExtended> Items { get; set; } = new();

        public bool TabsVisible { get; set; }

        public string TabsClass {  get; set; }

        public bool Horizontal { get; set; }

        public bool TitleVisible { get; set; } = true;

        public bool Expanded { get; set; }

        public bool EditExpanded { get; set; }
    }
}
