// Stand-in for the address-lookup service (Loqate Capture Find/Retrieve) that the client calls; it
// answers from the small address table of the CMS server stand-in's seed. Not the CMS server itself.
using System.Text.Json;
using CmsServer.Model;

namespace CmsServer.Endpoints;

public static class AddressLookupEndpoints
{
    // Loqate answers in PascalCase.
    private static readonly JsonSerializerOptions Pascal = new(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null };

    public static void Map(WebApplication app)
    {
        // Find: the rows whose text holds every word typed. Several addresses in a postcode typed as
        // such come back as one "Postcode" item; asking again with it as Container lists them.
        app.MapGet("/Capture/Interactive/Find/v1.10/json3.ws", (string text, string container, string origin, int? limit, Store store) =>
        {
            lock (store.Sync)
            {
                var rows = store.Data.Addresses.Where(a => string.IsNullOrEmpty(origin) || string.Equals(a.CountryIso3, origin, StringComparison.OrdinalIgnoreCase));
                var items = new List<object>();
                if (!string.IsNullOrEmpty(container))
                {
                    items.AddRange(rows.Where(a => Squash(a.PostalCode) == Squash(container)).Select(AddressItem));
                }
                else
                {
                    var words = (text ?? "").ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var found = rows.Where(a => words.Length > 0 && words.All(w => Haystack(a).Contains(w))).ToList();
                    foreach (var g in found.GroupBy(a => a.PostalCode))
                    {
                        if (g.Count() > 1 && Squash(g.Key).Contains(Squash(text)))
                            items.Add(new { Id = g.Key, Type = "Postcode", Text = g.Key, Highlight = "", Description = $"{g.First().City} - {g.Count()} Addresses" });
                        else
                            items.AddRange(g.Select(AddressItem));
                    }
                }
                return Results.Json(new { Items = items.Take(limit ?? 10) }, Pascal);
            }
        });

        app.MapGet("/Capture/Interactive/Retrieve/v1.00/json3.ws", (string id, Store store) =>
        {
            lock (store.Sync)
            {
                var a = store.Data.Addresses.FirstOrDefault(x => x.Id == id);
                object[] items = a == null
                    ? new object[] { new { Error = "1001", Description = "Id Invalid", Cause = "The Id parameter supplied was invalid.", Resolution = "Try again, using only IDs from the Find services." } }
                    : new object[] { new { a.Company, a.Line1, a.Line2, a.PostalCode, a.CountryName, a.CountryIso2, a.CountryIso3, a.City, a.Province } };
                return Results.Json(new { Items = items }, Pascal);
            }
        });
    }

    private static object AddressItem(LookupAddress a) => new
    {
        a.Id,
        Type = "Address",
        Text = string.Join(", ", new[] { a.Company, a.Line1, a.Line2 }.Where(s => !string.IsNullOrEmpty(s))),
        Highlight = "",
        Description = $"{a.City} {a.PostalCode}"
    };

    private static string Haystack(LookupAddress a) =>
        $"{a.Company} {a.Line1} {a.Line2} {a.City} {a.Province} {a.PostalCode} {Squash(a.PostalCode)}".ToLowerInvariant();

    private static string Squash(string s) => (s ?? "").Replace(" ", "").ToLowerInvariant();
}
