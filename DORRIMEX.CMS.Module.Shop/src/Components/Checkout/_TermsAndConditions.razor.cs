/*
 * Renders the checkout legal notice inside a div with class "legal-text". When the site's current
 * ISO language is "es", the notice is a fixed Spanish paragraph. Otherwise it is an English
 * paragraph whose terms links come from the cascaded checkout's TandCs entries that have a Link,
 * falling back to one generic terms link. The language is chosen once in OnInitialized and read on
 * every render. After the paragraph, the Text of every TandCs entry is appended as markup,
 * whichever language was chosen.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
    public class _TermsAndConditions : ComponentBase
    {
        #region Properties
        /// <summary>
        /// Defaults to English until OnInitialized finds a Spanish language code.
        /// </summary>
        private bool _useEs = false;
        #endregion

        #region Parameters
        /// <summary>
        /// Supplied by an ancestor cascading under the name "CheckoutInfo"; BuildRenderTree reads
        /// CheckoutInfo.TandCs without checking CheckoutInfo itself for null.
        /// </summary>
        [CascadingParameter(Name = "CheckoutInfo")] public CheckoutDTO CheckoutInfo { get; set; }
        #endregion

        #region Dependency Injection

        [Inject]
        IWebsiteService WebsiteService { get; set; }
        #endregion

        #region Life Cycle Methods

        protected override void OnInitialized()
        {
            // Lowercasing first means "ES" or "Es" also selects Spanish, while any other code,
            // such as "en", keeps English.
            if (WebsiteService.CurrentIsoLanguage.ToLower() == "es")
            {
                _useEs = true;
            }
        }
        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "legal-text");
            if (_useEs)
            {
                builder.AddMarkupContent(2, "<p>Al realizar un pedido acepta nuestras <a href=\"https://www.shop-legal.example/terms-and-conditions\" target=\"_blank\">condiciones generales</a> y nuestra <a href=\"https://www.shop-legal.example/privacy-policy\" target=\"_blank\">política de privacidad</a></p>");
            }
            else
            {
                builder.OpenElement(3, "p");
                builder.AddMarkupContent(4, "\r\n            By placing an order with us you are agreeing to our\r\n");

                // Entries with a null or empty Link are dropped, and a null TandCs becomes an
                // empty list, so either case leads to the generic fallback link.
                List<AdditionalTandCsDTO> linkedTandCs = CheckoutInfo.TandCs != null
                    ? CheckoutInfo.TandCs.Where(t => !string.IsNullOrEmpty(t.Link)).ToList()
                    : new List<AdditionalTandCsDTO>();

                if (linkedTandCs.Count > 0)
                {
                    // Each linked entry gets its own anchor, so entries named "A" and "B" render
                    // "Terms and Conditions for A" and "Terms and Conditions for B" back to back
                    // with no separator between them.
                    foreach (AdditionalTandCsDTO tandC in linkedTandCs)
                    {
                        builder.OpenElement(5, "a");
                        builder.AddAttribute(6, "href", tandC.Link);
                        builder.AddAttribute(7, "target", "_blank");
                        builder.AddContent(8, "Terms and Conditions for ");
                        builder.AddContent(9, tandC.Name);
                        builder.CloseElement();
                    }
                    // The MarkupString cast makes AddContent emit the text as markup rather than
                    // encoded text.
                    builder.AddContent(10, (MarkupString)" and ");
                }
                else
                {
                    builder.AddMarkupContent(11, "<a href=\"https://www.shop-legal.example/terms-and-conditions\" target=\"_blank\">Terms and Conditions</a>");
                    builder.AddContent(12, (MarkupString)" and ");
                }
                builder.AddMarkupContent(13, "<a href=\"https://www.shop-legal.example/privacy-policy\" target=\"_blank\">Privacy Policy</a>.\r\n        ");
                builder.CloseElement();
            }

            // Runs in both languages, and entries without a Link still add their Text here; each
            // Text is inserted as markup, not encoded.
            if (CheckoutInfo.TandCs != null)
            {
                foreach (AdditionalTandCsDTO tandC in CheckoutInfo.TandCs)
                {
                    builder.AddContent(14, (MarkupString)tandC.Text);
                }
            }
            builder.CloseElement();
        }
        #endregion
    }
}
