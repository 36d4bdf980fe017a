// Stand-in for the CMS server, which is not in the tree: /api/Address (countries, address book).
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Account;
using Microsoft.AspNetCore.Mvc;

namespace CmsServer.Endpoints;

public static class AddressEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/Address/Countries", (Store store) =>
        {
            lock (store.Sync) return Results.Json(store.Data.Countries);
        });

        app.MapGet("/api/Address/Books", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                return c == null ? Results.Unauthorized() : Results.Json(c.AddressBook);
            }
        });

        app.MapPost("/api/Address/Book", (AddressBookDTO book, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                if (book.Address == null) return Results.BadRequest();
                var existing = c.AddressBook.FirstOrDefault(a => a.PublicId != null && a.PublicId == book.PublicId);
                if (existing == null)
                {
                    existing = new AddressBookDTO { PublicId = Guid.NewGuid() };
                    c.AddressBook.Add(existing);
                }
                existing.Address = book.Address;
                existing.Type = book.Type;
                existing.IsDefault = book.IsDefault || c.AddressBook.Count == 1;
                if (existing.IsDefault) MakeDefault(c, existing.PublicId.Value);
                return Results.Ok();
            }
        });

        app.MapPost("/api/Address/Book/Select", ([FromBody] Guid publicId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                if (c.AddressBook.All(a => a.PublicId != publicId)) return Results.NotFound();
                MakeDefault(c, publicId);
                return Results.Ok();
            }
        });

        app.MapDelete("/api/Address/Book/{publicId:guid}", (Guid publicId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                if (c.AddressBook.RemoveAll(a => a.PublicId == publicId) == 0) return Results.NotFound();
                if (c.AddressBook.Count > 0 && !c.AddressBook.Any(a => a.IsDefault)) c.AddressBook[0].IsDefault = true;
                return Results.Ok();
            }
        });
    }

    /// <summary>The chosen entry becomes the only default.</summary>
    private static void MakeDefault(Customer c, Guid publicId)
    {
        foreach (var a in c.AddressBook) a.IsDefault = a.PublicId == publicId;
    }
}
