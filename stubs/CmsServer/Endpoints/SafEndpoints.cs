// Stand-in for the CMS server, which is not in the tree: /api/Saf (sales agreement forms to sign).
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using Microsoft.AspNetCore.Mvc;

namespace CmsServer.Endpoints;

public static class SafEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/Saf/{publicId:guid}", (Guid publicId, Store store) =>
        {
            lock (store.Sync)
            {
                var saf = store.Data.Safs.FirstOrDefault(s => s.PublicId == publicId && !s.Cancelled);
                if (saf == null) return Results.NotFound();
                saf.Customer ??= new CustomerDTO();
                saf.Lines ??= new();
                saf.CompanyAddress ??= "";
                return Results.Json(saf);
            }
        });

        // Raw: empty = signed; any text is the error shown.
        app.MapPost("/api/Saf/{publicId:guid}", (Guid publicId, [FromBody] string signature, Store store) =>
        {
            lock (store.Sync)
            {
                var saf = store.Data.Safs.FirstOrDefault(s => s.PublicId == publicId && !s.Cancelled);
                if (saf == null) return Results.NotFound();
                var data = signature?.Trim() ?? "";
                if (data.StartsWith("data:", StringComparison.OrdinalIgnoreCase)) data = data[(data.IndexOf(',') + 1)..];
                if (data.Length == 0) return Results.Text("No signature was received. Please sign in the box and try again.", "text/plain");
                var image = new byte[data.Length];
                if (!Convert.TryFromBase64String(data, image, out int length) || length == 0)
                    return Results.Text("The signature could not be read. Please try again.", "text/plain");
                saf.Image = image[..length];
                saf.HasImage = true;
                saf.SignedOn = DateTime.UtcNow;
                return Results.Text("", "text/plain");
            }
        });
    }
}
