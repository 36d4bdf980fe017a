/*
 * Shows the cascaded checkout's validation errors as a list and re-renders whenever the checkout
 * raises OnValidationUpdates. The handler is attached in OnInitialized and detached in Dispose, in
 * each case only if CheckoutInfo is non-null at that moment.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
    public class _ValidationSummary : ComponentBase, IDisposable
    {
        #region Parameters
        [CascadingParameter(Name = "CheckoutInfo")] public CheckoutDTO CheckoutInfo { get; set; }
        #endregion

        #region Life Cycle Methods

        protected override void OnInitialized()
        {
            if(this.CheckoutInfo != null) 
            {
                this.CheckoutInfo.OnValidationUpdates += OnValidationUpdates;
            } 
        }
        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The null-conditional chain renders nothing when the checkout is missing, when its
            // error list is null or when the list is empty; no empty ul is produced.
            if (CheckoutInfo?.ValidationErrors?.Count > 0)
            {
                builder.OpenElement(0, "ul");
                builder.AddAttribute(1, "class", "validation-errors");
                foreach (string error in CheckoutInfo.ValidationErrors)
                {
                    builder.OpenElement(2, "li");
                    builder.AddAttribute(3, "class", "validation-message");
                    // Each error string is rendered as markup rather than encoded text.
                    builder.AddContent(4, (MarkupString)error);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        #endregion

        #region Event Handlers

        public void Dispose()
        {
            if (this.CheckoutInfo != null)
            {
                // Detaching stops the checkout from keeping a reference to this disposed component
                // and calling StateHasChanged on it.
                this.CheckoutInfo.OnValidationUpdates -= OnValidationUpdates;
            }
        }

        protected void OnValidationUpdates(object sender, EventArgs e)
        {

            // Queues a re-render so the list shows the checkout's current ValidationErrors.
            StateHasChanged();
        }
            #endregion
    }
}
