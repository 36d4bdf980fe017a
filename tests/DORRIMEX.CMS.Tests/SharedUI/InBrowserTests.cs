/*
 * Drives the running program in Chromium through Playwright. Each test takes a fresh visitor page
 * from the shared browser fixture, navigates from the program's origin, and then checks the URL,
 * the page content or local storage.
 */
using System.Text.RegularExpressions;
using DORRIMEX.CMS.Tests.Support;
using static Microsoft.Playwright.Assertions;

namespace DORRIMEX.CMS.Tests.SharedUI;

/// <summary>
/// Shared widgets that act only in WebAssembly, in the program in Chromium: the redirect widget and
/// the header's language selector.
/// </summary>
[Collection("Browser")]
public class InBrowserTests(ProgramInBrowser program)
{
    [Fact]
    public async Task A_redirect_to_a_local_path_opens_that_page_inside_the_app()
    {
        var (page, _) = await program.Visitor();
        var documents = new List<string>();
        // Counting document requests shows the redirect was handled by client routing: only the
        // first navigation should reach the server as a full page load.
        page.Request += (_, request) => { if (request.ResourceType == "document") documents.Add(request.Url); };

        await page.GotoAsync(program.Origin + "/go-to-faq");

        await Expect(page).ToHaveURLAsync(program.Origin + "/faq");
        await Expect(page.Locator("main")).ToContainTextAsync("Can I buy tickets on the day?");
        Assert.Equal([program.Origin + "/go-to-faq"], documents);
    }

    [Fact]
    public async Task The_language_chosen_is_stored_and_kept_after_the_reload()
    {
        var (page, _) = await program.Visitor();
        await page.GotoAsync(program.Origin + "/");

        await page.ClickAsync(".lang-selector-container > a");
        // Choosing a language reloads the page, so the click is wrapped to wait for that
        // navigation before the flag and local storage are read.
        await page.RunAndWaitForNavigationAsync(() => page.Locator(".lang-selector li a", new() { HasText = "es" }).ClickAsync());

        await Expect(page.Locator(".lang-selector-container > a img")).ToHaveAttributeAsync("src", new Regex("/es\\.png$"));
        Assert.Equal("es", await page.EvaluateAsync<string>("localStorage.getItem('currentIsoLanguage')"));
    }
}
