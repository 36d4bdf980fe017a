/*
 * Shows the order confirmation page after checkout and collects an optional feedback answer. On
 * start it reads an orderid from the query string, loads a CheckoutSuccessDTO, and sends the
 * browser to the site root if that result is flagged as already sent. Otherwise it shows the
 * thank-you text, the order reference, an optional offer banner and a feedback form. The form runs
 * in this order: pick a radio option, then, if that option needs more detail, either choose from a
 * dropdown (where "Other" opens a text box) or type free text. After that AllowSave unlocks the
 * Save button, and a successful save swaps the form for a thank-you line. Like the checkout page,
 * it overrides the top bar basket icon until it is disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Checkout;
using DORRIMEX.CMS.Module.Shop.Components.Checkout;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using System;
using System.Threading.Tasks;
using System.Web;

namespace DORRIMEX.CMS.Module.Shop.Widgets.Checkout
{
    public class _PaymentSuccess : ComponentBase, IDisposable
    {
        [Inject] private IStringLocalizer<_PaymentSuccess> L { get; set; }
        [Inject] private IPaymentService PaymentService { get; set; }
        [Inject] private TopBarIconService TopBarIconService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IModalService ModalService { get; set; }
        [Inject] private ICheckoutService CheckoutService { get; set; }

        [Parameter] public PaymentSuccess Widget { get; set; }

        /// <summary>
        /// True until OnInitializedAsync finishes, so the first render shows the spinner.
        /// </summary>
        private bool _loading = true;
        private CheckoutSuccessDTO _success;
        /// <summary>
        /// The chosen radio option; extra inputs are only rendered beneath this exact instance.
        /// </summary>
        private CheckoutSuccessDTO.FeedbackDTO _selectedOption;
        /// <summary>
        /// Once true, the form is replaced by the thanks text for the rest of this component's
        /// life.
        /// </summary>
        private bool _feedbackSaved;
        /// <summary>
        /// Holds the dropdown choice; it starts empty so the "Other" text box stays hidden until
        /// "Other" is picked.
        /// </summary>
        private string _feedbackSelectedOption = "";
        private string _additionalInfo;
        /// <summary>
        /// True only while SaveFeedbackAnswer is pending; it switches the button label and blocks a
        /// second submit.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Example: an option with NeedAdditional false allows saving as soon as it is picked. One
        /// with NeedAdditional true allows it only once _additionalInfo holds text, either a
        /// dropdown choice or typed text. With no option selected it is always false.
        /// </summary>
        private bool AllowSave
        {
            get
            {
                // Not needed additional
                if (_selectedOption != null && !_selectedOption.NeedAdditional)
                {
                    return true;
                }

                // Option selected and not empty
                if (_selectedOption != null && _selectedOption.NeedAdditional && !string.IsNullOrEmpty(_additionalInfo))
                {
                    return true;
                }

                return false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "grid-x grid-margin-x");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "cell small-12 large-5 large-order-2");
            // The basket column depends only on the DTO, so it is also drawn while the
            // already-sent redirect is in progress.
            if (_success != null)
            {
                builder.OpenComponent<_Basket>(6);
                builder.AddComponentParameter(7, "IsCheckout", true);
                builder.AddComponentParameter(8, "BasketDTO", _success.Basket);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "cell small-12 large-7 large-order-1");
            if (_loading)
            {
                builder.OpenComponent<_Loading>(12);
                builder.CloseComponent();
            }
            else if (_success != null && !_success.AlreadySent)
            {
                builder.OpenElement(13, "section");
                builder.OpenElement(14, "h2");
                builder.AddMarkupContent(15, "<i class=\"fa fa-gift\"></i>");
                builder.AddContent(16, L["Thank you"].Value);
                builder.CloseElement();
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "body");
                builder.OpenElement(20, "p");
                builder.AddContent(21, L["Success Message"].Value);
                builder.CloseElement();
                builder.OpenElement(23, "p");
                builder.AddContent(24, L["Your order reference is"].Value);
                builder.OpenElement(25, "b");
                builder.AddContent(26, _success.OrderRef);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(28, "p");
                builder.AddContent(29, L["Email order message"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // When this flag on the DTO is set, a fixed offer banner is shown whose link opens
                // in a new tab.
                if (_success.HasBMW)
                {
                    builder.OpenElement(30, "section");
                    builder.OpenElement(31, "h2");
                    builder.AddMarkupContent(32, "<i class=\"fas fa-gift\"></i>");
                    builder.AddContent(33, L["BMW offer"].Value);
                    builder.CloseElement();
                    builder.AddMarkupContent(35, "<div class=\"body\"><a rel=\"noopener\" href=\"https://partner-offer.example/offer\" target=\"_blank\"><img src=\"https://static-content.example/manual/partner/offer-banner.jpg\" alt></a></div>");
                    builder.CloseElement();
                }

                if (_success?.FeedbackOptions?.Count > 0)
                {
                    builder.OpenElement(36, "section");
                    builder.OpenElement(37, "h2");
                    builder.AddMarkupContent(38, "<i class=\"fa fa-gift\"></i>");
                    builder.AddContent(39, L["Before you go title"].Value);
                    builder.CloseElement();
                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "class", "body");
                    // Switches between the feedback form and the thanks line depending on whether
                    // a save has completed.
                    if (!_feedbackSaved)
                    {
                        builder.OpenElement(43, "p");
                        builder.AddContent(44, L["Before you go message"].Value);
                        builder.CloseElement();
                        builder.OpenElement(46, "div");
                        builder.AddAttribute(47, "class", "feedback-questions");
                        foreach (var item in _success.FeedbackOptions)
                        {
                            builder.OpenElement(48, "div");
                            builder.AddAttribute(49, "class", "select");
                            builder.OpenElement(50, "input");
                            builder.AddAttribute(51, "type", "radio");
                            // All radios share one name so the browser keeps only one checked;
                            // each option's Name also serves as the id its label points to.
                            builder.AddAttribute(52, "name", "feedback");
                            builder.AddAttribute(53, "id", item.Name);
                            // The foreach variable is fresh for each pass, so each lambda captures
                            // its own item and selecting a radio stores that option.
                            builder.AddAttribute(54, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnChange(item)));
                            builder.AddAttribute(55, "value", item.Name);
                            builder.CloseElement();
                            builder.CloseElement();

                            builder.OpenElement(57, "div");
                            builder.AddAttribute(58, "class", "label");
                            builder.OpenElement(59, "label");
                            builder.AddAttribute(60, "for", item.Name);
                            builder.AddContent(61, item.Name);
                            builder.CloseElement();
                            builder.CloseElement();

                            // Reference equality is used, so the extra inputs appear under the one
                            // instance that OnChange stored.
                            if (ReferenceEquals(_selectedOption, item) && item.NeedAdditional)
                            {
                                if (item.Options?.Count > 0)
                                {
                                    builder.OpenElement(62, "div");
                                    builder.AddAttribute(63, "class", "additional-info");
                                    builder.OpenElement(64, "select");
                                    builder.AddAttribute(65, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnFeedbackOptionSelected));
                                    builder.OpenElement(66, "option");
                                    // The placeholder has an empty value. Picking it sets
                                    // _additionalInfo to an empty string, which makes AllowSave
                                    // false again.
                                    builder.AddAttribute(67, "value");
                                    builder.AddContent(68, "Please select");
                                    builder.CloseElement();
                                    foreach (var option in item.Options)
                                    {
                                        builder.OpenElement(69, "option");
                                        builder.AddAttribute(70, "value", option);
                                        builder.AddContent(71, option);
                                        builder.CloseElement();
                                    }
                                    builder.CloseElement();

                                    // The match is exact and case-sensitive, so only an option
                                    // whose value is literally "Other" opens the text box.
                                    if (_feedbackSelectedOption == "Other")
                                    {
                                        builder.OpenElement(72, "input");
                                        builder.AddAttribute(73, "type", "text");
                                        builder.AddAttribute(74, "value", BindConverter.FormatValue(_additionalInfo));
                                        // Binding on oninput updates _additionalInfo on every
                                        // keystroke, so AllowSave and the button state follow the
                                        // typing. SetUpdatesAttributeName tells the renderer that
                                        // this event changes the value attribute.
                                        builder.AddAttribute(75, "oninput", EventCallback.Factory.CreateBinder(this, value => _additionalInfo = value, _additionalInfo));
                                        builder.SetUpdatesAttributeName("value");
                                        builder.CloseElement();
                                    }
                                    builder.CloseElement();
                                }
                                else
                                {
                                    builder.OpenElement(76, "div");
                                    builder.AddAttribute(77, "class", "additional-info");
                                    builder.OpenElement(78, "input");
                                    builder.AddAttribute(79, "type", "text");
                                    builder.AddAttribute(80, "value", BindConverter.FormatValue(_additionalInfo));
                                    builder.AddAttribute(81, "oninput", EventCallback.Factory.CreateBinder(this, value => _additionalInfo = value, _additionalInfo));
                                    builder.SetUpdatesAttributeName("value");
                                    builder.CloseElement();
                                    builder.CloseElement();
                                }
                            }
                        }
                        builder.CloseElement();

                        builder.OpenElement(83, "a");
                        // The disabled class is styling only; OnClickSaveFeedback checks AllowSave
                        // again before saving.
                        builder.AddAttribute(84, "class", "button " + (AllowSave ? "" : "disabled"));
                        builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickSaveFeedback));
                        if (_saving)
                        {
                            builder.OpenElement(86, "span");
                            builder.AddContent(87, L["Saving"].Value);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(88, "span");
                            builder.AddContent(89, L["Save"].Value);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(90, "p");
                        builder.AddContent(91, L["Thanks for the feedback"].Value);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            TopBarIconService.BasketIcon = builder =>
            {
                builder.OpenComponent<_BasketIconOverride>(0);
                builder.CloseComponent();
            };

            TopBarIconService.NotifyOnRefresh();
        }

        protected override async Task OnInitializedAsync()
        {
            var uri = NavManager.Uri;
            var queryStrings = HttpUtility.ParseQueryString(new Uri(uri).Query.ToLower());

            Guid? orderId = null;
            if (Guid.TryParse(queryStrings.Get("orderid"), out Guid tryGetOrderId))
            {
                orderId = tryGetOrderId;
            }

            if (orderId != null)
            {
                _success = await CheckoutService.GetCheckoutSuccess(orderId.Value);

                // When AlreadySent is set, the browser goes to the site root with forceLoad, which
                // is a full page load rather than an in-app navigation.
                if (_success.AlreadySent)
                {
                    NavManager.NavigateTo("/", true);
                }
            }

            _loading = false;
        }


        /// <summary>
        /// A dropdown choice other than "Other" becomes the additional info directly; for example
        /// picking "Friend" sets _additionalInfo to "Friend" and enables Save. "Other" clears the
        /// text so the user has to type it.
        /// </summary>
        void OnFeedbackOptionSelected(ChangeEventArgs e)
        {
            _feedbackSelectedOption = e.Value.ToString();
            Console.WriteLine("Feedback: " + _feedbackSelectedOption);

            if (_feedbackSelectedOption != "Other")
            {
                _additionalInfo = _feedbackSelectedOption;
            }
            else
            {
                _additionalInfo = "";
            }

        }

        private async Task OnClickSaveFeedback()
        {
            // Returning early covers both a click while a save is pending and a click on the
            // disabled-looking button.
            if (_saving || !AllowSave)
            {
                return;
            }

            // Because the handler awaits, the component renders once here with the "Saving" label
            // and again when the task completes with the thanks text.
            _saving = true;
            await CheckoutService.SaveFeedbackAnswer(_success.OrderId, _selectedOption.Name, _additionalInfo);
            _saving = false;
            _feedbackSaved = true;
        }

        /// <summary>
        /// Only records the choice; the re-render triggered by the event callback then shows any
        /// extra inputs for it.
        /// </summary>
        private void OnChange(CheckoutSuccessDTO.FeedbackDTO option)
        {
            _selectedOption = option;
        }

        /// <summary>
        /// Restores the default top bar basket icon by clearing the override and asking the top bar
        /// to refresh.
        /// </summary>
        public void Dispose()
        {
            TopBarIconService.BasketIcon = null;
            TopBarIconService.NotifyOnRefresh();
        }
    }
}
