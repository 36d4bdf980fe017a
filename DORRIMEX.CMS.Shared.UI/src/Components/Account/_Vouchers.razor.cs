/*
 * Pages through the account's vouchers in the same way as the orders list. It calls GetVouchers
 * with `_index`, stores the reply's items, page count and page number, and keeps the old values if
 * the reply is null.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using System;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public partial class _Vouchers {
    [Inject] IAccountService AccountService { get; set; }

    bool _loading = true;
    List<VoucherInfoDTO> _vouchers;
    int _index = 0, _maxPage = 1;

    protected override async Task OnInitializedAsync() {
        await RefreshPage();
    }

    private async Task RefreshPage() {
        _loading = true;

        var data = await AccountService.GetVouchers(_index);
        if (data != null) {
            _vouchers = data.Items;
            _maxPage = data.MaxPage;
            _index = data.Page;
        }
        _loading = false;
    }
    private async Task ChangePage(int newIndex) {
        _index = newIndex;
        await RefreshPage();
    }
}
