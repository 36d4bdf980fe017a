/*
 * Lists pitch products (type 69), each with its own add handler, and behind a checkbox lists the
 * other products as tickets that go straight into the basket. When ticket products exist, choosing
 * a pitch does not add it. Instead the pitch is stored, ticket quantities are zeroed, each
 * ticket's maximum is scaled by the pitch quantity and a modal opens. The modal's Continue button
 * checks the Adult ticket count against the pitch quantity and warns once if it is short. It then
 * sends the pitch and its chosen tickets as one batch, with each ticket pointing at the pitch's
 * new Id, so OnClickAddToBasket must run before OnClickContinue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Module.Shop.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Widgets;

public class _CampingPitchListing : ProductListingBase
{
    /// <summary>
    /// Products with this type id are pitches; every other base product is treated as a camping
    /// ticket, both when rendering and in OnParametersSetAsync.
    /// </summary>
    private const int CampingPitchProductTypeId = 69;

    /// <summary>
    /// Localizer keyed to this widget type, used for the modal title, messages and button labels.
    /// </summary>
    [Inject] private IStringLocalizer<_CampingPitchListing> L1 { get; set; }

    /// <summary>
    /// Its count decides whether choosing a pitch opens the modal or adds the pitch directly, and
    /// whether the modal is rendered at all.
    /// </summary>
    private List<ProductInfoDTO> _campingTickets = new();

    /// <summary>
    /// Drives the modal's Shown parameter; set when a pitch is chosen and cleared by Continue or by
    /// cancelling.
    /// </summary>
    private bool _showCampingTickets;
    /// <summary>
    /// The pitch variant chosen last; OnClickContinue reads its quantity for the adult check and
    /// sends it first in the batch.
    /// </summary>
    private ProductVariantDTO _campingPitch;

    /// <summary>
    /// True only for the half second after the adult warning appears, so the button shows the
    /// checking label and the disabled class.
    /// </summary>
    private bool _disabled;
    /// <summary>
    /// Set after the first Continue that finds too few adults; while it is set, the next Continue
    /// skips the adult check and adds anyway.
    /// </summary>
    private bool _showWarning;
    
    /// <summary>
    /// Stops OnClickContinue from running a second time while a batch add is in flight.
    /// </summary>
    private bool _adding;
    /// <summary>
    /// Bound to the checkbox that reveals the ticket list for buyers who already have a pitch.
    /// </summary>
    private bool _showJustTickets;

    /// <summary>
    /// Each ticket variant's MaxPurchaseAmount as first seen, keyed by ItemId, so scaling always
    /// starts from the original value and never from an already scaled one.
    /// </summary>
    private Dictionary<Guid, int?> _origMaxPurchaseAmounts;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The lifted comparison is false when Widget or BaseProducts is null, so then only the
        // modal block below can render.
        if (Widget?.BaseProducts?.Count > 0)
        {
            if (!string.IsNullOrEmpty(Widget.Desc))
            {
                // Widget.Desc is inserted as raw markup, not as encoded text.
                __builder.AddContent(0, new MarkupString(Widget.Desc));
            }

            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "standard-product-view");
            foreach (ProductInfoDTO pitch in Widget.BaseProducts.Where(bp => bp.ProductTypeId == CampingPitchProductTypeId))
            {
                __builder.OpenComponent<_StandardView>(3);
                __builder.AddComponentParameter(4, "Product", pitch);
                // Pitch tiles use the overridden OnClickAddToBasket, which opens the ticket modal
                // instead of adding when tickets exist.
                __builder.AddComponentParameter(5, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
                __builder.CloseComponent();
            }
            __builder.CloseElement();

            if (Widget.BaseProducts.Count(bp => bp.ProductTypeId != CampingPitchProductTypeId) > 0)
            {
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "style", "display: grid; grid-template-columns: auto min-content");
                __builder.AddMarkupContent(8, "<p>I/We already have a pitch allocated, but wish to purchase additional per person camping tickets</p>\r\n            ");
                __builder.OpenElement(9, "input");
                __builder.AddAttribute(10, "type", "checkbox");
                __builder.AddAttribute(11, "class", "large");
                // The value attribute, the onchange binder and SetUpdatesAttributeName together
                // form a two-way binding, so ticking the box sets _showJustTickets and the
                // re-render shows the ticket list.
                __builder.AddAttribute(12, "value", BindConverter.FormatValue(_showJustTickets));
                __builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => _showJustTickets = value, _showJustTickets));
                __builder.SetUpdatesAttributeName("value");
                __builder.CloseElement();
                __builder.CloseElement();

                if (_showJustTickets)
                {
                    __builder.OpenElement(14, "div");
                    __builder.AddAttribute(15, "class", "standard-product-view");
                    foreach (ProductInfoDTO ticket in Widget.BaseProducts.Where(bp => bp.ProductTypeId != CampingPitchProductTypeId))
                    {
                        __builder.OpenComponent<_StandardView>(16);
                        __builder.AddComponentParameter(17, "Product", ticket);
                        // Tickets chosen here are added on their own, with no pitch link and no
                        // camping tags.
                        __builder.AddComponentParameter(18, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddJustTicketsToBasket));
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                }
            }
        }

        // The modal stays in the tree while ticket products exist; Shown, not this condition,
        // controls whether it is visible between openings.
        if (_campingTickets?.Count > 0)
        {
            __builder.OpenComponent<_Modal>(19);
            __builder.AddComponentParameter(20, "Title", L1["ModalTitle"].Value);
            __builder.AddComponentParameter(21, "Shown", _showCampingTickets);
            __builder.AddComponentParameter(22, "OnCancel", EventCallback.Factory.Create(this, OnCloseModal));
            __builder.AddAttribute(23, "ChildContent", new RenderFragment(__builder2 =>
            {
                __builder2.OpenElement(24, "div");
                __builder2.AddAttribute(25, "class", "shop-widgets fade-in within-modal");
                __builder2.OpenElement(26, "p");
                __builder2.AddContent(27, new MarkupString(L1["Pitch Message"].Value));
                __builder2.CloseElement();
                __builder2.AddMarkupContent(28, "\r\n                ");
                __builder2.OpenElement(29, "div");
                __builder2.AddAttribute(30, "class", "standard-product-view hide-add");
                foreach (ProductInfoDTO ticket in _campingTickets)
                {
                    __builder2.OpenComponent<_StandardView>(31);
                    __builder2.AddComponentParameter(32, "Product", ticket);
                    // Tickets in the modal have no add button; OnClickContinue collects their
                    // chosen quantities instead.
                    __builder2.AddComponentParameter(33, "HideAddButton", true);
                    __builder2.CloseComponent();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(34, "\r\n                ");
                __builder2.OpenElement(35, "div");
                __builder2.AddAttribute(36, "class", "grid-x");
                __builder2.OpenElement(37, "div");
                __builder2.AddAttribute(38, "class", "cell small-12");
                __builder2.OpenElement(39, "a");
                // The button turns from success to warning after a short adult check, and gets the
                // disabled class while checking or adding.
                __builder2.AddAttribute(40, "class", "button expanded " + (_showWarning ? "warning" : "success") + " " + (_disabled || _adding ? "disabled" : ""));
                __builder2.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickContinue));
                // Label priority runs: checking, then the warning, then adding, then the normal
                // add label with its caret.
                if (_disabled)
                {
                    __builder2.OpenElement(42, "span");
                    __builder2.AddContent(43, L1["Checking"].Value);
                    __builder2.CloseElement();
                }
                else if (_showWarning)
                {
                    __builder2.OpenElement(44, "span");
                    __builder2.AddContent(45, L1["Pitch Warning"].Value);
                    __builder2.CloseElement();
                }
                else if (_adding)
                {
                    __builder2.OpenElement(46, "span");
                    __builder2.AddContent(47, L1["Adding..."].Value);
                    __builder2.CloseElement();
                }
                else
                {
                    __builder2.OpenElement(48, "span");
                    __builder2.AddContent(49, L1["Add To Basket"].Value);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(50, "\r\n                                <i class=\"fas fa-caret-right\"></i>");
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }
    
    override protected async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        
        // Rebuilt on every parameter set from the current products, keeping their order.
        _campingTickets = Widget.BaseProducts.Where(bp => bp.ProductTypeId != CampingPitchProductTypeId).ToList();
    }

    public override async Task OnClickAddToBasket(ProductVariantDTO productVariant)
    {
        // A variant with no quantity chosen or no price is ignored on both paths.
        if (productVariant.QuantityRequired == 0 || !productVariant.UnitPriceIncVat.HasValue)
        {
            return;
        }
        
        if (_campingTickets.Count > 0)
        {
            _campingPitch = productVariant;

            // Filled only on the first pitch choice. Dictionary.Add throws if two ticket variants
            // share an ItemId, and the lookup below needs every ticket variant to have been
            // present when the dictionary was filled.
            if (_origMaxPurchaseAmounts == null)
            {
                _origMaxPurchaseAmounts = new Dictionary<Guid, int?>();
                
                foreach (ProductInfoDTO p in _campingTickets)
                {
                    foreach (ProductVariantDTO pv in p.Variants)
                    {
                        _origMaxPurchaseAmounts.Add(pv.ItemId, pv.MaxPurchaseAmount);
                    }
                }
            }
            
            // Clears quantities left from an earlier opening, so the modal starts with no tickets
            // selected.
            _campingTickets.ForEach(a => a.Variants.ForEach(v => v.QuantityRequired = 0));

            foreach (ProductInfoDTO p in _campingTickets)
            {
                foreach (ProductVariantDTO pv in p.Variants)
                {
                    int? origItemQty = _origMaxPurchaseAmounts[pv.ItemId];
                    if (origItemQty != null)
                    {
                        // Caps each ticket at pitch quantity times its original maximum: an
                        // original of 4 with 2 pitches gives 8, and choosing 3 pitches later gives
                        // 12, not 24. A null original leaves the current maximum unchanged.
                        pv.MaxPurchaseAmount = _campingPitch.QuantityRequired * origItemQty;
                    }
                }
            }
            
            _showCampingTickets = true;
        }
        else
        {
            // The variant's Adding flag stops a second click from sending another request before
            // the first returns.
            if (productVariant.Adding)
            {
                return;
            }
            
            productVariant.Adding = true;
            AddToBasketResponseDTO response = await BasketService.AddProductVariant(productVariant, "");
            if (response.Result == eAddBasketResult.Ok)
            {
                ToastService.ShowToast(L["Product Added To Basket"], ToastLevel.Success, 1);
            }
            else
            {
                ToastService.ShowToast(L["Error Adding To Basket", response.Result], ToastLevel.Error, 2);
            }

            productVariant.Adding = false;
        }
    }
    
    private async Task OnClickAddJustTicketsToBasket(ProductVariantDTO productVariant)
    {
        // Same guards as the direct pitch add: ignores repeat clicks, zero quantity and a missing
        // price.
        if (productVariant.Adding || productVariant.QuantityRequired == 0 || !productVariant.UnitPriceIncVat.HasValue)
        {
            return;
        }
        
        productVariant.Adding = true;
        AddToBasketResponseDTO response = await BasketService.AddProductVariant(productVariant, "");
        if (response.Result == eAddBasketResult.Ok)
        {
            ToastService.ShowToast(L["Product Added To Basket"], ToastLevel.Success, 1);
        }
        else
        {
            ToastService.ShowToast(L["Error Adding To Basket", response.Result], ToastLevel.Error, 2);
        }

        productVariant.Adding = false;
    }

    private async Task OnClickContinue()
    {
        // Repeat clicks while a batch is being sent return at once.
        if (_adding)
        {
            return;
        }
        
        _adding = true;
        
        List<ProductVariantDTO> selectedTickets = new List<ProductVariantDTO>();
        foreach (ProductInfoDTO p in _campingTickets)
        {
            // Only variants with a positive quantity are gathered for the batch.
            selectedTickets.AddRange(p.Variants.Where(v => v.QuantityRequired > 0).ToList());
        }
        
        // Only variants named exactly Adult count toward the pitch check.
        int adultCount = selectedTickets.Where(a => a.Name == "Adult").Sum(a => a.QuantityRequired);
        
        // Example: a pitch quantity of 2 with one Adult ticket warns on the first click; because
        // _showWarning is then set, the next click passes and adds anyway.
        if (adultCount < _campingPitch.QuantityRequired && !_showWarning)
        {
            _adding = false;
            ToastService.ShowToast(L1["Continue Warning Message"], ToastLevel.Warning, 10, true);
            _showWarning = true;
            _disabled = true;
            // The handler yields here, so the button renders the checking label before it switches
            // to the warning label.
            await Task.Delay(500);
            _disabled = false;
            return;
        }

        _showWarning = false;

        // A fresh Id on each Continue lets every ticket's ParentBasketItemId tie it to this pitch
        // in the basket.
        _campingPitch.Id = Guid.NewGuid();
        if (_campingPitch.AdditionalInfoEx == null)
        {
            _campingPitch.AdditionalInfoEx = new();
        }
        
        _campingPitch.AdditionalInfoEx.Add(new()
        {
            Type = eAdditionalInfoType.IsCampingPitch
        });

        foreach (ProductVariantDTO pv in selectedTickets)
        {
            if (pv.AdditionalInfoEx == null)
            {
                pv.AdditionalInfoEx = new();
            }
            // Tags each selected ticket as belonging to a pitch and as a camping ticket, alongside
            // the parent link set below.
            pv.AdditionalInfoEx.Add(new()
            {
                Type = eAdditionalInfoType.CampingTicketsForPitch,
                Value = "1"
            });
            pv.AdditionalInfoEx.Add(new()
            {
                Type = eAdditionalInfoType.CampingTicket
            });
            
            pv.ParentBasketItemId = _campingPitch.Id;
        }
        
        // The pitch goes first in the list, ahead of the tickets that reference its Id.
        selectedTickets.Insert(0, _campingPitch);

        AddToBasketResponseDTO response = await BasketService.AddProductVariants(selectedTickets, "");
        if (response.Result == eAddBasketResult.Ok)
        {
            ToastService.ShowToast(L["Product Added To Basket"], ToastLevel.Success, 1);
        }
        else
        {
            selectedTickets.Remove(_campingPitch);
            ToastService.ShowToast(L["Error Adding To Basket", response.Result], ToastLevel.Error, 2);
        }
        
        // The modal closes after either outcome.
        _adding = false;
        _showCampingTickets = false;
    }

    private void OnCloseModal()
    {
        // Clearing the warning means the next Continue after reopening checks the adult count
        // again.
        _showCampingTickets = false;
        _showWarning = false;
    }
}
