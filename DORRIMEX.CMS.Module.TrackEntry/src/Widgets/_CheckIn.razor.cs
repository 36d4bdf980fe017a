/*
 * Declares only the PageWidget parameter this widget receives from its host.
 */
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.TrackEntry.Widgets
{
    public partial class _CheckIn
    {
        [Parameter] public PageWidget Widget { get; set; }
    }
}
