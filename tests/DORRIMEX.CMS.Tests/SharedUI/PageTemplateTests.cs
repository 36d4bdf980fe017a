using Bunit;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Shared.UI.Pages.Circuits_2021;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.SharedUI;

/// <summary>
/// Circuits_2021._Basic_NeedsAuth as App opens it: its widgets for a signed-in visitor, the login
/// form for anyone else.
/// </summary>
public class PageTemplateTests : ProgramContext
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NeedsAuth_shows_its_widgets_signed_in_and_the_login_form_signed_out(bool signedIn)
    {
        if (signedIn)
            SignIn();
        Website.WebPage.Page.Widgets.Add(new PageWidget { Template = "Shared._BasicNoMarkup", Html = "<p class=\"news\">Members' news</p>" });

        var page = Render<_Basic_NeedsAuth>(p => p.Add(c => c.PageUrl, "/members"));

        page.WaitForAssertion(() => Assert.Single(page.FindAll(signedIn ? ".news" : "#username")));
        Assert.Empty(page.FindAll(signedIn ? "#username" : ".news"));
    }
}
