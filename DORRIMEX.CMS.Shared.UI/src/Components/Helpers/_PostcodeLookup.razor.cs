/*
 * Renders an address form that either searches for addresses as the user types or, once the user
 * chooses, shows an editable field for each address line. Each key release restarts a one-second
 * single-shot timer. When the timer elapses, SearchResults queries the injected lookup service
 * with the typed text, the selected country's ISO3 code and the current container id. Picking a
 * result whose type is address fetches the full record, replaces Address, refreshes the country
 * selector and raises AddressChanged; picking any other result searches inside it as a container.
 * Address is also the EditForm model, so Validate checks it against the form's data-annotation
 * rules.
 */
using System.Linq.Expressions;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Components.Helpers;

/// <summary>
/// AddressChanged is raised only after a country change or a picked result. Manual-entry fields
/// write straight into the existing Address object and do not raise it, so a parent that needs
/// those edits must read the instance it passed in.
/// </summary>
public class _PostcodeLookup : ComponentBase, IDisposable
{
    [Parameter]
    public AddressDTO Address { get; set; }

    [Parameter]
    public EventCallback<AddressDTO> AddressChanged { get; set; }

    [Parameter]
    public bool ShowCountryCode { get; set; }

    [Parameter]
    public CountryDTO Country { get; set; }

    /// <summary>
    /// Captured at render so OnClickResult can push a newly retrieved address into the selector. It
    /// stays null while the selector is not rendered, which OnClickResult checks before calling
    /// Refresh.
    /// </summary>
    private _CountrySelect _countrySelect { get; set; }

    /// <summary>
    /// Nothing in this class sets this back to false, so switching to manual entry is one-way for
    /// the component's lifetime.
    /// </summary>
    private bool _showManualEntry { get; set; }
    /// <summary>
    /// True whenever the last search produced a non-null list, even an empty one. In that case the
    /// results panel shows an empty list.
    /// </summary>
    private bool _hasResults { get; set; }
    /// <summary>
    /// Set on each key release and cleared when a search finishes or the user clicks outside. It
    /// keeps the "Searching..." line visible while the debounce timer runs.
    /// </summary>
    private bool _searching { get; set; }

    /// <summary>
    /// Null when the search text is blank or after an outside click. The list holds at most 10
    /// entries because SearchResults requests that limit.
    /// </summary>
    private List<AddressFoundDTO> _results { get; set; }
    /// <summary>
    /// Single-shot debounce timer. OnKeyUp stops and restarts it, so a search runs only once typing
    /// has paused for a full second.
    /// </summary>
    private System.Timers.Timer _typeTimer { get; set; }
    /// <summary>
    /// Id of a non-address result the user drilled into. It is passed to Find to narrow the search.
    /// It is cleared by a new keystroke, the Back item, an outside click or picking a final
    /// address.
    /// </summary>
    private string _container { get; set; }

    [Parameter]
    public bool LabelInline { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The country selector also appears in manual-entry mode even when ShowCountryCode is
        // false, so a manually typed address can still get a country.
        if (ShowCountryCode || _showManualEntry)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<_CountrySelect>(1);
            builder.AddComponentParameter(2, "Address", Address);
            builder.AddComponentParameter(3, "CountryChanged", EventCallback.Factory.Create<CountryDTO>(this, OnCountryChanged));
            builder.AddComponentReferenceCapture(4, value => _countrySelect = (_CountrySelect)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The form body is a fragment over the EditContext. It holds either the lookup UI, which
        // ends with an early return, or the manual fields below it, never both.
        RenderFragment<EditContext> childContent = context => formBuilder =>
        {
            // Adding the validator inside the form makes the data-annotation attributes on
            // AddressDTO apply to this EditContext. Validate and the ValidationMessage components
            // below depend on it.
            formBuilder.OpenComponent<DataAnnotationsValidator>(8);
            formBuilder.CloseComponent();

            if (!_showManualEntry)
            {
                formBuilder.OpenElement(9, "div");
                formBuilder.AddAttribute(10, "class", "auto-lookup");
                formBuilder.AddAttribute(11, "tabindex", "0");
                formBuilder.OpenElement(12, "div");
                formBuilder.AddAttribute(13, "class", "form-group");
                formBuilder.OpenElement(14, "div");
                formBuilder.AddAttribute(15, "class", "grid-x grid-margin-x");
                formBuilder.OpenElement(16, "div");
                formBuilder.AddAttribute(17, "class", "cell small-12");

                formBuilder.OpenElement(18, "input");
                formBuilder.AddAttribute(19, "type", "text");
                formBuilder.AddAttribute(20, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusInPostcode));
                formBuilder.AddAttribute(21, "placeholder", "Start typing your address or postcode...");
                formBuilder.AddAttribute(22, "autocomplete", "none");
                formBuilder.AddAttribute(23, "name", "aklhlds");
                formBuilder.AddAttribute(24, "style", "margin-bottom: 0px;");
                // Key release drives the debounce, while oninput below keeps _addressSearch
                // current. Because input fires before keyup, the text is up to date by the time
                // the timer elapses.
                formBuilder.AddAttribute(25, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyUp));
                formBuilder.AddAttribute(26, "value", BindConverter.FormatValue(_addressSearch));
                formBuilder.AddAttribute(27, "oninput", EventCallback.Factory.CreateBinder(this, value => _addressSearch = value, _addressSearch));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();

                // The results panel exists while a search is pending or finished. The
                // click-outside overlay further down hides it by clearing both flags.
                if (_searching || _hasResults)
                {
                    formBuilder.OpenElement(28, "div");
                    formBuilder.AddAttribute(29, "class", "address-lookup-results");

                    if (_searching || _hasResults)
                    {
                        formBuilder.OpenElement(30, "p");
                        formBuilder.AddAttribute(31, "class", "info");
                        formBuilder.AddContent(32, L["KeepTyping"].Value);
                        formBuilder.CloseElement();
                    }

                    if (_searching)
                    {
                        formBuilder.OpenElement(33, "p");
                        formBuilder.AddAttribute(34, "class", "search-info");
                        formBuilder.AddContent(35, L["Searching..."].Value);
                        formBuilder.CloseElement();
                    }

                    if (_hasResults)
                    {
                        formBuilder.OpenElement(36, "ul");
                        if (_results != null)
                        {
                            // While browsing inside a container, a Back item comes first. Clicking
                            // it clears the container and reruns the search at the top level.
                            if (_container != null)
                            {
                                formBuilder.OpenElement(37, "li");
                                formBuilder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearContainer));
                                formBuilder.OpenElement(39, "p");
                                formBuilder.AddMarkupContent(40, "<i class=\"fas fa-arrow-left\" style=\"margin-right: 10px\"></i>");
                                formBuilder.AddContent(41, L["Back"].Value);
                                formBuilder.CloseElement();
                                formBuilder.CloseElement();
                            }

                            foreach (AddressFoundDTO result in _results)
                            {
                                // Each closure captures its own result from the foreach variable,
                                // so clicking an item passes that item to OnClickResult.
                                formBuilder.OpenElement(42, "li");
                                formBuilder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickResult(result)));
                                // Keying by the result object lets the diff match list items by
                                // identity when a new search returns a different list.
                                formBuilder.SetKey(result);
                                formBuilder.OpenElement(44, "p");
                                formBuilder.AddContent(45, result.Text);
                                formBuilder.AddContent(46, " (");
                                formBuilder.AddContent(47, result.Type);
                                formBuilder.AddContent(48, ")");
                                formBuilder.CloseElement();
                                formBuilder.OpenElement(50, "p");
                                formBuilder.AddContent(51, result.Description);
                                formBuilder.CloseElement();
                                formBuilder.CloseElement();
                            }
                        }
                        formBuilder.CloseElement();
                    }

                    formBuilder.CloseElement();
                }

                // This transparent layer exists only while results are shown. A click anywhere
                // outside the list lands on it and closes the panel through OnClickOutside.
                if (_results != null && _hasResults)
                {
                    formBuilder.OpenElement(52, "div");
                    formBuilder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOutside));
                    formBuilder.AddAttribute(54, "class", "outside-click-detector");
                    formBuilder.CloseElement();
                }

                formBuilder.CloseElement();

                formBuilder.OpenElement(56, "div");
                formBuilder.AddAttribute(57, "class", "cell small-12");
                formBuilder.OpenElement(58, "p");
                formBuilder.AddAttribute(59, "style", "margin-top: 20px");
                formBuilder.OpenElement(60, "a");
                formBuilder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableManualEntry));
                formBuilder.AddContent(62, L["ClickHere"].Value);
                formBuilder.CloseElement();
                formBuilder.AddContent(63, " ");
                formBuilder.AddContent(64, L["ManuallyEnter"].Value);
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                // Once an address has a first line, it is shown formatted. Validation messages for
                // Line1 and Postcode follow, so required-field errors still appear in lookup mode,
                // where those inputs are not rendered.
                if (Address != null && !string.IsNullOrWhiteSpace(Address.Line1))
                {
                    formBuilder.OpenElement(65, "div");
                    formBuilder.AddAttribute(66, "class", "cell small-12");
                    formBuilder.OpenElement(67, "div");
                    formBuilder.AddAttribute(68, "class", "form-group");
                    formBuilder.OpenElement(69, "div");
                    formBuilder.AddAttribute(70, "class", "looked-up-address");
                    // Wrapping the string in MarkupString inserts the formatter's output as markup
                    // rather than as encoded text.
                    formBuilder.AddContent(71, (MarkupString)AddressFormatter.ToHtmlNewLineFormattedString(Address));
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    // Each AddValidationMessage call uses two sequence numbers, here 73 and 74.
                    // That is why the next call starts at 76.
                    AddValidationMessage(formBuilder, 73, () => Address.Line1);
                    AddValidationMessage(formBuilder, 76, () => Address.Postcode);
                }

                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.CloseElement();
                // Returning here skips the manual-entry markup. The three closes above balance the
                // auto-lookup, form-group and grid elements opened at the top of this branch.
                return;
            }

            // Manual-entry fields bind with onchange, so Address is updated when a field loses
            // focus or is committed, not on every keystroke.
            formBuilder.OpenElement(78, "div");
            formBuilder.AddAttribute(79, "class", "manual-lookup");

            formBuilder.OpenElement(80, "div");
            formBuilder.AddAttribute(81, "class", "grid-x");
            formBuilder.AddMarkupContent(82, "<div class=\"cell small-12 medium-3\"><label for=\"AddressCompany\">Company</label></div>");
            formBuilder.OpenElement(83, "div");
            formBuilder.AddAttribute(84, "class", "cell small-12 medium-9");
            formBuilder.OpenElement(85, "input");
            formBuilder.AddAttribute(86, "id", "AddressCompany");
            formBuilder.AddAttribute(87, "type", "text");
            // Company, Town and both address lines are limited in the browser to 50 or 100
            // characters. County and Postcode have no maxlength.
            formBuilder.AddAttribute(88, "maxlength", "50");
            formBuilder.AddAttribute(89, "value", BindConverter.FormatValue(Address.CompanyName));
            formBuilder.AddAttribute(90, "onchange", EventCallback.Factory.CreateBinder(this, value => Address.CompanyName = value, Address.CompanyName));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            AddValidationMessage(formBuilder, 92, () => Address.CompanyName);
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenElement(95, "div");
            formBuilder.AddAttribute(96, "class", "grid-x");
            formBuilder.OpenElement(97, "div");
            formBuilder.AddAttribute(98, "class", "cell small-12 medium-3");
            formBuilder.OpenElement(99, "label");
            formBuilder.AddAttribute(100, "for", "AddressLine1");
            formBuilder.AddContent(101, L["Line1"].Value);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.OpenElement(103, "div");
            formBuilder.AddAttribute(104, "class", "cell small-12 medium-9");
            formBuilder.OpenElement(105, "input");
            formBuilder.AddAttribute(106, "id", "AddressLine1");
            formBuilder.AddAttribute(107, "type", "text");
            formBuilder.AddAttribute(108, "maxlength", "100");
            formBuilder.AddAttribute(109, "value", BindConverter.FormatValue(Address.Line1));
            formBuilder.AddAttribute(110, "onchange", EventCallback.Factory.CreateBinder(this, value => Address.Line1 = value, Address.Line1));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            AddValidationMessage(formBuilder, 112, () => Address.Line1);
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenElement(115, "div");
            formBuilder.AddAttribute(116, "class", "grid-x");
            formBuilder.OpenElement(117, "div");
            formBuilder.AddAttribute(118, "class", "cell small-12 medium-3");
            formBuilder.OpenElement(119, "label");
            formBuilder.AddAttribute(120, "for", "AddressLine2");
            formBuilder.AddContent(121, L["Line2"].Value);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.OpenElement(123, "div");
            formBuilder.AddAttribute(124, "class", "cell small-12 medium-9");
            formBuilder.OpenElement(125, "input");
            formBuilder.AddAttribute(126, "id", "AddressLine2");
            formBuilder.AddAttribute(127, "type", "text");
            formBuilder.AddAttribute(128, "maxlength", "100");
            formBuilder.AddAttribute(129, "value", BindConverter.FormatValue(Address.Line2));
            formBuilder.AddAttribute(130, "onchange", EventCallback.Factory.CreateBinder(this, value => Address.Line2 = value, Address.Line2));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            AddValidationMessage(formBuilder, 132, () => Address.Line2);
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenElement(135, "div");
            formBuilder.AddAttribute(136, "class", "grid-x");
            formBuilder.OpenElement(137, "div");
            formBuilder.AddAttribute(138, "class", "cell small-12 medium-3");
            formBuilder.OpenElement(139, "label");
            formBuilder.AddAttribute(140, "for", "AddressTown");
            formBuilder.AddContent(141, L["Town"].Value);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.OpenElement(143, "div");
            formBuilder.AddAttribute(144, "class", "cell small-12 medium-9");
            formBuilder.OpenElement(145, "input");
            formBuilder.AddAttribute(146, "id", "AddressTown");
            formBuilder.AddAttribute(147, "type", "text");
            formBuilder.AddAttribute(148, "maxlength", "50");
            formBuilder.AddAttribute(149, "value", BindConverter.FormatValue(Address.Town));
            formBuilder.AddAttribute(150, "onchange", EventCallback.Factory.CreateBinder(this, value => Address.Town = value, Address.Town));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            AddValidationMessage(formBuilder, 152, () => Address.Town);
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenElement(155, "div");
            formBuilder.AddAttribute(156, "class", "grid-x");
            formBuilder.OpenElement(157, "div");
            formBuilder.AddAttribute(158, "class", "cell small-12 medium-3");
            formBuilder.OpenElement(159, "label");
            formBuilder.AddAttribute(160, "for", "AddressCounty");
            formBuilder.AddContent(161, L["County"].Value);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.OpenElement(163, "div");
            formBuilder.AddAttribute(164, "class", "cell small-12 medium-9");
            formBuilder.OpenElement(165, "input");
            formBuilder.AddAttribute(166, "id", "AddressCounty");
            formBuilder.AddAttribute(167, "type", "text");
            formBuilder.AddAttribute(168, "value", BindConverter.FormatValue(Address.County));
            formBuilder.AddAttribute(169, "onchange", EventCallback.Factory.CreateBinder(this, value => Address.County = value, Address.County));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            AddValidationMessage(formBuilder, 171, () => Address.County);
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.OpenElement(174, "div");
            formBuilder.AddAttribute(175, "class", "grid-x");
            formBuilder.OpenElement(176, "div");
            formBuilder.AddAttribute(177, "class", "cell small-12 medium-3");
            formBuilder.OpenElement(178, "label");
            formBuilder.AddAttribute(179, "for", "AddressPostcode");
            formBuilder.AddContent(180, L["Postcode"].Value);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.OpenElement(182, "div");
            formBuilder.AddAttribute(183, "class", "cell small-12 medium-9");
            formBuilder.OpenElement(184, "input");
            formBuilder.AddAttribute(185, "id", "AddressPostcode");
            formBuilder.AddAttribute(186, "type", "text");
            formBuilder.AddAttribute(187, "value", BindConverter.FormatValue(Address.Postcode));
            formBuilder.AddAttribute(188, "onchange", EventCallback.Factory.CreateBinder(this, value => Address.Postcode = value, Address.Postcode));
            formBuilder.SetUpdatesAttributeName("value");
            formBuilder.CloseElement();
            AddValidationMessage(formBuilder, 190, () => Address.Postcode);
            formBuilder.CloseElement();
            formBuilder.CloseElement();

            formBuilder.CloseElement();
        };

        // Sequence 5 follows the country selector's 0 to 4 in this builder. The fragment's own
        // builder continues from 8 up to 190, and the reference capture takes 192.
        builder.OpenComponent<EditForm>(5);
        builder.AddComponentParameter(6, "Model", Address);
        builder.AddAttribute(7, "ChildContent", childContent);
        // Validate reads this captured form, so the reference is only set after the first render.
        builder.AddComponentReferenceCapture(192, value => _editForm = (EditForm)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a validation message for one string property of Address. It takes sequence for the
    /// component and sequence + 1 for its For parameter, so callers must leave a gap of at least
    /// two.
    /// </summary>
    private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
    {
        builder.OpenComponent<ValidationMessage<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "For", field);
        builder.CloseComponent();
    }

    /// <summary>
    /// The timer is created enabled, so it also elapses once, one second after initialisation. With
    /// the search text empty at that point, that run only sets _results to null and re-renders.
    /// </summary>
    protected override void OnInitialized()
    {
        _typeTimer = new System.Timers.Timer(1000);
        // Elapsed is raised on a thread-pool thread. Exceptions from the search are caught here
        // and written to the console instead of escaping the handler.
        _typeTimer.Elapsed += async (object source, System.Timers.ElapsedEventArgs e) =>
        {
            try
            {
                await SearchResults();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        };
        _typeTimer.AutoReset = false;
        _typeTimer.Enabled = true;
    }
    /// <summary>
    /// A null Address is replaced before rendering because the EditForm model and every manual
    /// field read from it.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Address == null)
        {
            Address = new AddressDTO();
        }
    }

    /// <summary>
    /// The country change is stored both on the component and on the address. The current text is
    /// then searched again with the new ISO3 code before the parent is notified of the updated
    /// Address.
    /// </summary>
    public async Task OnCountryChanged(CountryDTO country)
    {
        Country = country;
        if (Address != null)
        {
            Address.Country = country;
        }
        await SearchResults();
        await AddressChanged.InvokeAsync(Address);
    }

    /// <summary>
    /// The type comparison is case-insensitive through ToLower. A null Type throws a
    /// NullReferenceException, which the catch below writes to the console.
    /// </summary>
    private async Task OnClickResult(AddressFoundDTO address)
    {
        try
        {
            if (address.Type.ToLower().Equals("address"))
            {
                // Retrieve's result replaces the Address instance outright, so the selector and
                // the parent are given the new object, not the old one.
                Address = await (this.AddressLookupService.Retrieve(address.Id));

                if (_countrySelect != null)
                {
                    await _countrySelect.Refresh(Address);
                }

                // Clearing the search text and both flags hides the results panel and leaves the
                // input empty after an address is chosen.
                _container = null;
                _addressSearch = null;
                _hasResults = false;
                _searching = false;
                await AddressChanged.InvokeAsync(Address);
            }
            else
            {
                // A non-address result is treated as a group. Its id becomes the container, and
                // the same text is searched again inside it.
                _container = address.Id;
                await SearchResults();
            }
            // Both branches re-render explicitly. The container branch has already re-rendered
            // once inside SearchResults.
            StateHasChanged();
        }
        catch (NullReferenceException ex)
        {
            Console.WriteLine(ex);
        }
    }

    private string _addressSearch { get; set; } = "";
    /// <summary>
    /// Shared by the timer, key, focus, country and container paths. A blank search text skips the
    /// service and leaves _results null. Otherwise up to 10 results are requested with language
    /// "en", the current container and the country's ISO3 code, or null when no country is set.
    /// </summary>
    private async Task SearchResults()
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(_addressSearch))
            {
                string isoCode = Country?.ISO3;
                _results = await AddressLookupService.Find(_addressSearch, isoCode, 10, "en", _container);
            }
            else
            {
                _results = null;
            }

            _searching = false;
            // For example, a search that returns an empty list gives _hasResults = true and an
            // empty list. Blank text gives null and hides the panel.
            _hasResults = _results != null;

            // InvokeAsync moves the re-render onto the renderer's context, which matters because
            // the timer calls this method from another thread.
            await InvokeAsync(() => StateHasChanged());
        }
        catch (NullReferenceException ex)
        {
            Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// Guarantees the manual fields have an object to bind to before the mode switches. The event
    /// callback re-renders the component afterwards.
    /// </summary>
    private void EnableManualEntry()
    {
        if (Address == null)
        {
            Address = new AddressDTO();
        }

        _showManualEntry = true;
    }

    /// <summary>
    /// Stops debounce callbacks from running after the component is removed.
    /// </summary>
    public void Dispose()
    {
        _typeTimer.Dispose();
        _typeTimer = null;
    }

    /// <summary>
    /// Restarting the timer with Stop then Start pushes the search back by a full second on every
    /// key. For example, keys at 0 ms and 600 ms produce one search at about 1600 ms.
    /// </summary>
    private void OnKeyUp(KeyboardEventArgs e)
    {
        _container = null;
        _searching = true;
        _typeTimer.Stop();
        _typeTimer.Start();
    }

    /// <summary>
    /// Returns from a drilled-in container to the top-level results for the same text.
    /// </summary>
    private async Task OnClearContainer()
    {
        _container = null;
        await SearchResults();
    }

    /// <summary>
    /// Clears results, flags and container together, so reopening the panel needs a new search
    /// through typing or refocusing the input.
    /// </summary>
    private void OnClickOutside()
    {
        _searching = false;
        _hasResults = false;
        _results = null;
        _container = null;
    }

    /// <summary>
    /// Refocusing an input that still holds text reruns the search, so the panel comes back after
    /// an outside click.
    /// </summary>
    private async Task OnFocusInPostcode(FocusEventArgs args)
    {
        if (!string.IsNullOrEmpty(_addressSearch))
        {
            await SearchResults();
        }
    }

    private EditForm _editForm;

    /// <summary>
    /// Returns true when the form has not been rendered yet, because there is then no EditContext
    /// to check. Otherwise it runs every data-annotation rule on Address and shows any messages.
    /// </summary>
    public bool Validate()
    {
        if (_editForm != null)
        {
            return _editForm.EditContext.Validate();
        }
        
        return true;
    }

    [Inject] private IStringLocalizer<_PostcodeLookup> L { get; set; }
    [Inject] private Common.Interfaces.IAddressLookupService AddressLookupService { get; set; }
}
