using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Shared.UI.Validators;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>
/// The rules the display-vehicle jobs rest on: an entry's status and the club form's checks.
/// </summary>
public class DisplayVehicleRulesTests
{
    [Fact]
    public void Entry_status_comes_from_order_then_rejection_then_approval()
    {
        var approved = new DateTime(2026, 5, 1);
        Assert.Equal(eEntryStatus.Completed, DisplayCarHelpers.GetEntryStatus(approved, "Full", null, (int)eOrderStatus.Complete));
        Assert.Equal(eEntryStatus.Rejected, DisplayCarHelpers.GetEntryStatus(approved, "Full", null, null));
        Assert.Equal(eEntryStatus.Approved, DisplayCarHelpers.GetEntryStatus(approved, "", null, null));
        Assert.Equal(eEntryStatus.AwaitingApproval, DisplayCarHelpers.GetEntryStatus(null, null, DateTime.UtcNow, 0));
    }

    [Fact]
    public void Club_registration_needs_a_name_and_a_description_within_their_lengths()
    {
        var validator = new ClubRegisterValidator();

        var empty = validator.Validate(new ClubDTO { Name = " ", Description = "" });
        Assert.Equal(
            new[] { "You must enter your clubs name", "You must enter a breif description abour your club" },
            empty.Errors.Select(e => e.ErrorMessage));

        var tooLong = validator.Validate(new ClubDTO { Name = new string('n', 201), Description = new string('d', 501) });
        Assert.Equal(
            new[] { "Your clubs name cannot be longer than 200 characters in length", "The description cannot be longer than 500 characters in length" },
            tooLong.Errors.Select(e => e.ErrorMessage));

        Assert.True(validator.Validate(new ClubDTO { Name = "Owners Club", Description = "Classic cars" }).IsValid);
    }
}
