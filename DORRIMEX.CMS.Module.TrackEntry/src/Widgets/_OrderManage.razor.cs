/*
 * Exposes only the widget parameter that the page passes in; the class adds no behavior of its
 * own.
 */
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.TrackEntry.Widgets;

public partial class _OrderManage
{
    [Parameter]
    public PageWidget Widget { get; set; }
}
