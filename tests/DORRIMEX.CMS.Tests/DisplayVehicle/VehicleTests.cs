/*
 * Adds, pictures and deletes a vehicle through the garage's form in the started program, checking
 * each validation and lookup message on the way. The picture is uploaded through bUnit's InputFile
 * support. It is then fetched back from the image address the page shows, so its bytes can be
 * compared.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>The vehicle form: its checks, the registration lookup, a picture, delete.</summary>
public class VehicleTests : DisplayVehicleContext
{
    [Fact]
    public async Task A_vehicle_is_added_by_its_registration_given_a_picture_and_deleted_and_each_mistake_is_reported()
    {
        var app = Open(ApplyPage, "Individual Display");
        ChooseGroup(app, "Individual Display");
        Click(app, "a.button", "Add New Vehicle");

        Submit(app);
        Shows(app, "You must enter the make of the vehicle");
        Assert.Contains("You must enter the model of vehicle", app.Markup);
        Set(app, "#txtRegistration", "ZZ99 ZZZ");
        // The first lookup uses a registration that the lookup does not recognise.
        Click(app, "a.button", "Lookup");
        Shows(app, "The registration number entered was unrecognised");

        Set(app, "#txtRegistration", "AB12 CDE");
        Click(app, "a.button", "Lookup");
        // A known registration fills the make, in capitals as the lookup returns it.
        app.WaitForAssertion(() => Assert.Equal("FORD", app.Find("#txtMake").GetAttribute("value")));
        Submit(app);
        Shows(app, "ESCORT RS2000");

        Click(app, "a.button", "Edit Vehicle");
        app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "car.png", contentType: "image/png"));
        app.WaitForAssertion(() => Assert.DoesNotContain("Uploading", app.Markup));
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("/api/DisplayCar/Image/", app.Find(".vehicle img").GetAttribute("src")));
        // The image address is requested by its path and query on Server, and its bytes must match
        // the upload.
        var picture = await Server.GetAsync(new Uri(app.Find(".vehicle img").GetAttribute("src")).PathAndQuery);
        Assert.Equal(Png, await picture.Content.ReadAsByteArrayAsync());

        Click(app, "a.button", "Delete Vehicle");
        // The confirmation names the vehicle by make, model and registration.
        Shows(app, "This will remove FORD ESCORT RS2000 AB12 CDE from your garage. Are you sure?");
        Click(app, ".reveal a.button", "Remove");
        Shows(app, "You haven’t added any vehicles to your account yet.");
    }

    /// <summary>A small red picture (PNG).</summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGPYJyICRww4OQDaWwrJOFWzYgAAAABJRU5ErkJggg==");
}
