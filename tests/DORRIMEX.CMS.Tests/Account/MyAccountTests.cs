using System.Globalization;
using System.Net.Http.Json;
using Bunit;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.Widgets.Account;
using DORRIMEX.CMS.Shared.UI.Widgets.Account;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.Account;

/// <summary>
/// My account, signed in as a seed customer on the stand-in: each tab of _MyAccount as she uses it.
/// </summary>
public class MyAccountTests : ProgramContext
{
    private readonly IRenderedComponent<_Toast> _toast;

    public MyAccountTests()
    {
        // A visitor in the UK: the country list starts on the browser's region.
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        SignIn();
        _toast = Render<_Toast>();
    }

    private IRenderedComponent<_MyAccount> Open(string tab)
    {
        var page = Render<_MyAccount>(p => p.Add(c => c.Widget, new MyAccount { RegisterInfo = new RegisterInfo() }));
        page.WaitForElement(".menu-nav");
        Act(page, () => page.FindAll(".menu-nav a").First(a => a.TextContent == tab).Click());
        return page;
    }

    private void SeesToast(string text) => SeesToast(_toast, text);

    private IRenderedComponent<_MyAccount> OpenNewAddress()
    {
        var page = Open("Address Book");
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("a.button"), a => a.TextContent.Contains("Add New Address")));
        Act(page, () => page.FindAll("a.button").Single(a => a.TextContent.Contains("Add New Address")).Click());
        return page;
    }

    private static void PickMeadowLaneFromTheLookup(IRenderedComponent<_MyAccount> page)
    {
        page.InvokeAsync(() =>
        {
            var lookup = page.Find("input[placeholder^='Start typing']");
            lookup.Input("Meadow Garage");
            lookup.KeyUp();
        }).Wait();
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".address-lookup-results li"), li => li.TextContent.Contains("5 Meadow Lane")));
        Act(page, () => page.FindAll(".address-lookup-results li").Single(li => li.TextContent.Contains("5 Meadow Lane")).Click());
    }

    [Fact]
    public void Details_saved_are_shown_again()
    {
        var page = Open("My Details");
        page.WaitForElement("#contactNo");
        Act(page, () => page.Find("#contactNo").Change("07700 900111"));
        Act(page, () => page.Find("form").Submit());
        SeesToast("Details Saved");

        var again = Open("My Details");
        again.WaitForAssertion(() => Assert.Equal("07700 900111", again.Find("#contactNo").GetAttribute("value")));
    }

    [Fact]
    public async Task Orders_are_listed_five_a_page()
    {
        for (var i = 0; i < 6; i++)
        {
            await Server.PostAsJsonAsync("/api/Basket/AddProductVariant", new { itemId = "20000000-0000-0000-0000-000000000003", quantityRequired = 1 });
            var order = await (await Server.PostAsync("/api/Checkout", null)).Content.ReadAsStringAsync();
            await Server.PutAsync("/api/Checkout/" + order, null);
        }
        string[] OrderNumbers(IRenderedComponent<_MyAccount> p) =>
            p.FindAll("label").Where(l => l.TextContent == "Order No:").Select(l => l.ParentElement.TextContent.Replace("Order No:", "").Trim()).ToArray();

        var page = Open("My Orders");
        page.WaitForAssertion(() => Assert.Equal(["100006", "100005", "100004", "100003", "100002"], OrderNumbers(page)));
        Act(page, () => page.FindAll(".content a.button").Single(a => a.TextContent == "2").Click());
        page.WaitForAssertion(() => Assert.Equal(["100001"], OrderNumbers(page)));
    }

    [Fact]
    public async Task Change_password_refuses_a_wrong_old_password_and_the_new_one_signs_in()
    {
        var page = Open("Change Password");
        void Change(string old, string @new)
        {
            page.WaitForElements("input[type=password]");
            Act(page, () => page.FindAll("input[type=password]")[0].Input(old));
            Act(page, () => page.FindAll("input[type=password]")[1].Input(@new));
            Act(page, () => page.Find("form").Submit());
        }

        Change("NotMyPassword1", "NewPassword456");
        SeesToast("Failed to change your password. Could be your original password is wrong. Please check and try again");
        Change("Password123!", "NewPassword456");
        SeesToast("Password Successfully Changed");

        var login = await Server.PostAsJsonAsync("/api/Account/LogIn", new { email = "alice@example.com", password = "NewPassword456" });
        Assert.True(login.IsSuccessStatusCode);
    }

    [Fact]
    public void Address_book_adds_from_the_lookup_makes_it_default_and_deletes_the_old_one()
    {
        var page = OpenNewAddress();
        page.WaitForAssertion(() => Assert.Contains("United Kingdom", page.Find(".country-select").TextContent));
        // The picker's first option, United Kingdom, chosen again keeps the country.
        Act(page, () => page.Find(".country-select a.button").Click());
        Act(page, () => page.Find(".country-select select").Change(page.Find(".country-select option").GetAttribute("value")));
        Assert.Equal("United Kingdom", page.Find(".country-select span").TextContent);
        page.InvokeAsync(() => page.Find("#AddressNickname").Change("Work")).Wait();
        PickMeadowLaneFromTheLookup(page);
        page.WaitForAssertion(() => Assert.Contains("5 Meadow Lane", page.Find(".looked-up-address").TextContent));
        Act(page, () => page.Find("form").Submit());
        SeesToast("Successfully saved address");

        AngleSharp.Dom.IElement Card(string name) => page.FindAll(".address-book-address").Single(c => c.QuerySelector(".nick-name").TextContent.StartsWith(name));
        AngleSharp.Dom.IElement Button(string name, string text) => Card(name).QuerySelectorAll("a.button").Single(a => a.TextContent.Contains(text));
        page.WaitForAssertion(() => Act(page, () => Button("Work", "Make Default").Click()));
        SeesToast("Default Address changed");
        page.WaitForAssertion(() => Act(page, () => Button("Home", "Delete").Click()));
        SeesToast("Address removed");

        page.WaitForAssertion(() => Assert.Equal("Work (DEFAULT)", page.Find(".address-book-address .nick-name").TextContent));
        Assert.Single(page.FindAll(".address-book-address"));
    }

    [Theory]
    [InlineData("it-IT")]
    [InlineData("")]
    public void Address_book_without_the_browser_region_in_the_country_list_takes_the_looked_up_country(string culture)
    {
        // Italy is not in the stand-in's country list, and the invariant culture has no region.
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        var page = OpenNewAddress();
        PickMeadowLaneFromTheLookup(page);
        page.WaitForAssertion(() => Assert.Equal("United Kingdom", page.Find(".country-select span").TextContent));
    }

    [Fact]
    public void Contact_preferences_toggled_and_saved_are_kept()
    {
        var page = Open("Contact Preferences");
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("label"), l => l.TextContent == "SMS"));
        var sms = page.FindAll("label").Single(l => l.TextContent == "SMS").GetAttribute("for");
        Act(page, () => page.Find("#" + sms).Change(true));
        Act(page, () => page.FindAll("a.button").Single(a => a.TextContent == "Save Changes").Click());
        SeesToast("Contact Preferences Saved");

        var again = Open("Contact Preferences");
        again.WaitForAssertion(() => Assert.True(again.Find("#" + sms).HasAttribute("checked")));
    }

    [Fact]
    public void Vouchers_and_credits_show_hers()
    {
        var page = Open("My Vouchers");
        page.WaitForAssertion(() => Assert.Contains("GIFT-1001", page.Markup));
        Act(page, () => page.FindAll(".menu-nav a").First(a => a.TextContent == "My Credits").Click());
        page.WaitForAssertion(() => Assert.Contains("Refund credit", page.Markup));
        Assert.Contains("£30.00", page.Markup);
    }

    [Fact]
    public async Task Logout_of_all_devices_ends_her_other_sessions()
    {
        var otherDevice = new HttpRequestMessage(HttpMethod.Post, "/api/Account/LogIn") { Content = JsonContent.Create(new { email = "alice@example.com", password = "Password123!" }) };
        var other = Guid.NewGuid().ToString();
        otherDevice.Headers.Add("Session-Id", other);
        Assert.True((await Server.SendAsync(otherDevice)).IsSuccessStatusCode);

        var page = Open("Logout");
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("a.button"), a => a.TextContent.Contains("all your devices")));
        Act(page, () => page.FindAll("a.button").Single(a => a.TextContent.Contains("all your devices")).Click());

        async Task<string> OtherSession()
        {
            var check = new HttpRequestMessage(HttpMethod.Get, "/api/Account/GetSession");
            check.Headers.Add("Session-Id", other);
            return await (await Server.SendAsync(check)).Content.ReadAsStringAsync();
        }
        for (var i = 0; i < 50 && !(await OtherSession()).Contains("\"loginStatus\":0"); i++)
            await Task.Delay(100);
        Assert.Contains("\"loginStatus\":0", await OtherSession());
    }
}
