// Stand-in for the CMS server, which is not in the tree: /api/eDocument (the e-tickets of a
// confirmed order, as a list and as small generated PDF and wallet-pass files).
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.eDocument;

namespace CmsServer.Endpoints;

public static class EDocumentEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/eDocument/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null || !o.Confirmed) return Results.NotFound();
                return Results.Json(new eDocumentResponseDTO
                {
                    OrderId = o.PublicId,
                    Items = Tickets(o).Select((l, i) => new eDocumentResponseDTO.ItemDTO
                    {
                        Index = i + 1,
                        OrderItemId = l.Id,
                        EventName = store.FindEvent(l.Product.EventId)?.Name,
                        ProductDate = l.Product.Date,
                        ProductCategory = l.Product.Category,
                        ProductName = l.Product.Name,
                        RecipientName = o.Recipients.Where(r => r.OrderItemId == l.Id).Select(r => $"{r.Firstname} {r.Lastname}".Trim()).FirstOrDefault() ?? o.Customer?.FullName
                    }).ToList()
                });
            }
        });

        // Browser links (no Session-Id header): the order or item id is the key.
        app.MapGet("/api/eDocument/PdfAll/{orderId:guid}/{lang}", (Guid orderId, string lang, Store store) =>
        {
            lock (store.Sync)
                return store.Orders.TryGetValue(orderId, out var o) && o.Confirmed
                    ? Results.File(Pdf(store, o, Tickets(o)), "application/pdf", $"tickets-{o.Ref}.pdf") : Results.NotFound();
        });

        app.MapGet("/api/eDocument/Pdf/{orderItemId:guid}/{lang}", (Guid orderItemId, string lang, Store store) =>
        {
            lock (store.Sync)
            {
                var line = store.FindOrderLine(orderItemId, out var o);
                return line == null ? Results.NotFound() : Results.File(Pdf(store, o, new[] { line }), "application/pdf", $"ticket-{o.Ref}.pdf");
            }
        });

        app.MapGet("/api/eDocument/AppleAll/{orderId:guid}/{lang}", (Guid orderId, string lang, Store store) =>
        {
            lock (store.Sync)
                return store.Orders.TryGetValue(orderId, out var o) && o.Confirmed
                    ? Results.File(Pass(store, o, Tickets(o)), "application/vnd.apple.pkpass", $"tickets-{o.Ref}.pkpass") : Results.NotFound();
        });

        app.MapGet("/api/eDocument/Apple/{orderItemId:guid}/{lang}", (Guid orderItemId, string lang, Store store) =>
        {
            lock (store.Sync)
            {
                var line = store.FindOrderLine(orderItemId, out var o);
                return line == null ? Results.NotFound() : Results.File(Pass(store, o, new[] { line }), "application/vnd.apple.pkpass", $"ticket-{o.Ref}.pkpass");
            }
        });
    }

    private static IEnumerable<Line> Tickets(Order o) => o.Lines.Where(l => l.Product.CanBeDeliveredElectronic);

    private static List<string> TicketText(Store store, Order o, Line l)
    {
        var ev = store.FindEvent(l.Product.EventId);
        return new List<string>
        {
            ev?.Name ?? "Shop", ev?.VenueFullName, l.Product.Date ?? ev?.Date,
            $"{l.Quantity} x {l.Product.Name}", l.SpotIds.Count > 0 ? "Spots: " + string.Join(", ", l.SpotIds.Select(id => store.FindSpot(id).Spot?.Ref)) : null,
            $"Order {o.Ref} - {o.Customer?.FullName}", $"Ticket {l.Id}"
        }.Where(t => !string.IsNullOrEmpty(t)).ToList();
    }

    /// <summary>A minimal PDF, one A4 page per ticket line.</summary>
    private static byte[] Pdf(Store store, Order o, IEnumerable<Line> lines)
    {
        var pages = lines.Select(l => TicketText(store, o, l)).ToList();
        var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
        foreach (var text in pages)
        {
            var stream = "BT /F1 16 Tf 20 TL 60 770 Td " + string.Concat(text.Select(t => $"({Escape(t)}) Tj T* ")) + "ET";
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
            objects.Add($"<< /Length {stream.Length} >>\nstream\n{stream}\nendstream");
        }
        objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>";
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    private static string Escape(string s) =>
        new string(s.Select(c => c < 32 || c > 126 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

    /// <summary>An unsigned wallet pass (a zip holding pass.json) listing the tickets.</summary>
    private static byte[] Pass(Store store, Order o, IEnumerable<Line> lines)
    {
        var pass = new
        {
            formatVersion = 1,
            passTypeIdentifier = "pass.stand-in.ticket",
            serialNumber = $"{o.Ref}-{lines.First().Id:N}",
            teamIdentifier = "STANDIN",
            organizationName = store.Data.Business?.Name ?? "Stand-in",
            description = "Tickets",
            barcode = new { format = "PKBarcodeFormatQR", message = o.PublicId.ToString(), messageEncoding = "iso-8859-1" },
            eventTicket = new { primaryFields = lines.Select((l, i) => new { key = $"ticket{i}", label = l.Product.Name, value = string.Join(" / ", TicketText(store, o, l).Take(3)) }) }
        };
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            using var entry = zip.CreateEntry("pass.json").Open();
            JsonSerializer.Serialize(entry, pass);
        }
        return ms.ToArray();
    }
}
