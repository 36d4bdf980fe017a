/*
 * Renders the admin view for the one club passed in as `Club`. It shows an edit button that, once
 * clicked, is replaced by an `EditForm` bound to that club. Below it comes a list of the club's
 * event groups, with day allocations and a link to each group's applications. Form inputs write
 * straight into the `Club` object, and an uploaded banner waits in `_uploadedImgUrl` until
 * `OnValidSubmit` copies it over and sends the club to the display-car service. `_saving` changes
 * the submit button while that update runs.
 */
using System.Linq.Expressions;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public partial class _ClubAdmin:ComponentBase{

    [Inject]
    private IDisplayCarService DisplayCarService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no club nothing renders, not even the heading. The form and list below read `Club`
        // without further null checks, so this guard has to come first.
        if (Club == null) return;

        // `_showEdit` starts false and the click handler sets it true. The event callback's
        // re-render then takes the form branch; nothing here sets it back to false.
        if (!_showEdit)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", "button");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showEdit = true; }));
            builder.AddMarkupContent(3, "<i class=\"fas fa-pencil\"></i>\r\n            <span>Edit Club Details</span>");
            builder.CloseElement();
        }
        else
        {
            // `EditForm` builds its own `EditContext` from `Model`, and it calls `OnValidSubmit`
            // only when validation of that context passes.
            builder.OpenComponent<EditForm>(4);
            builder.AddComponentParameter(5, "Model", Club);
            builder.AddComponentParameter(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The `EditContext` argument of the child content is ignored. The body is drawn by
            // `BuildEditForm`, whose builder is a separate fragment with its own sequence numbers
            // starting at 0.
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildEditForm(formBuilder)));
            builder.CloseComponent();
        }

        // The heading appears in both the button and the form state, even when the club has no
        // event groups.
        builder.AddMarkupContent(8, "<h3>Events club has applied for</h3>");

        // A null or empty `EventGroups` leaves just the heading; otherwise a header row is
        // followed by one row per group.
        if (Club?.EventGroups?.Count > 0)
        {
            builder.AddMarkupContent(9, "<div class=\"grid-x grid-margin-x\"><div class=\"cell medium-4\"><strong>Event</strong></div>\r\n            <div class=\"cell medium-3\"><strong>Spaces Allocated</strong></div>\r\n            <div class=\"cell medium-3\"><strong></strong></div></div>");

            // Each group row has three columns: the event name and date, one line per day showing
            // its name and allocation, and a button linking to the group's `ManageUrl`.
            foreach (var group in Club.EventGroups)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "grid-x grid-margin-x");

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "cell medium-4");
                builder.OpenElement(14, "span");
                builder.AddContent(15, group.EventName);
                builder.CloseElement();
                builder.OpenElement(16, "p");
                builder.AddAttribute(17, "style", "margin-bottom: 5px");
                builder.AddContent(18, group.EventDate);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "cell medium-3");
                foreach (var day in group.Days)
                {
                    builder.OpenElement(21, "span");
                    builder.AddAttribute(22, "style", "display: block; padding: 10px 0");
                    builder.AddContent(23, day.Name);
                    builder.AddContent(24, " - ");
                    // Casting to object picks the `AddContent` overload that takes any value and
                    // renders it as text.
                    builder.AddContent(25, (object)day.Allocation);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "cell medium-3");
                builder.OpenElement(28, "a");
                builder.AddAttribute(29, "class", "button");
                builder.AddAttribute(30, "href", group.ManageUrl);
                builder.AddContent(31, "View Applications");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Builds the form body each time `EditForm` renders its child content, reading the current
    /// `Club` values. Each input pushes changes straight back into that same object.
    /// </summary>
    private void BuildEditForm(RenderTreeBuilder builder)
    {
        // This hooks data-annotation validation of the model into the form's `EditContext`, so
        // `OnValidSubmit` runs only when those rules pass, and `ValidationMessage` shows their
        // errors.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "grid-container");
        builder.AddMarkupContent(3, "<div class=\"grid-x grid-margin-x\"><div class=\"cell auto\"><p><em>Note: Club details apply to all events</em></p></div></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid-x grid-margin-x");
        builder.AddMarkupContent(6, "<div class=\"cell medium-2\"><label for=\"txtName\">Name</label></div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "cell auto");
        builder.OpenComponent<InputText>(9);
        // `id`, `type` and, further down, `rows` are not declared input parameters; the input
        // components collect unmatched parameters and write them as HTML attributes, which is how
        // the labels' `for` targets resolve.
        builder.AddComponentParameter(10, "id", "txtName");
        builder.AddComponentParameter(11, "type", "text");
        // `Value`, `ValueChanged` and `ValueExpression` together form a two-way binding. Input
        // components require `ValueExpression` to identify the field for validation, and each edit
        // is written into `Club` at once, so the parent's club object changes before any save.
        builder.AddComponentParameter(12, "Value", Club.Name);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Club.Name = value; }));
        builder.AddComponentParameter(14, "ValueExpression", (Expression<Func<string>>)(() => Club.Name));
        builder.CloseComponent();
        // `For` must name the same member as the input's `ValueExpression`, so that the messages
        // shown belong to that field.
        builder.OpenComponent<ValidationMessage<string>>(15);
        builder.AddComponentParameter(16, "For", (Expression<Func<string>>)(() => Club.Name));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "grid-x grid-margin-x");
        builder.AddMarkupContent(19, "<div class=\"cell medium-2\"><label for=\"txtWebsite\">Website URL</label></div>");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "cell auto");
        builder.OpenComponent<InputText>(22);
        builder.AddComponentParameter(23, "id", "txtWebsite");
        builder.AddComponentParameter(24, "type", "text");
        builder.AddComponentParameter(25, "Value", Club.Website);
        builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Club.Website = value; }));
        builder.AddComponentParameter(27, "ValueExpression", (Expression<Func<string>>)(() => Club.Website));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(28);
        builder.AddComponentParameter(29, "For", (Expression<Func<string>>)(() => Club.Website));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "grid-x grid-margin-x");
        builder.AddMarkupContent(32, "<div class=\"cell medium-2\"><label for=\"txtBanner\">Club Banner</label></div>");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "cell auto");
        // With no banner the uploader is shown; otherwise the image is shown with a Change Picture
        // button. That button sets `BannerUrl` to null, and the re-render switches to the
        // uploader. If the form is then submitted without a new upload, the club is sent with a
        // null banner.
        if (string.IsNullOrEmpty(Club.BannerUrl))
        {
            builder.OpenComponent<_FileUpload>(35);
            // The uploaded URL is kept in `_uploadedImgUrl` rather than written to
            // `Club.BannerUrl`. The uploader stays visible until `OnValidSubmit` copies the URL
            // into the club.
            builder.AddComponentParameter(36, "OnFileUploaded", EventCallback.Factory.Create<string>(this, e => { _uploadedImgUrl = e; }));
            builder.AddComponentParameter(37, "FolderName", "display-vehicle-images");
            // The upload limits (10 MB, one file, jpg, jpeg or png) match the note shown under the
            // uploader.
            builder.AddComponentParameter(38, "MaxFileSizeMb", 10);
            builder.AddComponentParameter(39, "AllowedFileTypes", ".jpg,.png,.jpeg");
            builder.AddComponentParameter(40, "MaxNumberOfFiles", 1);
            builder.CloseComponent();
            builder.AddMarkupContent(41, "<p><small>Please note - the image must be a png or jpeg and it cannot be larger than 10MB</small></p>");
        }
        else
        {
            builder.OpenElement(42, "img");
            builder.AddAttribute(43, "src", Club.BannerUrl);
            builder.CloseElement();
            builder.OpenElement(44, "a");
            builder.AddAttribute(45, "class", "button");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Club.BannerUrl = null; }));
            builder.AddMarkupContent(47, "<i class=\"fas fa-cloud-arrow-up\"></i>\r\n                                <span>Change Picture</span>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "grid-x grid-margin-x");
        builder.AddMarkupContent(50, "<div class=\"cell medium-2\"><label for=\"txtFacebook\">Facebook</label></div>");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "cell auto");
        builder.OpenComponent<InputText>(53);
        builder.AddComponentParameter(54, "id", "txtFacebook");
        builder.AddComponentParameter(55, "type", "text");
        builder.AddComponentParameter(56, "Value", Club.Facebook);
        builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Club.Facebook = value; }));
        builder.AddComponentParameter(58, "ValueExpression", (Expression<Func<string>>)(() => Club.Facebook));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "grid-x grid-margin-x");
        builder.AddMarkupContent(61, "<div class=\"cell medium-2\"><label for=\"txtDescription\">Description</label></div>");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "cell auto");
        builder.OpenComponent<InputTextArea>(64);
        builder.AddComponentParameter(65, "id", "txtDescription");
        builder.AddComponentParameter(66, "type", "text");
        builder.AddComponentParameter(67, "rows", "3");
        builder.AddComponentParameter(68, "Value", Club.Description);
        builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Club.Description = value; }));
        builder.AddComponentParameter(70, "ValueExpression", (Expression<Func<string>>)(() => Club.Description));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "grid-x grid-margin-x");
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "cell medium-10 medium-offset-2");
        builder.OpenElement(75, "button");
        builder.AddAttribute(76, "type", "submit");
        builder.AddAttribute(77, "class", "button success expanded");
        // While saving, the icon is left out and the label reads "Saving...". `OnValidSubmit` also
        // returns early if a save is under way. The label shows because the event callback
        // re-renders when the handler reaches its first await, and the handler calls
        // `StateHasChanged` again once the update returns.
        if (!_saving)
        {
            builder.AddMarkupContent(78, "<i class=\"fas fa-save\"></i>");
        }
        builder.OpenElement(79, "span");
        builder.AddContent(80, _saving ? "Saving..." : " Update Club Details");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
