/*
 * Renders a modal form for adding or editing a display vehicle, with every field bound directly to
 * the DisplayCar parameter. BuildRenderTree opens the modal, RenderForm wraps an EditForm around
 * the shared EditContext, and RenderFields lays out the registration lookup, make, model, picture,
 * background text and submit button. The lookup button runs the service's DVLA search and copies
 * make and model onto DisplayCar. A valid submit copies any uploaded image URL in, sends the
 * vehicle to UpdateVehicle and, on success, tells the parent through OnUpdated and then OnClosed.
 * The _saving and _lookingUp flags change the button text and stop a repeat click from starting a
 * second request.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class _VehicleEdit : ComponentBase
{
    [Inject]
    private HttpClient HttpClient { get; set; }
    [Inject]
    private IToastService ToastService { get; set; }
    [Inject]
    private IModalService ModalService { get; set; }
    [Inject]
    private IDisplayCarService DisplayCarService { get; set; }

    /// <summary>
    /// Inputs write straight into this object as the user types, so the parent's instance holds
    /// unsaved edits before any submit; it must be non-null by initialization, because the
    /// EditContext is built over it and adding reads its Id.
    /// </summary>
    [Parameter] public DisplayVehicleDTO DisplayCar { get; set; }
    [Parameter] public EventCallback OnUpdated { get; set; }
    [Parameter] public EventCallback OnClosed { get; set; }

    /// <summary>
    /// A DisplayCar with no Id is treated as new, which switches the titles, button text and error
    /// wording between add and edit.
    /// </summary>
    private bool adding => !DisplayCar.Id.HasValue;
    private bool _saving { get; set; }
    private bool _lookingUp { get; set; }

    /// <summary>
    /// Holds the URL reported by the upload component until submit, when it is copied into
    /// ImageUrl, and is cleared after a successful save.
    /// </summary>
    private string _uploadedImgUrl;
    /// <summary>
    /// Created once in OnInitialized, so it stays bound to the DisplayCar instance present at first
    /// initialization even if the parameter later changes.
    /// </summary>
    private EditContext editContext;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<_Modal>(0);
        builder.AddComponentParameter(1, "Title", adding ? "Add a New Vehicle" : "Edit Vehicle");
        builder.AddComponentParameter(2, "Shown", (bool?)true);
        // Cancelling the modal forwards straight to the parent's OnClosed; this component keeps no
        // state of its own to reset.
        builder.AddComponentParameter(3, "OnCancel", EventCallback.Factory.Create(this, OnClosed));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderForm);
        builder.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(5);
        builder.AddComponentParameter(6, "EditContext", editContext);
        builder.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        // The EditForm's context argument is ignored because RenderFields reads the editContext
        // field directly.
        builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => RenderFields));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers are fixed per source position and differ between if and else branches, so
    /// the renderer's diff can match frames across renders; renumbering them carelessly causes
    /// needless re-creation of elements.
    /// </summary>
    private void RenderFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(9);
        builder.CloseComponent();

        // registration with lookup button
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "cell small-12");
        builder.AddMarkupContent(13, "<label for=\"txtRegistration\">Registration (Number Plate)</label>");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "input-group");
        builder.OpenComponent<InputText>(16);
        builder.AddComponentParameter(17, "id", "txtRegistration");
        builder.AddComponentParameter(18, "class", "input-group-field");
        builder.AddComponentParameter(19, "type", "text");
        builder.AddComponentParameter(20, "Value", DisplayCar.Registration);
        // The registration has no ValidationMessage here, though Validate during lookup or submit
        // still checks it against the DTO's annotations.
        builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { DisplayCar.Registration = value; }));
        builder.AddComponentParameter(22, "ValueExpression", (Expression<Func<string>>)(() => DisplayCar.Registration));
        builder.CloseComponent();
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "input-group-button");
        builder.OpenElement(26, "a");
        // The disabled class only styles the anchor and does not block clicks;
        // OnClickLookupRegistration's own _lookingUp check is what prevents a second search.
        builder.AddAttribute(27, "class", "button " + (_lookingUp ? "disabled" : ""));
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickLookupRegistration));
        if (_lookingUp)
        {
            builder.AddMarkupContent(29, "<span>Looking Up...</span>");
        }
        else
        {
            builder.AddMarkupContent(30, "<i class=\"fas fa-magnifying-glass\"></i> ");
            builder.AddMarkupContent(31, "<span>Lookup</span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // make
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "cell small-12");
        builder.AddMarkupContent(35, "<label for=\"txtMake\">MAKE</label>");
        builder.OpenComponent<InputText>(36);
        builder.AddComponentParameter(37, "id", "txtMake");
        builder.AddComponentParameter(38, "type", "text");
        builder.AddComponentParameter(39, "Value", DisplayCar.Make);
        builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { DisplayCar.Make = value; }));
        builder.AddComponentParameter(41, "ValueExpression", (Expression<Func<string>>)(() => DisplayCar.Make));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(43);
        builder.AddComponentParameter(44, "For", (Expression<Func<string>>)(() => DisplayCar.Make));
        builder.CloseComponent();
        builder.CloseElement();

        // model
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "cell small-12");
        builder.AddMarkupContent(48, "<label for=\"txtModel\">MODEL</label>");
        builder.OpenComponent<InputText>(49);
        builder.AddComponentParameter(50, "id", "txtModel");
        builder.AddComponentParameter(51, "type", "text");
        builder.AddComponentParameter(52, "Value", DisplayCar.Model);
        builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { DisplayCar.Model = value; }));
        builder.AddComponentParameter(54, "ValueExpression", (Expression<Func<string>>)(() => DisplayCar.Model));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(56);
        builder.AddComponentParameter(57, "For", (Expression<Func<string>>)(() => DisplayCar.Model));
        builder.CloseComponent();
        builder.CloseElement();

        // picture
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "cell small-12");
        builder.AddMarkupContent(61, "<p>To help us understand where best to place your vehicle in the venue we need to see a picture of it</p>");
        // With no thumbnail the upload component shows; otherwise the current picture shows with a
        // button that clears ThumbnailUrl, so the next render swaps in the upload component.
        if (string.IsNullOrEmpty(DisplayCar.ThumbnailUrl))
        {
            builder.OpenComponent<_FileUpload>(62);
            // The uploaded URL is held in the field rather than on DisplayCar, so it only reaches
            // the DTO when the form is submitted.
            builder.AddComponentParameter(63, "OnFileUploaded", EventCallback.Factory.Create<string>(this, url => { _uploadedImgUrl = url; }));
            builder.AddComponentParameter(64, "FolderName", "display-vehicle-images");
            builder.AddComponentParameter(65, "MaxFileSizeMb", 10);
            builder.AddComponentParameter(66, "AllowedFileTypes", ".jpg,.png,.jpeg");
            builder.AddComponentParameter(67, "MaxNumberOfFiles", 1);
            builder.CloseComponent();
            builder.AddMarkupContent(69, "<p><small>Please note - the image must be a png or jpeg and it cannot be larger than 10MB</small></p>");
        }
        else
        {
            builder.OpenElement(70, "img");
            builder.AddAttribute(71, "src", DisplayCar.ThumbnailUrl);
            builder.CloseElement();
            builder.OpenElement(73, "a");
            builder.AddAttribute(74, "class", "button");
            // Clearing ThumbnailUrl only changes what is displayed; ImageUrl keeps its value
            // unless a new upload replaces it at submit.
            builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { DisplayCar.ThumbnailUrl = null; }));
            builder.AddMarkupContent(76, "<i class=\"fas fa-cloud-arrow-up\"></i> ");
            builder.AddMarkupContent(77, "<span>Change Picture</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        // background information
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "cell small-12");
        builder.AddMarkupContent(81, "<label>Background information about your vehicle</label>");
        builder.AddMarkupContent(82, "<p>\r\n                    If you have any more information to support your application add it here. Please note we may use this\r\n                    information on social media or to create special display boards\r\n                </p>");
        builder.OpenComponent<InputTextArea>(83);
        builder.AddComponentParameter(84, "type", "text");
        builder.AddComponentParameter(85, "rows", "5");
        builder.AddComponentParameter(86, "Value", DisplayCar.AdditionalInfo);
        builder.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { DisplayCar.AdditionalInfo = value; }));
        builder.AddComponentParameter(88, "ValueExpression", (Expression<Func<string>>)(() => DisplayCar.AdditionalInfo));
        builder.CloseComponent();
        builder.CloseElement();

        // submit
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "cell small-12");
        builder.OpenElement(92, "button");
        builder.AddAttribute(93, "type", "submit");
        // As with the lookup button, the class is cosmetic; the _saving check at the top of
        // OnValidSubmit is what stops a double submission.
        builder.AddAttribute(94, "class", "button success expanded " + (_saving ? "disabled" : ""));
        if (_saving)
        {
            builder.OpenElement(95, "span");
            builder.AddContent(96, adding ? "Adding" : "Saving");
            builder.AddMarkupContent(97, "...");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(98, "<i class=\"fas fa-save\"></i> ");
            builder.OpenElement(99, "span");
            builder.AddContent(100, adding ? "Add" : "Update");
            builder.AddMarkupContent(101, " Vehicle");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        editContext = new(DisplayCar);
    }
    private async Task OnValidSubmit()
    {
        // A second submit while a save is in flight returns at once, so only one UpdateVehicle
        // call runs at a time.
        if (_saving)
            return;

        _saving = true;
        // Forces a render before the await so the button shows "Adding..." or "Saving..." while
        // the request runs.
        StateHasChanged();

        // Only a non-empty upload overwrites ImageUrl; with no new upload the existing ImageUrl is
        // sent unchanged.
        if (!string.IsNullOrEmpty(_uploadedImgUrl))
        {
            DisplayCar.ImageUrl = _uploadedImgUrl;
        }

        // A null background text is sent as an empty string instead.
        DisplayCar.AdditionalInfo ??= "";

        // always attempt to update...
        var updatedVehicle = await DisplayCarService.UpdateVehicle(DisplayCar);

        // Failure is either no response at all or a response carrying a non-empty Error; the
        // null-conditional below covers the first case, and the generic message is shown only when
        // no Error text exists.
        if (updatedVehicle == null || !string.IsNullOrEmpty(updatedVehicle.Error))
        {
            _saving = false;
            if (!string.IsNullOrEmpty(updatedVehicle?.Error))
            {
                ToastService.ShowToast(updatedVehicle.Error, ToastLevel.error, 10);
            }
            else
            {
                ToastService.ShowToast("There was an error while trying to " + (adding ? "Add" : "Save") + " your vehicle. Please try again or contact us.",
                    ToastLevel.error, 2, false);
            }

            // No explicit StateHasChanged is needed here, because the handler runs as an
            // EventCallback with this component as receiver and a render follows its completion,
            // showing the reset button.
            return;
        }

        _saving = false;

        // The parent is told about the change before being asked to close the modal.
        await OnUpdated.InvokeAsync();
        await OnClosed.InvokeAsync();

        _uploadedImgUrl = null;
    }

    private async Task OnClickLookupRegistration()
    {
        if (_lookingUp)
            return;

        _lookingUp = true;
        StateHasChanged();

        // Whatever is in the registration box is sent as-is, including an empty value.
        var DVLAResponse = await DisplayCarService.DVLASearch(DisplayCar.Registration);

        // A null result is the only case treated as not found; the flag is reset before the
        // warning so the button becomes usable again.
        if (DVLAResponse == null)
        {
            _lookingUp = false;
            ToastService.ShowToast("The registration number entered was unrecognised", ToastLevel.warning, 2, false);
            return;
        }

        _lookingUp = false;

        // Missing make or model values become empty strings rather than null.
        DisplayCar.Make = DVLAResponse?.Make ?? "";
        DisplayCar.Model = DVLAResponse?.Model ?? "";

        // Direct assignment bypasses the inputs' change notifications, so validation is run over
        // the whole model to update the messages for the newly filled make and model.
        editContext.Validate();
        StateHasChanged();
    }
}
