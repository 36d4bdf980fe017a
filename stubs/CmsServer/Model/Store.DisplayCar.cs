// Stand-in for the CMS server, which is not in the tree: the display-vehicle part of its model
// (events with their days and questions, groups and clubs per event, customers' vehicles and their
// entries, uploaded pictures, the vehicle registration lookup table), seeded from the "displayCar"
// section of the seed files.
using System.Text.Json;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;

namespace CmsServer.Model;

public class DisplayCarSeed
{
    public List<DisplayEvent> Events { get; set; } = new();
    public List<DisplayGroup> Groups { get; set; } = new();
    public List<DisplayClub> Clubs { get; set; } = new();
    public List<DisplayVehicle> Vehicles { get; set; } = new();
    /// <summary>The registration lookup stand-in's table.</summary>
    public List<DVLALookupDTO> Registrations { get; set; } = new();
}

/// <summary>The display side of a core event (same id): its pages, days, questions and offer.</summary>
public class DisplayEvent
{
    public Guid EventId { get; set; }
    public string Name { get; set; }
    public string Venue { get; set; }
    public string CircuitLayout { get; set; }
    public string Date { get; set; }
    public DateTime FirstDate { get; set; }
    public DateTime LastDate { get; set; }
    public string ImageUrl { get; set; }
    public string CalendarUrl { get; set; }
    public string ApplyPageUrl { get; set; }
    /// <summary>Whether entries wait for approval, for groups that don't say.</summary>
    public bool RequiresApproval { get; set; }
    public Guid? AdmissionTicketItemId { get; set; }
    public decimal AdmissionDiscountPercent { get; set; }
    public List<DisplayDay> Days { get; set; } = new();
    public List<QuestionDTO> Questions { get; set; } = new();
}

/// <summary>A day of the event and the display packages (item ids) that take a space on it.</summary>
public class DisplayDay
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public DateTime Date { get; set; }
    public List<Guid> EventProducts { get; set; } = new();
}

/// <summary>A group vehicles display with at one event; a club's group has a club and a code.</summary>
public class DisplayGroup
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public string Name { get; set; }
    public bool IsHidden { get; set; }
    public Guid? ClubId { get; set; }
    public int? ClubCode { get; set; }
    /// <summary>Null: the event's rule.</summary>
    public bool? RequiresApproval { get; set; }
    public decimal DiscountPercent { get; set; }
    /// <summary>A club's group is open once approved (or closed when rejected) by the organiser.</summary>
    public DateTime? Approved { get; set; }
    public string RejectedReason { get; set; }
    /// <summary>Day id → spaces.</summary>
    public Dictionary<Guid, int> Allocations { get; set; } = new();
}

public class DisplayClub
{
    public Guid PublicId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Website { get; set; }
    public string Facebook { get; set; }
    public string BannerUrl { get; set; }
    /// <summary>Seed only: the administrators' emails, resolved to AdminIds at load.</summary>
    public List<string> Admins { get; set; } = new();
    public List<Guid> AdminIds { get; set; } = new();
}

public class DisplayVehicle
{
    public Guid Id { get; set; }
    /// <summary>Seed only: the owner's email, resolved to OwnerId at load.</summary>
    public string Owner { get; set; }
    public Guid OwnerId { get; set; }
    public string Registration { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public string ImageUrl { get; set; }
    public string ThumbnailUrl { get; set; }
    public string AdditionalInfo { get; set; }
    public List<DisplayEntry> Entries { get; set; } = new();
}

/// <summary>One display package applied for with a vehicle in a group.</summary>
public class DisplayEntry
{
    public Guid EventId { get; set; }
    public Guid GroupId { get; set; }
    public Guid ItemId { get; set; }
    public DateTime? Approved { get; set; }
    public string RejectedReason { get; set; }
    public List<AnswerDTO> Answers { get; set; }
    /// <summary>The basket (then order) line the package was added as.</summary>
    public Guid? LineId { get; set; }
    public int? OrderStatus { get; set; }
}

public partial class Store
{
    public DisplayCarSeed DisplayCar { get; } = new();
    /// <summary>Uploaded pictures by file name.</summary>
    public Dictionary<string, (byte[] Data, string ContentType)> Images { get; } = new();

    partial void SeedDisplayCar(JsonElement root)
    {
        if (!root.TryGetProperty("displayCar", out var section)) return;
        var s = section.Deserialize<DisplayCarSeed>(Json);
        foreach (var c in s.Clubs)
            c.AdminIds.AddRange(c.Admins.Select(e => FindCustomer(e)?.Id).OfType<Guid>());
        foreach (var v in s.Vehicles)
        {
            v.OwnerId = FindCustomer(v.Owner)?.Id ?? v.OwnerId;
            v.ThumbnailUrl ??= v.ImageUrl;
        }
        DisplayCar.Events.AddRange(s.Events);
        DisplayCar.Groups.AddRange(s.Groups);
        DisplayCar.Clubs.AddRange(s.Clubs);
        DisplayCar.Vehicles.AddRange(s.Vehicles);
        DisplayCar.Registrations.AddRange(s.Registrations);
    }

    /// <summary>Paid packages: their entries become complete.</summary>
    partial void ConfirmDisplayCar(Order o)
    {
        var lines = o.Lines.Select(l => l.Id).ToHashSet();
        foreach (var e in DisplayCar.Vehicles.SelectMany(v => v.Entries).Where(e => e.LineId is Guid id && lines.Contains(id)))
            e.OrderStatus = (int)eOrderStatus.Complete;
    }

    public DisplayEvent FindDisplayEvent(Guid id) => DisplayCar.Events.FirstOrDefault(e => e.EventId == id);

    public DisplayGroup FindGroup(Guid id) => DisplayCar.Groups.FirstOrDefault(g => g.Id == id);

    public DisplayClub FindClub(Guid id) => DisplayCar.Clubs.FirstOrDefault(c => c.PublicId == id);

    public List<DisplayVehicle> VehiclesOf(Customer c) => DisplayCar.Vehicles.Where(v => v.OwnerId == c.Id).ToList();

    /// <summary>
    /// From the approval, rejection and order (DisplayCarHelpers); an approved package held by a
    /// live basket is in the basket.
    /// </summary>
    public eEntryStatus EntryStatus(DisplayEntry e)
    {
        var status = DisplayCarHelpers.GetEntryStatus(e.Approved, e.RejectedReason, null, e.OrderStatus);
        if (status == eEntryStatus.Approved && e.LineId is Guid id && Sessions.Values.Any(s => s.Basket.Lines.Any(l => l.Id == id)))
            return eEntryStatus.InBasket;
        return status;
    }

    /// <summary>A club's own group: not applied yet, waiting, approved or rejected.</summary>
    public static eEntryStatus GroupStatus(DisplayGroup g) =>
        g == null ? eEntryStatus.NotApplied : DisplayCarHelpers.GetEntryStatus(g.Approved, g.RejectedReason, null, null);

    /// <summary>Spaces taken on a day of a group: its approved entries whose package uses the day.</summary>
    public int TakenSpaces(DisplayGroup g, DisplayDay day) =>
        DisplayCar.Vehicles.SelectMany(v => v.Entries).Count(e => e.GroupId == g.Id && day.EventProducts.Contains(e.ItemId)
            && e.Approved != null && string.IsNullOrEmpty(e.RejectedReason));

    /// <summary>The approved club group holding this code at the event.</summary>
    public DisplayGroup FindGroupByCode(Guid eventId, uint code) =>
        DisplayCar.Groups.FirstOrDefault(g => g.EventId == eventId && g.ClubId != null && g.ClubCode == code && GroupStatus(g) == eEntryStatus.Approved);

    public static string NormaliseRegistration(string reg) => new string((reg ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

    #region DTOs

    public GroupDTO GroupDto(DisplayGroup g)
    {
        var ev = FindDisplayEvent(g.EventId);
        var club = g.ClubId is Guid id ? FindClub(id) : null;
        return new GroupDTO
        {
            Id = g.Id,
            Name = g.Name,
            IsHidden = g.IsHidden,
            Club = club == null ? null : ClubDto(club, null),
            ClubCode = g.ClubCode,
            Approved = g.Approved,
            RejectedReason = g.RejectedReason,
            RequiresApproval = g.RequiresApproval ?? ev.RequiresApproval,
            DiscountPct = g.DiscountPercent,
            DiscountPercent = g.DiscountPercent,
            Days = DaysDto(g, ev)
        };
    }

    public List<GroupDayDTO> DaysDto(DisplayGroup g, DisplayEvent ev) => ev.Days.Select(d => new GroupDayDTO
    {
        Id = d.Id,
        Name = d.Name,
        Date = d.Date,
        EventProducts = d.EventProducts,
        Allocation = g != null && g.Allocations.TryGetValue(d.Id, out var a) ? a : null,
        Approved = g == null ? 0 : TakenSpaces(g, d)
    }).ToList();

    /// <summary>
    /// The club with its groups: those of every event (eventId Guid.Empty), of one event (a
    /// not-applied entry when it has none there), or none (null).
    /// </summary>
    public ClubDTO ClubDto(DisplayClub c, Guid? eventId, string origin = "")
    {
        List<ClubDTO.GroupEntryDTO> entries = null;
        if (eventId == Guid.Empty)
            entries = DisplayCar.Groups.Where(g => g.ClubId == c.PublicId).Select(g => GroupEntry(c, FindDisplayEvent(g.EventId), g, origin)).ToList();
        else if (eventId is Guid id && FindDisplayEvent(id) is DisplayEvent ev)
            entries = new() { GroupEntry(c, ev, DisplayCar.Groups.FirstOrDefault(g => g.ClubId == c.PublicId && g.EventId == id), origin) };
        return new ClubDTO
        {
            PublicId = c.PublicId,
            Name = c.Name,
            Description = c.Description,
            Website = c.Website,
            Facebook = c.Facebook,
            BannerUrl = c.BannerUrl,
            EventGroups = entries
        };
    }

    private ClubDTO.GroupEntryDTO GroupEntry(DisplayClub c, DisplayEvent ev, DisplayGroup g, string origin) => new()
    {
        EventId = ev.EventId,
        EventName = ev.Name,
        EventDate = ev.Date,
        ClubCode = g?.ClubCode,
        Status = GroupStatus(g),
        RejectedReason = g?.RejectedReason,
        GroupId = g?.Id,
        Days = DaysDto(g, ev),
        // Members open the garage with this group chosen; the admin comes back to this club.
        ApplyUrl = g == null ? null : $"{origin}{ev.ApplyPageUrl}?group={g.Id}",
        ManageUrl = $"{ev.ApplyPageUrl}?tab=clubadmin&clubid={c.PublicId}"
    };

    public DisplayVehicleDTO VehicleDto(DisplayVehicle v, Guid? eventId) => new()
    {
        Id = v.Id,
        Registration = v.Registration,
        Make = v.Make,
        Model = v.Model,
        ImageUrl = v.ImageUrl,
        ThumbnailUrl = v.ThumbnailUrl,
        AdditionalInfo = v.AdditionalInfo,
        AssignedEventProducts = v.Entries.Where(e => eventId == null || e.EventId == eventId).Select(e => EntryDto(v, e)).ToList()
    };

    public EventProductDTO EntryDto(DisplayVehicle v, DisplayEntry e)
    {
        var p = FindProduct(e.ItemId);
        var ev = FindDisplayEvent(e.EventId);
        var g = FindGroup(e.GroupId);
        var days = ev.Days.Where(d => d.EventProducts.Contains(e.ItemId)).ToList();
        return new EventProductDTO
        {
            ItemId = e.ItemId,
            EventProductId = p?.EventProductId,
            Name = p?.Name,
            Date = p?.Date,
            AdditionalInfo = p?.AdditionalInfo,
            UnitPriceIncVat = p?.Price,
            CurrencyCode = p?.CurrencyCode,
            QuantityRequired = 1,
            VehicleId = v.Id,
            Status = EntryStatus(e),
            EventName = ev.Name,
            DayName = string.Join(" & ", days.Select(d => d.Name)),
            GroupName = g?.Name,
            ApplyPageUrl = ev.ApplyPageUrl,
            CalendarPageUrl = ev.CalendarUrl,
            ValidFrom = days.Count > 0 ? days.Min(d => d.Date) : ev.FirstDate,
            ValidTo = days.Count > 0 ? days.Max(d => d.Date) : ev.LastDate,
            Answers = e.Answers
        };
    }

    #endregion
}
