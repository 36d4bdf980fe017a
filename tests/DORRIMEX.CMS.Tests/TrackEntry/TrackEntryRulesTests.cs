using System.Net.Http.Json;
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.TrackEntry;

/// <summary>The stand-in's track-entry rules the order pages rest on.</summary>
public class TrackEntryRulesTests : ProgramContext
{
    [Fact]
    public async Task A_confirmed_order_becomes_an_order_group_of_its_places_and_their_people()
    {
        SignIn();
        var booked = await (await Server.PostAsJsonAsync("/api/Basket/AddTrackEntry/e2000000-0000-0000-0000-000000000011", new
        {
            itemId = "e3000000-0000-0000-0000-000000000111", quantityRequired = 1,
            additionalInfoEx = new object[]
            {
                new { type = eAdditionalInfoType.SelectableText1, value = "Lewis" }, new { type = eAdditionalInfoType.SelectableText2, value = "Hill" },
                new { type = eAdditionalInfoType.SelectableText3, value = "2" }, new { type = eAdditionalInfoType.SelectableText4, value = "Cayman" },
                new { type = eAdditionalInfoType.Template }
            }
        })).Content.ReadFromJsonAsync<DORRIMEX.CMS.Common.DTOs.Basket.AddToBasketResponseDTO>();
        Assert.Contains(booked.OptionalExtras, x => x.Name == "Additional driver" && x.AdditionalInfoEx.Any(i => i.Type == eAdditionalInfoType.EventEntryDriver));
        await Server.PostAsJsonAsync("/api/Basket/AddProductVariant?promoCode=", new
        {
            itemId = "e4000000-0000-0000-0000-000000000001", quantityRequired = 1, parentBasketItemId = booked.BasketItemId,
            additionalInfoEx = new object[] { new { type = eAdditionalInfoType.EventEntryDriverFirstname, value = "Max" }, new { type = eAdditionalInfoType.EventEntryDriverSurname, value = "Hill" } }
        });
        var orderId = await (await Server.PostAsync("/api/Checkout", null)).Content.ReadAsStringAsync();
        var order = Store.Orders[Guid.Parse(orderId)];
        Store.AddPayment(order, "Card", Store.Outstanding(order));
        Assert.True(await (await Server.PutAsync("/api/Checkout/" + orderId, null)).Content.ReadFromJsonAsync<bool>());

        var group = (await Server.GetFromJsonAsync<OrderManageDTO>("/api/TrackEntry/Order/" + orderId)).Events.Single().Groups.Single();
        var slot = group.Slots.Single();
        Assert.Equal(("Novice", booked.BasketItemId, "Lewis Hill", 2, "Cayman"), (group.Name, slot.Id, slot.MainParticipant.Firstname + " " + slot.MainParticipant.Lastname, slot.MakeId, slot.Model));
        Assert.Equal("Max Hill", slot.AdditionalParticipants.Select(p => p.Firstname + " " + p.Lastname).Single());
    }

    [Fact]
    public async Task Only_the_invited_person_checks_in_and_slots_swap_within_their_event_only()
    {
        SignIn("bob@example.com");
        var details = await Server.GetFromJsonAsync<CheckInParticipantDTO>("/api/TrackEntry/Participant/e7000000-0000-0000-0000-000000000001");
        Assert.Equal(("alice@example.com", "bob@example.com"), (details.Email, details.LoggedInEmail));
        details.AgreededToDeclartion = true;
        Assert.NotEqual(0, await (await Server.PostAsJsonAsync("/api/TrackEntry/Participant/e7000000-0000-0000-0000-000000000001", details)).Content.ReadFromJsonAsync<int>());

        async Task<bool> Swap(string from, string to) => await (await Server.PutAsJsonAsync("/api/TrackEntry/Slot/" + from, Guid.Parse(to))).Content.ReadFromJsonAsync<bool>();
        Assert.False(await Swap("e7000000-0000-0000-0000-000000000001", "e7000000-0000-0000-0000-000000000021"));
        Assert.True(await Swap("e7000000-0000-0000-0000-000000000002", "e7000000-0000-0000-0000-000000000003"));
        var groups = (await Server.GetFromJsonAsync<OrderManageDTO>("/api/TrackEntry/Order/e6000000-0000-0000-0000-000000000001")).Events.Single().Groups;
        Assert.Equal(["Novice: Alice, Carol", "Experienced: Tom"], groups.Select(g => g.Name + ": " + string.Join(", ", g.Slots.Select(s => s.MainParticipant.Firstname))));
    }
}
