/*
 * Deserializes catalog pages with the web defaults and checks how the widget list's
 * typeDiscriminator picks each widget's type.
 */
using System.Text.Json;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Widgets.Shared;

namespace DORRIMEX.CMS.Tests.Common;

/// <summary>
/// A page's widget list is read by its typeDiscriminator: every page the client shows rests on it.
/// </summary>
public class PageWidgetListJsonConverterTests
{
    /// <summary>
    /// The web defaults read the camelCase property names used in the JSON below.
    /// </summary>
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    [Fact]
    public void Each_widget_gets_the_type_its_discriminator_names()
    {
        var page = JsonSerializer.Deserialize<CatalogPage>("""
            {"name":"index","template":"Shared._Blank","widgets":[
              {"typeDiscriminator":"DORRIMEX.CMS.Common.Widgets.PageWidget","template":"Shared._BasicNoMarkup","html":"<h1>Hi</h1>"},
              {"typeDiscriminator":"DORRIMEX.CMS.Common.Widgets.Shared.RedirectToUrl","template":"Shared._RedirectToUrl","url":"/x"},
              {"typeDiscriminator":"DORRIMEX.Core.Domain.CMS.Widgets.Shared.RedirectToUrl","template":"Shared._RedirectToUrl","url":"/y"}]}
            """, Web);

        // There are three widgets: the plain PageWidget keeps its html, and both redirect names,
        // current and Core domain, give RedirectToUrl.
        Assert.Equal(3, page.Widgets.Count);
        Assert.Equal("<h1>Hi</h1>", page.Widgets[0].Html);
        Assert.Equal("/x", Assert.IsType<RedirectToUrl>(page.Widgets[1]).Url);
        // Stored under the older Core domain namespace.
        Assert.Equal("/y", Assert.IsType<RedirectToUrl>(page.Widgets[2]).Url);
    }

    [Fact]
    public void A_widget_without_discriminator_drops_the_list_and_an_unknown_one_throws()
    {
        var page = JsonSerializer.Deserialize<CatalogPage>("""{"widgets":[{"template":"Shared._Blank"}]}""", Web);
        // A widget with no discriminator leaves the whole list null rather than failing, while a
        // name that matches no type throws.
        Assert.Null(page.Widgets);

        Assert.ThrowsAny<Exception>(() => JsonSerializer.Deserialize<CatalogPage>(
            """{"widgets":[{"typeDiscriminator":"DORRIMEX.CMS.Common.Widgets.Nope"}]}""", Web));
    }
}
