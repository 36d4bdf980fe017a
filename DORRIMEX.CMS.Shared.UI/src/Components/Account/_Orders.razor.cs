/*
 * Loads one page of orders from the account service when the component initializes, and again
 * whenever ChangePage sets another page index. RefreshPage copies the items, page count and page
 * number from the service's reply into the component's fields, and `_loading` is true only while a
 * request is running.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public partial class _Orders {
    [Inject] private IStringLocalizer<_Orders> L { get; set; }
    [Inject] IAccountService AccountService { get; set; }

    bool _loading = true;
    List<OrderInfoDTO> _orders;
    int _index = 0, _maxPage = 1;

    [CascadingParameter] public AccountInfoDTO AccountInfo { get; set; }

    protected override async Task OnInitializedAsync() {
        await RefreshPage();
    }

    private async Task RefreshPage() {
        _loading = true;

        // Requests the page held in `_index`, so ChangePage must set `_index` before calling this.
        var data = await AccountService.GetOrders(_index);
        // A null reply keeps the previous orders and paging values, but `_loading` is still
        // cleared below.
        if (data != null) {
            _orders = data.Items;
            _maxPage = data.MaxPage;
            // The page number in the reply replaces the requested one, so `_index` follows
            // whatever page the service actually returned.
            _index = data.Page;
        }
        _loading = false;
    }
    private async Task ChangePage(int newIndex) {
        _index = newIndex;
        await RefreshPage();
    }
}
