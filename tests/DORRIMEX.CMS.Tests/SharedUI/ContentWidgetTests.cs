/*
 * Renders the FAQ and photo gallery components with bUnit, giving each a widget model built in the
 * test, then checks the markup, the calls made on each component's JS module, and what a click
 * changes. The constructor sets loose mode before any render, so JS calls with no setup return
 * default values instead of failing the test. Each test still sets up its own module by path, so
 * VerifyInvoke can read the calls the component made through that import.
 */
using Bunit;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.CALRENO;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;

namespace DORRIMEX.CMS.Tests.SharedUI;

/// <summary>
/// The content widgets a CMS page lists: the FAQ and the photo gallery, each rendered through its
/// own component with its JS module answered loosely, as a visitor clicks them.
/// </summary>
public class ContentWidgetTests : BunitContext
{
    public ContentWidgetTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void Faq_shows_each_categorys_questions_opens_an_answer_and_jumps_to_a_category()
    {
        // VerifyInvoke on this handler sees only calls made through an import of exactly this
        // path, so the path has to match the one the component imports.
        var module = JSInterop.SetupModule("./_content/DORRIMEX.CMS.Shared.UI/Widgets/CALRENO/_FAQ.razor.js");
        var faq = Render<_FAQ>(p => p.Add(w => w.Widget, new ListOfItems
        {
            Items =
            [
                new WidgetItem { ShortDesc = "Tickets & Travel", Title = "Can I park?", Desc = "Yes, free." },
                new WidgetItem { ShortDesc = "Camping", Title = "Are dogs allowed?", Desc = "On a lead." },
                new WidgetItem { ShortDesc = "Tickets & Travel", Title = "Are children free?", Desc = "Under 12." }
            ]
        }));

        // Items are grouped by ShortDesc and keep their input order inside a group. The id is the
        // category with spaces turned to hyphens, so "Tickets & Travel" becomes
        // faq-Tickets-&-Travel. The attribute selector matches that id as written, where a #
        // selector would need the & escaped.
        var tickets = faq.Find("[id='faq-Tickets-&-Travel']");
        Assert.Equal(["Can I park?", "Are children free?"], tickets.QuerySelectorAll("h4").Select(h => h.TextContent));
        Assert.Equal(["Are dogs allowed?"], faq.Find("#faq-Camping").QuerySelectorAll("h4").Select(h => h.TextContent));
        Assert.Empty(faq.FindAll(".item.open"));
        module.VerifyInvoke("start");

        // No item is open at first; clicking a question opens only that question's item.
        faq.FindAll("a.question").Single(a => a.TextContent.Trim() == "Are dogs allowed?").Click();
        Assert.Equal("Are dogs allowed?", faq.Find(".item.open h4").TextContent);

        // The menu link scrolls through the root JS runtime, not the module, and passes the
        // category's element id as the first argument.
        faq.FindAll(".menu-nav a").Single(a => a.TextContent == "Camping").Click();
        Assert.Equal("faq-Camping", JSInterop.VerifyInvoke("ScrollElementIntoView").Arguments[0]);
    }

    [Fact]
    public void Gallery_lists_its_thumbnails_and_opens_the_clicked_picture_large()
    {
        var module = JSInterop.SetupModule("./_content/DORRIMEX.CMS.Shared.UI/Widgets/Shared/_PhotoGallery.razor.js");
        var gallery = Render<_PhotoGallery>(p => p.Add(w => w.Widget, new PhotoGallery
        {
            Photos =
            [
                new PhotoGallery.PhotoDTO { Title = "Start", ThumbnailUrl = "/img/start-s.jpg", Url = "/img/start.jpg" },
                new PhotoGallery.PhotoDTO { Title = "Pits", ThumbnailUrl = "/img/pits-s.jpg", Url = "/img/pits.jpg" }
            ]
        }));

        Assert.Equal(["/img/start-s.jpg", "/img/pits-s.jpg"], gallery.FindAll(".photo img").Select(i => i.GetAttribute("src")));
        // init receives the lightbox list, in photo order, with each href taken from the photo's
        // full-size Url; the page's img src uses ThumbnailUrl instead.
        var pictures = (List<_PhotoGallery.VMLightBoxElement>)module.VerifyInvoke("init").Arguments[0];
        Assert.Equal(["/img/start.jpg", "/img/pits.jpg"], pictures.Select(p => p.href));

        gallery.FindAll("a.view-in-light-box")[1].Click();
        // Clicking the second link opens index 1, so open takes a zero-based position in the list
        // that was passed to init.
        Assert.Equal(1, module.VerifyInvoke("open").Arguments[0]);
    }
}
