// Stand-in for the CMS server, which is not in the tree: /api/DisplayCar (vehicles, the
// registration lookup, pictures, applications, groups and clubs per event, the special offer) and
// /api/Basket/AddPackage. Business errors answer 400 (or an Error field), never 401, which the
// client takes for a lost sign-in.
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;

namespace CmsServer;

public static partial class CmsServerApp
{
    private static readonly string[] ImageTypes = [".jpg", ".jpeg", ".png"];
    private const long MaxImageBytes = 10 * 1024 * 1024;

    static partial void MapDisplayCar(WebApplication app)
    {
        app.MapGet("/api/DisplayCar/Events", (Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(store.DisplayCar.Events.OrderBy(e => e.FirstDate).Select(e => new EventInfoDTO
                {
                    Name = e.Name, Venue = e.Venue, CircuitLayout = e.CircuitLayout, CalendarUrl = e.CalendarUrl,
                    Date = e.Date, FirstDate = e.FirstDate, LastDate = e.LastDate, ImageUrl = e.ImageUrl
                }).ToList());
            }
        });

        #region Vehicles

        // "null" = the vehicles with their entries at every event.
        app.MapGet("/api/DisplayCar/GetVehicles/{eventId}", (string eventId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                Guid? id = Guid.TryParse(eventId, out var g) ? g : null;
                return Results.Json(store.VehiclesOf(c).Select(v => store.VehicleDto(v, id)).ToList());
            }
        });

        app.MapGet("/api/DisplayCar/GetEventApplyInfo/{eventId:guid}", (Guid eventId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                var ev = store.FindDisplayEvent(eventId);
                return Results.Json(new EventApplyInfoDTO
                {
                    Vehicles = c == null ? null : store.VehiclesOf(c).Select(v => store.VehicleDto(v, eventId)).ToList(),
                    Questions = ev?.Questions ?? new()
                });
            }
        });

        app.MapPost("/api/DisplayCar/UpdateVehicle", (DisplayVehicleDTO dto, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Json(new DisplayVehicleDTO { Error = "Please sign in to manage your vehicles" }, statusCode: 400);
                var garage = store.VehiclesOf(c);
                var v = dto.Id is Guid id ? garage.FirstOrDefault(x => x.Id == id) : null;
                if (dto.Id != null && v == null) return Results.NotFound();
                dto.Error = string.IsNullOrWhiteSpace(dto.Make) ? "You must enter the make of the vehicle"
                    : string.IsNullOrWhiteSpace(dto.Model) ? "You must enter the model of vehicle"
                    : !string.IsNullOrWhiteSpace(dto.Registration) && garage.Any(x => x != v && Store.NormaliseRegistration(x.Registration) == Store.NormaliseRegistration(dto.Registration))
                        ? $"A vehicle with the registration {dto.Registration.Trim().ToUpperInvariant()} is already in your garage"
                        : null;
                if (dto.Error != null) return Results.Json(dto);

                if (v == null)
                {
                    v = new DisplayVehicle { Id = Guid.NewGuid(), OwnerId = c.Id };
                    store.DisplayCar.Vehicles.Add(v);
                }
                v.Registration = dto.Registration?.Trim().ToUpperInvariant();
                v.Make = dto.Make.Trim();
                v.Model = dto.Model.Trim();
                v.AdditionalInfo = dto.AdditionalInfo;
                v.ImageUrl = dto.ImageUrl;
                // The picture is its own thumbnail.
                v.ThumbnailUrl = dto.ImageUrl;
                return Results.Json(store.VehicleDto(v, null));
            }
        });

        // A vehicle with an application (other than an unsuccessful one) stays.
        app.MapPost("/api/DisplayCar/DeleteVehicle", (DisplayVehicleDTO dto, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                var v = c == null ? null : store.VehiclesOf(c).FirstOrDefault(x => x.Id == dto.Id);
                if (v == null) return Results.NotFound();
                if (v.Entries.Any(e => store.EntryStatus(e) != eEntryStatus.Rejected)) return Results.BadRequest();
                store.DisplayCar.Vehicles.Remove(v);
                return Results.Ok();
            }
        });

        app.MapGet("/api/DisplayCar/DVLASearch/{registration}", (string registration, Store store) =>
        {
            lock (store.Sync)
            {
                var reg = Store.NormaliseRegistration(registration);
                var found = store.DisplayCar.Registrations.FirstOrDefault(r => Store.NormaliseRegistration(r.Registration) == reg);
                return found == null ? Results.NotFound() : Results.Json(found);
            }
        });

        // Multipart, field "image": the picture is kept and its address returned as plain text.
        app.MapPost("/api/DisplayCar/UploadImage", async (HttpContext ctx, Store store) =>
        {
            if (!ctx.Request.HasFormContentType) return Results.BadRequest();
            var file = (await ctx.Request.ReadFormAsync()).Files.GetFile("image");
            var ext = Path.GetExtension(file?.FileName ?? "").ToLowerInvariant();
            if (file == null || file.Length == 0 || file.Length > MaxImageBytes || !ImageTypes.Contains(ext)) return Results.BadRequest();
            using var data = new MemoryStream();
            await file.CopyToAsync(data);
            var name = Guid.NewGuid().ToString("N") + ext;
            lock (store.Sync) store.Images[name] = (data.ToArray(), ext == ".png" ? "image/png" : "image/jpeg");
            return Results.Text($"{ctx.Request.Scheme}://{ctx.Request.Host}/api/DisplayCar/Image/{name}", "text/plain");
        });

        app.MapGet("/api/DisplayCar/Image/{name}", (string name, Store store) =>
        {
            lock (store.Sync)
                return store.Images.TryGetValue(name, out var image) ? Results.Bytes(image.Data, image.ContentType) : Results.NotFound();
        });

        #endregion

        #region Groups and applications

        // The groups anyone may choose; club groups are reached by their code or link.
        app.MapGet("/api/DisplayCar/{eventId:guid}/Groups", (Guid eventId, Store store) =>
        {
            lock (store.Sync)
            {
                if (store.FindDisplayEvent(eventId) == null) return Results.NotFound();
                return Results.Json(store.DisplayCar.Groups.Where(g => g.EventId == eventId && g.ClubId == null && !g.IsHidden).Select(store.GroupDto).ToList());
            }
        });

        app.MapGet("/api/DisplayCar/{eventId:guid}/GetGroup", (Guid eventId, Guid id, Store store) =>
        {
            lock (store.Sync)
            {
                var g = store.FindGroup(id);
                if (g == null || g.EventId != eventId || (g.ClubId != null && Store.GroupStatus(g) != eEntryStatus.Approved)) return Results.NotFound();
                return Results.Json(store.GroupDto(g));
            }
        });

        app.MapGet("/api/DisplayCar/{eventId:guid}/GetGroupFromCode", (Guid eventId, uint code, Store store) =>
        {
            lock (store.Sync)
            {
                var g = store.FindGroupByCode(eventId, code);
                return g == null ? Results.NotFound() : Results.Json(store.GroupDto(g));
            }
        });

        // The packages become entries, approved at once unless the group (or event) wants approval.
        // A refusal comes back in Error.
        app.MapPost("/api/DisplayCar/Apply", (ApplicationDTO application, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                var g = store.FindGroup(application.GroupID);
                var ev = g == null ? null : store.FindDisplayEvent(g.EventId);
                application.Error = Refusal(store, c, g, ev, application);
                if (application.Error != null) return Results.Json(application);

                application.RequiresApproval = g.RequiresApproval ?? ev.RequiresApproval;
                foreach (var va in application.VehicleApplications)
                {
                    var v = store.VehiclesOf(c).First(x => x.Id == va.VehicleId);
                    foreach (var ep in va.AssignedEventProducts)
                    {
                        var entry = new DisplayEntry
                        {
                            EventId = ev.EventId, GroupId = g.Id, ItemId = ep.ItemId, Answers = ep.Answers,
                            Approved = application.RequiresApproval ? null : DateTime.UtcNow
                        };
                        v.Entries.RemoveAll(e => e.EventId == ev.EventId && e.ItemId == ep.ItemId);
                        v.Entries.Add(entry);
                        ep.Status = store.EntryStatus(entry);
                    }
                }
                application.Success = true;
                return Results.Json(application);
            }
        });

        #endregion

        #region Basket

        app.MapGet("/api/DisplayCar/SpecialOffer/{eventId:guid}/{itemId:guid}/{vehicleId:guid}", (Guid eventId, Guid itemId, Guid vehicleId, Store store) =>
        {
            lock (store.Sync)
            {
                var ticket = Offer(store, eventId, out var percent);
                if (ticket != null) ticket.VehicleId = vehicleId;
                return Results.Json(new SpecialOfferDTO { AdmissionTicket = ticket, DiscountPercent = ticket == null ? null : percent });
            }
        });

        // The vehicle's approved packages go into the basket at the group's price, with the offered
        // admission ticket when asked for (its own line: the basket total counts top-level lines).
        app.MapPost("/api/Basket/AddPackage/{eventId:guid}", (Guid eventId, VehicleApplicationDTO package, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                var v = s.Customer == null ? null : store.VehiclesOf(s.Customer).FirstOrDefault(x => x.Id == package.VehicleId);
                var entries = package.AssignedEventProducts?.Select(ep => v?.Entries.FirstOrDefault(e => e.EventId == eventId && e.ItemId == ep.ItemId)).ToList();
                if (v == null || entries == null || entries.Count == 0 || entries.Any(e => e == null || store.EntryStatus(e) != eEntryStatus.Approved))
                    return Results.BadRequest();
                var products = entries.Select(e => store.FindProduct(e.ItemId)).ToList();
                var ticket = package.AdmissionSpecialOffer == null ? null : Offer(store, eventId, out _);
                if (products.Any(p => p?.Price == null)
                    || s.Basket.Lines.Select(l => l.Product.CurrencyCode).Concat(products.Select(p => p.CurrencyCode)).Distinct().Count() > 1)
                    return Results.BadRequest();

                for (int i = 0; i < entries.Count; i++)
                {
                    var g = store.FindGroup(entries[i].GroupId);
                    decimal price = products[i].Price.Value, discount = g?.DiscountPercent ?? 0;
                    var line = new Line
                    {
                        Id = Guid.NewGuid(),
                        Product = products[i],
                        Quantity = 1,
                        UnitPrice = Math.Round(price * (100 - discount) / 100, 2),
                        OrigUnitPrice = discount > 0 ? price : null,
                        PriceReductionDesc = discount > 0 ? $"{g.Name} {discount:0}% off" : null,
                        Info = new()
                        {
                            new AdditionalInfoDTO { Type = eAdditionalInfoType.VehicleReg, Name = "Registration", Value = v.Registration },
                            new AdditionalInfoDTO { Type = eAdditionalInfoType.VehicleDetails, Name = "Vehicle", Value = $"{v.Make} {v.Model}" },
                            new AdditionalInfoDTO { Type = eAdditionalInfoType.DisableQuantity, Name = "DisableQuantity", Value = "true" }
                        }
                    };
                    s.Basket.Lines.Add(line);
                    entries[i].LineId = line.Id;
                    if (ticket != null)
                    {
                        s.Basket.Lines.Add(new Line
                        {
                            Id = Guid.NewGuid(), Product = store.FindProduct(ticket.ItemId), Quantity = 1,
                            UnitPrice = ticket.UnitPriceIncVat, OrigUnitPrice = ticket.OrigUnitPriceIncVat, PriceReductionDesc = ticket.PriceReductionDesc,
                            Info = new() { new AdditionalInfoDTO { Type = eAdditionalInfoType.DisableQuantity, Name = "DisableQuantity", Value = "true" } }
                        });
                        ticket = null;
                    }
                }
                s.Basket.Expiry = DateTime.UtcNow.AddMinutes(store.BasketMinutes);
                return Results.Ok();
            }
        });

        // Raw: the id of the basket the old site's checkout takes over.
        app.MapPost("/api/DisplayCar/CreateCheckout", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                return s.Basket.Lines.Count == 0 ? Results.BadRequest() : Results.Text(s.Id.ToString(), "text/plain");
            }
        });

        #endregion

        #region Clubs

        // 2xx = registered; otherwise the text is the error shown.
        app.MapPost("/api/DisplayCar/Club", (ClubDTO dto, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                string name = dto.Name?.Trim(), error =
                    c == null ? "Please sign in to register a club"
                    : string.IsNullOrEmpty(name) ? "You must enter your clubs name"
                    : name.Length > 200 ? "Your clubs name cannot be longer than 200 characters in length"
                    : string.IsNullOrWhiteSpace(dto.Description) ? "You must enter a breif description abour your club"
                    : dto.Description.Length > 500 ? "The description cannot be longer than 500 characters in length"
                    : store.DisplayCar.Clubs.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)) ? $"A club called {name} is already registered"
                    : null;
                if (error != null) return Results.Text(error, "text/plain", statusCode: 400);

                var club = new DisplayClub
                {
                    PublicId = Guid.NewGuid(), Name = name, Description = dto.Description.Trim(), Website = dto.Website,
                    Facebook = dto.Facebook, BannerUrl = dto.BannerUrl, AdminIds = { c.Id }
                };
                store.DisplayCar.Clubs.Add(club);
                return Results.Json(store.ClubDto(club, Guid.Empty));
            }
        });

        // Unchecked by the client: always a club in the body.
        app.MapPost("/api/DisplayCar/UpdateClub", (ClubDTO dto, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var club = Administered(store, ctx, dto.PublicId);
                if (club == null) return Results.Json(dto, statusCode: 404);
                if (!string.IsNullOrWhiteSpace(dto.Name)) club.Name = dto.Name.Trim();
                club.Description = dto.Description;
                club.Website = dto.Website;
                club.Facebook = dto.Facebook;
                club.BannerUrl = dto.BannerUrl;
                foreach (var g in store.DisplayCar.Groups.Where(g => g.ClubId == club.PublicId)) g.Name = club.Name;
                return Results.Json(store.ClubDto(club, Guid.Empty));
            }
        });

        // Guid.Empty: with the club's groups at every event; an event: with its group there.
        app.MapGet("/api/DisplayCar/AdministeredClubs/{eventId:guid}", (Guid eventId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var c = store.Session(ctx).Customer;
                if (c == null) return Results.Unauthorized();
                string origin = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
                return Results.Json(store.DisplayCar.Clubs.Where(x => x.AdminIds.Contains(c.Id)).Select(x => store.ClubDto(x, eventId, origin)).ToList());
            }
        });

        // The club asks for a group at the event with the spaces it wants per day; the organiser
        // approves it, and its code then lets members join.
        app.MapPut("/api/DisplayCar/{eventId:guid}/ClubApply", (Guid eventId, ClubDTO dto, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var club = Administered(store, ctx, dto.PublicId);
                var ev = store.FindDisplayEvent(eventId);
                var days = dto.EventGroups?.FirstOrDefault(e => e.EventId == eventId)?.Days ?? new();
                if (club == null || ev == null || store.FindEvent(eventId)?.OnSale != true
                    || store.DisplayCar.Groups.Any(g => g.ClubId == club.PublicId && g.EventId == eventId)
                    || days.Any(d => d.Allocation < 0) || days.Sum(d => d.Allocation ?? 0) == 0)
                    return Results.BadRequest();

                var used = store.DisplayCar.Groups.Where(g => g.EventId == eventId).Select(g => g.ClubCode).ToHashSet();
                int code;
                do code = Random.Shared.Next(1000, 10000); while (used.Contains(code));
                store.DisplayCar.Groups.Add(new DisplayGroup
                {
                    Id = Guid.NewGuid(), EventId = eventId, Name = club.Name, ClubId = club.PublicId, ClubCode = code,
                    Allocations = days.Where(d => ev.Days.Any(x => x.Id == d.Id) && d.Allocation > 0).ToDictionary(d => d.Id, d => d.Allocation.Value)
                });
                return Results.Ok();
            }
        });

        app.MapGet("/api/DisplayCar/{eventId:guid}/{clubId:guid}/Members", (Guid eventId, Guid clubId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var club = Administered(store, ctx, clubId);
                if (club == null) return Results.NotFound();
                var group = store.DisplayCar.Groups.FirstOrDefault(g => g.ClubId == clubId && g.EventId == eventId);
                return Results.Json(store.DisplayCar.Vehicles
                    .Where(v => group != null && v.Entries.Any(e => e.GroupId == group.Id))
                    .Select(v => new ClubMemberApplicationDTO
                    {
                        Name = store.Data.Customers.FirstOrDefault(x => x.Id == v.OwnerId)?.FullName,
                        Make = v.Make, Model = v.Model, Registration = v.Registration, ImageUrl = v.ThumbnailUrl,
                        Applications = v.Entries.Where(e => e.GroupId == group.Id).Select(e => new ClubMemberApplicationDTO.ApplicationInfoDTO
                        {
                            Day = store.FindProduct(e.ItemId)?.Name, Status = store.EntryStatus(e)
                        }).ToList()
                    }).ToList());
            }
        });

        #endregion
    }

    /// <summary>Why an application can't be taken, or null.</summary>
    private static string Refusal(Store store, Customer c, DisplayGroup g, DisplayEvent ev, ApplicationDTO application)
    {
        if (c == null) return "Please sign in to apply";
        if (ev == null || (g.ClubId != null && Store.GroupStatus(g) != eEntryStatus.Approved) || store.FindEvent(ev.EventId)?.OnSale != true)
            return "This group is not taking applications";
        var packages = application.VehicleApplications?.SelectMany(va => (va.AssignedEventProducts ?? new()).Select(ep => (va, ep))).ToList();
        if (packages == null || packages.Count == 0) return "Please select the day(s) you would like to attend";

        var wanted = new Dictionary<Guid, int>();
        foreach (var (va, ep) in packages)
        {
            var v = store.VehiclesOf(c).FirstOrDefault(x => x.Id == va.VehicleId);
            if (v == null) return "This vehicle is not in your garage";
            var days = ev.Days.Where(d => d.EventProducts.Contains(ep.ItemId)).ToList();
            if (days.Count == 0) return "This package is not available at this event";
            if (v.Entries.Any(e => e.EventId == ev.EventId && e.ItemId == ep.ItemId && store.EntryStatus(e) != eEntryStatus.Rejected))
                return $"{v.Registration} has already applied for {store.FindProduct(ep.ItemId)?.Name}";
            foreach (var d in days) wanted[d.Id] = wanted.GetValueOrDefault(d.Id) + 1;
        }
        foreach (var d in ev.Days.Where(d => wanted.ContainsKey(d.Id)))
        {
            int left = g.Allocations.GetValueOrDefault(d.Id) - store.TakenSpaces(g, d);
            if (wanted[d.Id] > left) return $"Unfortunately there are not enough spaces left on {d.Name} with {g.Name}";
        }
        return null;
    }

    /// <summary>The event's admission ticket at the display discount, or null when it has no offer.</summary>
    private static EventProductDTO Offer(Store store, Guid eventId, out decimal percent)
    {
        var ev = store.FindDisplayEvent(eventId);
        var ticket = ev?.AdmissionTicketItemId is Guid id ? store.FindProduct(id) : null;
        percent = ev?.AdmissionDiscountPercent ?? 0;
        if (ticket?.Price == null || percent <= 0) return null;
        return new EventProductDTO
        {
            ItemId = ticket.ItemId, Name = ticket.Name, Date = ticket.Date, CurrencyCode = ticket.CurrencyCode, QuantityRequired = 1,
            UnitPriceIncVat = Math.Round(ticket.Price.Value * (100 - percent) / 100, 2), OrigUnitPriceIncVat = ticket.Price,
            PriceReductionDesc = $"Display vehicle offer {percent:0}% off", EventName = ev.Name, Status = eEntryStatus.Approved
        };
    }

    private static DisplayClub Administered(Store store, HttpContext ctx, Guid clubId)
    {
        var c = store.Session(ctx).Customer;
        var club = store.FindClub(clubId);
        return c != null && club?.AdminIds.Contains(c.Id) == true ? club : null;
    }
}
