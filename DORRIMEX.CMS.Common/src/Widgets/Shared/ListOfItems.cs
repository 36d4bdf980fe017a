/*
 * A page widget whose only own member is a WidgetItem list, null until set.
 */
using System.Collections.Generic;


namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    /* A list of WidgetItems */
    public class ListOfItems : PageWidget
    {        
        public List<WidgetItem> Items { get; set; }
    }
}
