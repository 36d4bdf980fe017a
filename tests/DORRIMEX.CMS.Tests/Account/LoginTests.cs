using System.Net;
using System.Net.Http.Json;
using Bunit;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Shared.UI.Pages.Circuits_2021;
using DORRIMEX.CMS.Shared.UI.Widgets.Account;
using DORRIMEX.CMS.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.Account;

/// <summary>
/// Log in, forgotten and reset password, as the program runs them: _Login on a
/// Circuits_2021._Basic_NeedsAuth page and the _ResetPassword widget, on the stand-in.
/// </summary>
public class LoginTests : ProgramContext
{
    /// <summary>
    /// Each call adds one more widget to the shared page, so call it once per test; the widget's
    /// text is only shown once the visitor is signed in.
    /// </summary>
    private IRenderedComponent<_Basic_NeedsAuth> MembersPage()
    {
        Website.WebPage.Page.Widgets.Add(new PageWidget { Template = "Shared._BasicNoMarkup", Html = "<p class=\"news\">Members' news</p>" });
        var page = Render<_Basic_NeedsAuth>(p => p.Add(c => c.PageUrl, "/members"));
        // The page needs a signed-in visitor, so it first renders the login form; waiting for
        // #username means that form is on screen.
        page.WaitForElement("#username");
        return page;
    }

    private static void LogIn(IRenderedComponent<_Basic_NeedsAuth> page, string email, string password, bool keep = false)
    {
        Act(page, () => page.Find("#username").Change(email));
        Act(page, () => page.Find("input[type=password]").Input(password));
        // The remember-me box sets how long the session cookie lasts.
        Act(page, () => page.Find("#rememberMe").Change(keep));
        Act(page, () => page.FindAll("a.button.primary").Single(a => a.TextContent.Contains("Log in")).Click());
    }

    [Fact]
    public void Good_credentials_kept_logged_in_show_the_pages_widgets()
    {
        var page = MembersPage();

        LogIn(page, "alice@example.com", "Password123!", keep: true);

        page.WaitForElement(".news");
        // The login form leaves the page once the visitor is signed in.
        Assert.Empty(page.FindAll("#username"));
        // The session cookie written from the stand-in's answer lasts 30 days.
        Assert.Contains(JSInterop.Invocations["eval"], i => i.Arguments[0] is string s && s.Contains("max-age=2592000"));
    }

    [Fact]
    public void A_wrong_password_shows_the_error_and_keeps_the_login_form()
    {
        // The toast host must be rendered before the page so that it picks up the error raised
        // during login.
        var toast = Render<_Toast>();
        var page = MembersPage();

        LogIn(page, "alice@example.com", "password123");

        page.WaitForAssertion(() => Assert.Equal("Your email address or password is incorrect", page.Find("p.error").TextContent));
        Assert.Equal("Your email address or password is incorrect", toast.Find(".toast p").TextContent);
        Assert.Empty(page.FindAll(".news"));
    }

    [Fact]
    public void Forgotten_password_asks_the_stand_in_for_a_reset_link()
    {
        var toast = Render<_Toast>();
        var page = MembersPage();

        Act(page, () => page.Find("a.button.secondary").Click());
        page.WaitForElement(".reveal #email");
        Act(page, () => page.Find(".reveal #email").Change("bob@example.com"));
        Act(page, () => page.FindAll(".reveal a.button").Single(a => a.TextContent == "Send me a reset link").Click());

        toast.WaitForAssertion(() => Assert.StartsWith("If an account exists for that address", toast.Find(".toast p").TextContent));
        // The reset token keeps the page's current address as its return URL, so the emailed link
        // leads back to the members page.
        Assert.Contains(Store.ResetTokens.Values, t => t.Customer.Email == "bob@example.com" && t.ReturnUrl == Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_reset_link_takes_a_new_password_that_then_signs_in()
    {
        // Asked for directly, this creates exactly one token, which the Single below relies on.
        await Server.PostAsJsonAsync("/api/Account/RequestPasswordReset", new { emailAddress = "bob@example.com", returnUrl = "http://localhost/members" });
        var token = Store.ResetTokens.Keys.Single();
        Services.GetRequiredService<NavigationManager>().NavigateTo("/reset-password?token=" + token);

        var reset = Render<_ResetPassword>(p => p.Add(c => c.Widget, new PageWidget()));
        reset.WaitForElement("input[type=password]");
        Act(reset, () => reset.Find("input[type=password]").Input("BobsNewPass1"));
        Act(reset, () => reset.Find("form").Submit());

        // The Return link is the returnUrl given with the reset request above.
        reset.WaitForAssertion(() => Assert.Equal("http://localhost/members", reset.FindAll("a.button").Single(a => a.TextContent == "Return").GetAttribute("href")));
        var login = await Server.PostAsJsonAsync("/api/Account/LogIn", new { email = "bob@example.com", password = "BobsNewPass1" });
        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
    }

    [Fact]
    public void An_invalid_reset_token_gets_no_form()
    {
        // This token was never issued, so the widget finds no token to match it.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/reset-password?token=0123456789ABCDEF");

        var reset = Render<_ResetPassword>(p => p.Add(c => c.Widget, new PageWidget()));

        reset.WaitForAssertion(() => Assert.Contains("Your link seems to be invalid", reset.Markup));
        Assert.Empty(reset.FindAll("form"));
    }
}
