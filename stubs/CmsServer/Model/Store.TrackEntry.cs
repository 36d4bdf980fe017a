// Stand-in for the CMS server, which is not in the tree: the track-entry part of its model (events
// with their groups, insurance products, questions and declaration; the orders' slots and their
// participants with their check-in details), seeded from the "trackEntry" section of the seed files.
// A confirmed order's AddTrackEntry lines become the slots of a new order group.
using System.Text.Json;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.DTOs.Event;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.Questionnaire;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;

namespace CmsServer.Model;

public class TrackEntrySeed
{
    public List<OrderManageDTO.VehicleMakeDTO> VehicleMakes { get; set; } = new();
    public List<TrackEvent> Events { get; set; } = new();
    /// <summary>Entries the client reads off extras and insurance products (which extra needs a name, an age band...).</summary>
    public List<TrackProductInfo> ProductInfo { get; set; } = new();
    public List<TrackOrderGroup> Orders { get; set; } = new();
}

/// <summary>The track-entry side of a core event (same id): calendar data, groups and what the order pages show.</summary>
public class TrackEvent
{
    public Guid Id { get; set; }
    public DateTime Date { get; set; }
    public string Name { get; set; }
    public EventInfoDTO.VenueDetails Venue { get; set; }
    public string CircuitLayout { get; set; }
    public eEventClassification? SubClassification { get; set; }
    public string MoreInfoUrl { get; set; }
    public string CurrencyCode { get; set; } = "GBP";
    public string EventCoordName { get; set; }
    public string EventCoordNumber { get; set; }
    public string EventCoordEmail { get; set; }
    public List<TrackGroup> Groups { get; set; } = new();
    /// <summary>Item ids of the insurance products offered for the event.</summary>
    public List<Guid> Insurance { get; set; } = new();
    /// <summary>The questionnaire of the event's order groups.</summary>
    public List<QuestionDTO> Questions { get; set; } = new();
    /// <summary>The participant declaration shown at check-in.</summary>
    public string DeclarationText1 { get; set; }
    public string DeclarationText2 { get; set; }
    public List<string> DeclarationLines { get; set; } = new();
}

/// <summary>A bookable group of an event (a session or class) and its variants' item ids.</summary>
public class TrackGroup
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public bool IsCar { get; set; }
    public List<Guid> Variants { get; set; } = new();
}

public class TrackProductInfo
{
    public Guid ItemId { get; set; }
    public List<AdditionalInfoDTO> Info { get; set; } = new();
}

/// <summary>The track-entry view of one or more orders: the booked slots and who takes them.</summary>
public class TrackOrderGroup
{
    public Guid Id { get; set; }
    public List<int> OrderIds { get; set; } = new();
    public string OwnerEmail { get; set; }
    public string CompanyName { get; set; }
    public List<TrackSlot> Slots { get; set; } = new();
}

/// <summary>One booked place (an order line): its group, vehicle, main participant and the people its extras add.</summary>
public class TrackSlot
{
    /// <summary>The order line's id (the order item id of the main participant).</summary>
    public Guid Id { get; set; }
    public Guid ItemId { get; set; }
    public Guid GroupId { get; set; }
    /// <summary>Place within the group, so a swap can trade places.</summary>
    public int Position { get; set; }
    public string Product { get; set; }
    public int? MakeId { get; set; }
    public string Model { get; set; }
    public EventManageDTO.ParticipantDTO MainParticipant { get; set; } = new();
    /// <summary>Additional drivers and spectators; each has the order item id of its extra line.</summary>
    public List<EventManageDTO.ParticipantDTO> AdditionalParticipants { get; set; } = new();
    /// <summary>Item ids of the other extras bought for the slot.</summary>
    public List<Guid> OptionalExtras { get; set; } = new();
}

public partial class Store
{
    public TrackEntrySeed TrackEntry { get; } = new();
    /// <summary>Check-in details per order item id.</summary>
    public Dictionary<Guid, CheckInParticipantDTO> CheckIns { get; } = new();

    partial void SeedTrackEntry(JsonElement root)
    {
        if (!root.TryGetProperty("trackEntry", out var section)) return;
        var s = section.Deserialize<TrackEntrySeed>(Json);
        TrackEntry.VehicleMakes.AddRange(s.VehicleMakes);
        TrackEntry.Events.AddRange(s.Events);
        TrackEntry.ProductInfo.AddRange(s.ProductInfo);
        // A seeded participant invited with a customer's email is that customer.
        foreach (var p in s.Orders.SelectMany(o => o.Slots).SelectMany(Participants).Where(p => p.Invited != null))
            p.Id ??= FindCustomer(p.Email)?.Id ?? StableGuid("participant:" + p.Email);
        TrackEntry.Orders.AddRange(s.Orders);
    }

    public static IEnumerable<EventManageDTO.ParticipantDTO> Participants(TrackSlot slot) =>
        slot.AdditionalParticipants.Prepend(slot.MainParticipant);

    public TrackGroup FindTrackGroup(Guid groupId) =>
        TrackEntry.Events.SelectMany(e => e.Groups).FirstOrDefault(g => g.Id == groupId);

    public TrackEvent TrackEventOf(Guid groupId) =>
        TrackEntry.Events.FirstOrDefault(e => e.Groups.Any(g => g.Id == groupId));

    public List<AdditionalInfoDTO> ProductInfo(Guid itemId) =>
        TrackEntry.ProductInfo.FirstOrDefault(i => i.ItemId == itemId)?.Info ?? new();

    /// <summary>A product as the client offers it, with the entries that say what it needs.</summary>
    public ProductVariantDTO TrackVariantDto(Product p)
    {
        var v = VariantDto(p);
        v.AdditionalInfoEx = ProductInfo(p.ItemId).Select(i => new AdditionalInfoDTO { Type = i.Type, Name = i.Name, Value = i.Value }).ToList();
        return v;
    }

    public TrackOrderGroup FindTrackOrder(Guid orderGroupId) => TrackEntry.Orders.FirstOrDefault(o => o.Id == orderGroupId);

    /// <summary>The slot holding the order item: a slot's own id, or an additional participant's order item (or person) id.</summary>
    public (TrackOrderGroup Order, TrackSlot Slot, EventManageDTO.ParticipantDTO Participant) FindTrackItem(Guid id)
    {
        foreach (var o in TrackEntry.Orders)
            foreach (var slot in o.Slots)
            {
                if (slot.Id == id) return (o, slot, slot.MainParticipant);
                var extra = slot.AdditionalParticipants.FirstOrDefault(p => p.OrderItemId == id || p.Id == id);
                if (extra != null) return (o, slot, extra);
            }
        return default;
    }

    /// <summary>
    /// The line sent by AddTrackEntry, with the entries the rest of the site reads added to the
    /// booking form's own: the driver (Driver, DriverFirstname, DriverSurname, ParticipantType and
    /// the participant label the extras use), the vehicle and the group (Session).
    /// </summary>
    public static List<AdditionalInfoDTO> TrackEntryInfo(List<AdditionalInfoDTO> form)
    {
        string Value(eAdditionalInfoType t) => form.FirstOrDefault(i => i.Type == t)?.Value;
        string NameOf(eAdditionalInfoType t) => form.FirstOrDefault(i => i.Type == t)?.Name;
        var participantTitle = Value(eAdditionalInfoType.ServicingPlanned);
        var info = form.ToList();
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.Driver, Name = participantTitle, Value = Value(eAdditionalInfoType.DateTime) });
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.DriverFirstname, Name = NameOf(eAdditionalInfoType.SelectableText1), Value = Value(eAdditionalInfoType.SelectableText1) });
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.DriverSurname, Name = NameOf(eAdditionalInfoType.SelectableText2), Value = Value(eAdditionalInfoType.SelectableText2) });
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.ParticipantType, Value = participantTitle });
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.TrackEntryParticipantLabel, Value = participantTitle });
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.Vehicle, Name = Value(eAdditionalInfoType.AltTableValue), Value = Value(eAdditionalInfoType.DeliveryDate) });
        info.Add(new AdditionalInfoDTO { Type = eAdditionalInfoType.Session, Name = NameOf(eAdditionalInfoType.Meter), Value = Value(eAdditionalInfoType.Meter) });
        return info;
    }

    /// <summary>
    /// The order's track-entry lines (those carrying the booking form's entries) become the slots
    /// of a new order group with the order's id; their child lines become additional drivers,
    /// spectators or other extras.
    /// </summary>
    partial void ConfirmTrackEntry(Order o)
    {
        var slots = new List<TrackSlot>();
        foreach (var line in o.Lines.Where(l => l.ParentId == null && l.Info.Any(i => i.Type == eAdditionalInfoType.Template)))
        {
            var group = TrackEntry.Events.SelectMany(e => e.Groups).FirstOrDefault(g => g.Variants.Contains(line.Product.ItemId));
            if (group == null) continue;
            string Value(eAdditionalInfoType t) => line.Info.FirstOrDefault(i => i.Type == t)?.Value;
            for (int n = 0; n < line.Quantity; n++)
            {
                var slot = new TrackSlot
                {
                    Id = n == 0 ? line.Id : StableGuid($"{line.Id}:{n}"),
                    ItemId = line.Product.ItemId,
                    GroupId = group.Id,
                    Position = TrackEntry.Orders.SelectMany(g => g.Slots).Concat(slots).Count(s => s.GroupId == group.Id),
                    Product = line.Product.Name,
                    MakeId = int.TryParse(Value(eAdditionalInfoType.SelectableText3), out var make) ? make : null,
                    Model = Value(eAdditionalInfoType.SelectableText4),
                    MainParticipant = new EventManageDTO.ParticipantDTO
                    {
                        GroupId = group.Id, Product = line.Product.Name, OrderItemId = line.Id,
                        Firstname = Value(eAdditionalInfoType.SelectableText1), Lastname = Value(eAdditionalInfoType.SelectableText2)
                    }
                };
                foreach (var child in o.Lines.Where(c => c.ParentId == line.Id))
                {
                    string ChildValue(eAdditionalInfoType t) => child.Info.FirstOrDefault(i => i.Type == t)?.Value;
                    bool person = ChildValue(eAdditionalInfoType.EventEntryDriverFirstname) != null
                                  || ProductInfo(child.Product.ItemId).Any(i => i.Type == eAdditionalInfoType.TrackEntryAdditionalParticipant);
                    if (!person)
                    {
                        slot.OptionalExtras.Add(child.Product.ItemId);
                        continue;
                    }
                    for (int q = 0; q < child.Quantity; q++)
                        slot.AdditionalParticipants.Add(new EventManageDTO.ParticipantDTO
                        {
                            GroupId = group.Id, Product = child.Product.Name,
                            OrderItemId = q == 0 ? child.Id : StableGuid($"{child.Id}:{q}"),
                            Firstname = ChildValue(eAdditionalInfoType.EventEntryDriverFirstname) ?? "",
                            Lastname = ChildValue(eAdditionalInfoType.EventEntryDriverSurname) ?? ""
                        });
                }
                slots.Add(slot);
            }
        }
        if (slots.Count == 0) return;
        TrackEntry.Orders.Add(new TrackOrderGroup { Id = o.PublicId, OrderIds = new() { o.Ref }, OwnerEmail = o.Customer?.Email, Slots = slots });
    }

    #region DTOs

    /// <summary>Basic: the order group's events with their names only; full: groups, slots, participants, makes and questions.</summary>
    public OrderManageDTO OrderManageDto(TrackOrderGroup og, Customer customer, bool full)
    {
        var events = og.Slots.GroupBy(s => TrackEventOf(s.GroupId)).Where(g => g.Key != null).OrderBy(g => g.Key.Date).ToList();
        var first = events.FirstOrDefault()?.Key;
        var user = customer == null ? null : new EventManageDTO.ParticipantDTO
        {
            Id = customer.Id, Firstname = customer.Firstname, Lastname = customer.Surname, Email = customer.Email
        };
        return new OrderManageDTO
        {
            OrderGroupId = og.Id,
            OrderIds = og.OrderIds,
            CompanyName = og.CompanyName,
            EventCoordName = first?.EventCoordName,
            EventCoordNumber = first?.EventCoordNumber,
            EventCoordEmail = first?.EventCoordEmail,
            LoggedInUser = user,
            Events = events.Select(e => new EventManageDTO
            {
                EventId = e.Key.Id,
                EventName = e.Key.Name,
                EventDate = e.Key.Date.ToString("ddd dd MMM yyyy"),
                VenueName = e.Key.Venue?.FullName,
                LoggedInUserIsParticipant = user != null && e.SelectMany(Participants).Any(p => p.Id == user.Id),
                Groups = !full ? new() : e.Key.Groups.Where(g => e.Any(s => s.GroupId == g.Id)).Select(g => new EventManageDTO.GroupDTO
                {
                    Id = g.Id,
                    Name = g.Name,
                    Slots = e.Where(s => s.GroupId == g.Id).OrderBy(s => s.Position).Select(s => new EventManageDTO.SlotDTO
                    {
                        Id = s.Id, ItemId = s.ItemId, Product = s.Product, MakeId = s.MakeId, Model = s.Model,
                        MainParticipant = s.MainParticipant,
                        AdditionalParticipants = s.AdditionalParticipants,
                        OptionalExtras = s.OptionalExtras.Select(FindProduct).Where(p => p != null).Select(TrackVariantDto).ToList()
                    }).ToList()
                }).ToList()
            }).ToList(),
            VehicleMakes = full ? TrackEntry.VehicleMakes : new(),
            Questions = !full ? new() : OrderGroupAnswers.TryGetValue(og.Id, out var answers) ? answers
                : events.SelectMany(e => e.Key.Questions).OrderBy(q => q.Order).Select(q => new QuestionDTO
                {
                    Id = q.Id, Question = q.Question, Type = q.Type, Mandatory = q.Mandatory, Order = q.Order, Size = q.Size, Options = q.Options
                }).ToList()
        };
    }

    /// <summary>What the check-in form starts from: the saved details, else the participant's name and email.</summary>
    public CheckInParticipantDTO CheckInDto(TrackSlot slot, EventManageDTO.ParticipantDTO p, Customer loggedIn)
    {
        var ev = TrackEventOf(slot.GroupId);
        var group = FindTrackGroup(slot.GroupId);
        var orderItemId = p.OrderItemId ?? slot.Id;
        CheckIns.TryGetValue(orderItemId, out var saved);
        var d = saved ?? new CheckInParticipantDTO
        {
            Firstname = p.Firstname, Surname = p.Lastname, Email = p.Email,
            DietaryInformation = p.DietaryInfo, MedialInformation = p.MedicalInfo,
        };
        d.NextOfKin ??= new CheckInParticipantDTO.NextOfKinDTO();
        d.NextOfKin.Address ??= new AddressDTO();
        d.EventName = ev?.Name;
        d.EventVenue = ev?.Venue?.FullName;
        d.EventDate = ev?.Date.ToString("ddd dd MMM yyyy");
        d.GroupName = group?.Name;
        d.ParticipantTitle = group?.IsCar == false ? "Rider" : "Driver";
        d.VehicleTitle = group?.IsCar == false ? "Bike" : "Car";
        d.Text1 = ev?.DeclarationText1;
        d.Text2 = ev?.DeclarationText2;
        d.Lines = ev?.DeclarationLines ?? new();
        d.CheckedIn = p.CheckedIn;
        d.LoggedInEmail = loggedIn?.Email;
        return d;
    }

    #endregion
}
