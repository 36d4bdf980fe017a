/*
 * Renders, as a hand-built Blazor render tree, the user's pending applications for a group: one
 * entry per Saved event product on each vehicle, each with a remove button and a price
 * sub-component, followed by clear and submit buttons. Removing or clearing edits the vehicles'
 * AssignedEventProducts lists in place and then raises a parent callback so the parent can
 * re-render. Submitting gathers the Saved products into an ApplicationDTO and sends it to
 * DisplayCarService. The result either goes to OnAppliedSuccess or, if it carries an error, is
 * shown as a toast. The _applying flag keeps clear and submit from overlapping and adds the
 * "disabled" class to both buttons while it is set.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components
{
    public class _EntryList : ComponentBase
    {
        [Parameter] public List<DisplayVehicleDTO> Vehicles {get; set;}
        [Parameter] public List<QuestionDTO> Questions { get; set; }
        [Parameter] public EventCallback OnRefresh { get; set; }
        [Parameter] public EventCallback OnRefreshVehicleList { get; set; }
        [Parameter] public EventCallback<ApplicationDTO> OnAppliedSuccess { get; set; }
        [Parameter] public GroupDTO Group { get; set; }

        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IDisplayCarService DisplayCarService { get; set; }

        bool _applying { get; set; }
        /// <summary>
        /// Recomputed on every read by counting Saved products across all vehicles; for example, a
        /// vehicle with two Saved products and one of another status plus a vehicle with one Saved
        /// product gives 3.
        /// </summary>
        int PendingApplicationCount => Vehicles.Sum(a => a.AssignedEventProducts.Count(b => b.Status == eEntryStatus.Saved));

        /// <summary>
        /// Blazor's diffing relies on each call site keeping a fixed sequence number, so the loop
        /// body reuses 15–43 on every iteration; when editing, keep the numbers constant per line
        /// and increasing in source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "entry-list");
            builder.AddAttribute(2, "class", "basket entry-list");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "grid-x");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "cell small-12 title");
            builder.AddMarkupContent(7, "<i class=\"fas fa-clipboard-list-check\"></i>\r\n            ");
            builder.OpenElement(8, "span");
            builder.AddContent(9, "Your Application(s) for ");
            builder.AddContent(10, Group?.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n        ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "cell small-12 body");

            // This counts products of any status, so a vehicle holding only non-Saved products
            // skips this message, lists nothing in the loop and falls through to the "select
            // first" prompt.
            if (Vehicles?.Sum(v => v.AssignedEventProducts.Count()) == 0)
            {
                builder.AddMarkupContent(14, "<p>No vehicles have been selected</p>");
            }
            else
            {
                foreach (DisplayVehicleDTO vehicle in Vehicles)
                {
                    // Each foreach iteration gets its own product and vehicle variables, so every
                    // remove button's lambda stays bound to its own pair.
                    foreach (EventProductDTO product in vehicle.AssignedEventProducts.Where(a => a.Status == eEntryStatus.Saved).ToList())
                    {
                        builder.OpenElement(15, "div");
                        builder.AddAttribute(16, "class", "item-header");
                        builder.OpenElement(17, "div");
                        builder.AddAttribute(18, "class", "grid-x");
                        builder.OpenElement(19, "div");
                        builder.AddAttribute(20, "class", "cell auto");
                        builder.OpenElement(21, "span");
                        builder.AddAttribute(22, "class", "product-name");
                        builder.AddContent(23, product.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(24, "\r\n                                ");
                        builder.OpenElement(25, "div");
                        builder.AddAttribute(26, "class", "cell shrink");
                        builder.OpenElement(27, "a");
                        builder.AddAttribute(28, "class", "btn-remove");
                        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickRemoveApplication(product, vehicle)));
                        builder.AddMarkupContent(30, "<i class=\"fas fa-times\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(31, "\r\n                        ");

                        builder.OpenElement(32, "div");
                        builder.AddAttribute(33, "class", "product-details");
                        builder.OpenElement(34, "p");
                        builder.AddContent(35, "Vehicle - ");
                        builder.AddContent(36, vehicle.Registration);
                        builder.CloseElement();
                        builder.AddMarkupContent(37, "\r\n                            ");
                        builder.OpenElement(38, "p");
                        // The cast renders AdditionalInfo as raw HTML markup rather than
                        // HTML-encoded text.
                        builder.AddContent(39, (MarkupString)product.AdditionalInfo);
                        builder.CloseElement();
                        builder.AddMarkupContent(40, "\r\n                            ");
                        builder.OpenComponent<_VariantPrice>(41);
                        builder.AddComponentParameter(42, "Variant", product);
                        // The group's discount is passed as a nullable decimal for the price
                        // component to apply.
                        builder.AddComponentParameter(43, "DiscountPercent", (decimal?)Group.DiscountPercent);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                }

                // Shown when vehicles have assigned products but none of them is in Saved status.
                if (PendingApplicationCount == 0)
                {
                    builder.AddMarkupContent(44, "<p>Select the day(s) you want to come with what vehicle first.</p>");
                }
                else
                {
                    builder.OpenElement(45, "a");
                    // The "disabled" class only changes styling; repeat clicks are actually
                    // stopped by the _applying check inside each handler.
                    builder.AddAttribute(46, "class", "button expanded alert " + (_applying ? "disabled" : ""));
                    builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickClearSelection));
                    builder.AddContent(48, "Clear Application");
                    // Pluralises the label: a count of 1 reads "Clear Application" and 2 reads
                    // "Clear Applications".
                    builder.AddContent(49, PendingApplicationCount > 1 ? "s" : "");
                    builder.CloseElement();
                    builder.AddMarkupContent(50, "\r\n                    ");
                    builder.OpenElement(51, "a");
                    builder.AddAttribute(52, "class", "button expanded success " + (_applying ? "disabled" : ""));
                    builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickApply));
                    builder.AddContent(54, "Submit for Approval");
                    builder.CloseElement();
                    builder.AddMarkupContent(55, "\r\n                    ");
                    builder.AddMarkupContent(56, "<small>By clicking submit you agree to our <a href=\"https://www.venue.example/terms-and-conditions/display-my-vehicle\" target=\"_blank\">terms and conditions</a></small>");
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The flag is set and cleared with no await in between, so the guard only turns this call
        /// aside while OnClickApply is awaiting the service. Saved products are removed from every
        /// vehicle; other statuses stay. The parent is then told through OnRefreshVehicleList.
        /// </summary>
        private async Task OnClickClearSelection()
        {
            if (_applying) return;
            _applying = true;

            foreach(DisplayVehicleDTO vehicle in Vehicles)
            {
                vehicle.AssignedEventProducts.RemoveAll(ep => ep.Status == eEntryStatus.Saved);
            }
            _applying=false;

            await OnRefreshVehicleList.InvokeAsync();
        }

        /// <summary>
        /// Only Saved products can be removed; any other status returns without change. The product
        /// is taken out of the vehicle's own list, the same list object the parent supplied, and
        /// the parent is told through OnRefresh. This path does not check _applying.
        /// </summary>
        private async Task OnClickRemoveApplication(EventProductDTO product, DisplayVehicleDTO vehicle)
        {
            if (product.Status != eEntryStatus.Saved) return;
            vehicle.AssignedEventProducts.Remove(product);
            await OnRefresh.InvokeAsync();
        }

        /// <summary>
        /// Only vehicles with at least one Saved product are included, and each one carries only
        /// its Saved products. v.Id.Value requires every such vehicle to have an Id, or it throws
        /// InvalidOperationException.
        /// </summary>
        public async Task OnClickApply()
        {
            if (_applying) return;
            _applying = true;
            ApplicationDTO application = new()
            {
                GroupID = Group.Id,
                VehicleApplications = Vehicles
                .Where(a => a.AssignedEventProducts.Any(b => b.Status == eEntryStatus.Saved))
                .Select(v => new VehicleApplicationDTO
                {
                    VehicleId = v.Id.Value,
                    VehicleRegistration = v.Registration,
                    AssignedEventProducts = v.AssignedEventProducts.Where(a => a.Status == eEntryStatus.Saved).ToList(),
                })
                .ToList()
            };

            // The application returned by the service replaces the local one; an empty or null
            // Error is treated as success.
            application = await DisplayCarService.Apply(application, 0);
            if (string.IsNullOrEmpty(application.Error))
            {
                await OnAppliedSuccess.InvokeAsync(application);
            }
            else
            {
                ToastService.ShowToast(application.Error, ToastLevel.Error);
            }
            // Reset after either outcome so both buttons lose the "disabled" class on the next
            // render.
            _applying = false;
        }
    }
}
