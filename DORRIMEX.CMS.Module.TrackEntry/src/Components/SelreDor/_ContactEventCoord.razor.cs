/*
 * Exposes one order value that a parent component supplies as a Blazor parameter, so this
 * component can work with that order's data.
 */
namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    using DORRIMEX.CMS.Common.DTOs.TrackEntry;
    using DORRIMEX.CMS.Common.Interfaces;
    using DORRIMEX.CMS.Shared.UI.Components;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.Extensions.Localization;

    using FluentValidation;
    using DORRIMEX.CMS.Common.DTOs.Shop;
    using DORRIMEX.Blazor.Shared.UI.Components;
    using DORRIMEX.CMS.Common.DTOs.Account;

    /// <summary>
    /// Code-Behind partial view.
    /// </summary>
    public partial class _ContactEventCoord
    {
        /// <summary>
        /// The parent sets this; it has no default, so it stays null until the parent assigns it.
        /// </summary>
        [Parameter]
        public OrderManageDTO OrderInfo { get; set; }
    }
}
