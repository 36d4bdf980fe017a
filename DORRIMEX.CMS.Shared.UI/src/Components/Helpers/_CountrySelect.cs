/*
 * Shows a country as a flag and a name, with a Change button that swaps the name for a drop-down
 * of countries loaded from the address service. On first initialisation the list is fetched.
 * SetCountryParam then picks the country from the passed Country's Id, else from Address, else
 * from the current culture's region, reports it through CountryChanged and re-renders. Picking an
 * option or calling Refresh with a new address goes through the same callback, so a parent binding
 * Country sees each change. Until the list arrives only the loading component is drawn; with no
 * country resolved nothing is drawn.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Shared.UI.Components.Helpers;

public class _CountrySelect : ComponentBase
{
    [Inject] private IAddressService AddressService { get; set; }
    [Parameter] public CountryDTO Country { get; set; }
    [Parameter] public EventCallback<CountryDTO> CountryChanged { get; set; }
    [Parameter] public AddressDTO Address { get; set; }
    /// <summary>
    /// Filled once in OnInitializedAsync; every lookup by Id or ISO3 searches this list.
    /// </summary>
    private List<CountryDTO> _countries { get; set; }
    private bool _loading { get; set; } = true;
    private bool _selectCountry { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<_Loading>(0);
            builder.CloseComponent();
            return;
        }

        if (Country == null) return;

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "grid-x grid-margin-x align-middle country-select");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "cell small-2");
        builder.OpenElement(5, "img");
        builder.AddAttribute(6, "src", "https://static.example/manual/flags/" + Country?.ISO?.ToLower() + ".jpg");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n        ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "cell auto");
        if (_selectCountry)
        {
            builder.OpenElement(10, "select");
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeCountry));
            builder.AddAttribute(12, "style", "max-width: 100%");

            builder.OpenElement(13, "option");
            builder.AddAttribute(14, "value", "GBR");
            // The fixed first option is selected by Id 77 and carries the ISO3 code "GBR", as the
            // list options do.
            builder.AddAttribute(15, "selected", 77 == Country?.Id.GetValueOrDefault());
            builder.AddContent(16, "United Kingdom");
            builder.CloseElement();

            foreach (var c in _countries)
            {
                builder.OpenElement(17, "option");
                builder.AddAttribute(18, "value", c.ISO3);
                builder.AddAttribute(19, "selected", c.Id == Country?.Id);
                builder.AddContent(20, c.Name);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(21, "span");
            builder.AddContent(22, Country?.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(23, "\r\n        \r\n        ");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "cell shrink");
        if (_selectCountry)
        {
            builder.OpenElement(26, "a");
            builder.AddAttribute(27, "class", "button secondary");
            // Cancel only hides the drop-down; Country is untouched because it changes only when
            // an option fires onchange.
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _selectCountry = false;
            }));
            builder.AddContent(29, "Cancel");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(30, "a");
            builder.AddAttribute(31, "class", "button secondary");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _selectCountry = true;
            }));
            builder.AddContent(33, "Change");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // One render happens while this await is pending and shows the loading component; _loading
        // is cleared before SetCountryParam so that its StateHasChanged draws the real markup.
        this._countries = await AddressService.GetCountries();
        _loading = false;
        await SetCountryParam();
    }

    private async Task SetCountryParam()
    {
        // A Country with a non-zero Id found in the list is swapped for the list's own instance.
        // If its Id is not in the list and no Address is set, the passed object is kept as it is
        // and the culture fallback is skipped.
        if (Country?.Id != null && Country.Id != 0 && _countries.Where(c => c.Id == Country.Id).Count() > 0)
        {
            //If already set, then set it using the real Country object
            Country = _countries.First(c => c.Id == Country.Id);
        }
        else if (Address != null)
        {
            // With an Address the match is by ISO3; no match sets Country to null, which lets the
            // culture fallback below run.
            Country = _countries?.FirstOrDefault(c => c.ISO3 == Address?.Country?.ISO3);
        }

        if (Country == null)
        {
            // A culture without a region (invariant or neutral) has no RegionInfo, and a region
            // missing from the list matches no country: either way Country stays null, so nothing
            // is rendered until an address brings its country.
            try
            {
                var region = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
                // For a culture such as en-GB this yields "GBR", which is then matched against
                // each country's ISO3.
                var regionIso3 = region.ThreeLetterISORegionName;

                Country = _countries?.FirstOrDefault(c => c.ISO3 == regionIso3);
            }
            catch (System.ArgumentException)
            {
            }
        }
            

        // Raised on every pass, even when Country ends up null, so the parent always hears the
        // outcome of a lookup.
        await CountryChanged.InvokeAsync(Country);

        StateHasChanged();
    }

    private async Task OnChangeCountry(ChangeEventArgs e)
    {
        // e.Value is the chosen option's value, an ISO3 code; if no list entry has that code,
        // Country becomes null and the component renders nothing.
        Country = _countries.FirstOrDefault(c => c.ISO3 == e.Value.ToString());

        _selectCountry = false;
        await CountryChanged.InvokeAsync(Country);

        StateHasChanged();
    }

    public async Task Refresh(AddressDTO address)
    {
        // Clearing Country first skips the Id branch in SetCountryParam, so the new address
        // decides the country, with the culture region as the fallback.
        Country = null;
        this.Address = address;

        await SetCountryParam();
    }
}
