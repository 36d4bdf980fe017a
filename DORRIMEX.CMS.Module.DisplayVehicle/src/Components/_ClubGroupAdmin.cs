/*
 * Renders a club administrator's page for one event and drives it through selection, application
 * and review. OnInitializedAsync picks the club to show: one named by a "clubid" query value, else
 * the only club if there is exactly one, else none, which shows a picker. Picking a club, on
 * start-up or by a click, loads that club's member applications through the display-car service.
 * BuildRenderTree reads the shared fields _club, _clubMemberApplications and _loadingApplications
 * on every render. The Submit button hands the club and its day allocations to ClubApply, and the
 * Copy button copies the direct application URL through a JavaScript clipboard helper.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Globalization;
using System.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

/// <summary>
/// Written as a hand-built render tree rather than Razor markup. Each AddX call carries a fixed
/// sequence number that the diffing algorithm uses to match frames between renders, so a new frame
/// needs a new number and existing numbers should not be reordered.
/// </summary>
public class _ClubGroupAdmin : ComponentBase
{
    #region Injects

    [Inject] IJSRuntime JSRuntime { get; set; }

    [Inject] IToastService ToastService { get; set; }

    [Inject] NavigationManager NavManager {  get; set; }

    [Inject] IWebBasketService BasketService { get; set; }

    [Inject] IDisplayCarService DisplayCarService { get; set; }

    #endregion

    #region Parameters

    /// <summary>
    /// Clubs the current user administers. Treated as non-null throughout: its Count is read on
    /// every render and it is searched during initialisation.
    /// </summary>
    [Parameter]
    public List<ClubDTO> Clubs { get; set; } = null!;

    [Parameter]
    public Guid EventId { get; set; }

    #endregion

    #region Private

    /// <summary>
    /// The selected club, or null while the picker is showing. The null! initialiser only quiets
    /// the compiler, because the render code checks for null to choose between the picker and the
    /// club view.
    /// </summary>
    private ClubDTO _club = null!;
    /// <summary>
    /// Set only for the duration of OnClickApply, so a second Submit click during the ClubApply
    /// call returns at once instead of sending a duplicate.
    /// </summary>
    private bool _saving = false;
    /// <summary>
    /// True only while LoadMemberApplications is awaiting the service. It makes the render show the
    /// loading component and makes overlapping load calls return early.
    /// </summary>
    private bool _loadingApplications = false;
    /// <summary>
    /// Null has two meanings in the render: nothing has been loaded yet, or the last load returned
    /// null. Once the club is approved, both cases show the loading-error message.
    /// </summary>
    private List<ClubMemberApplicationDTO>? _clubMemberApplications = null;

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Built on every render from the current page address, escaped so its own query comes back.
        string registrationUrl = "/club-registration?event=" + Uri.EscapeDataString(NavManager.Uri);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid-x grid-padding-x");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cell small-12");

        // Three views come from two checks. With no club selected and an empty list, a
        // registration prompt is shown. With no club selected and a non-empty list, a picker is
        // shown. Once a club is selected, its details are shown.
        if (_club is null)
        {
            if (Clubs.Count == 0)
            {
                builder.AddMarkupContent(6, "<h2>You are not the admin of any clubs currently.</h2>");
                builder.OpenElement(7, "a");
                builder.AddAttribute(8, "class", "button");
                builder.AddAttribute(9, "href", registrationUrl);
                builder.AddMarkupContent(10, "<span>Register new club</span>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "grid-x grid-margin-x");
                builder.AddMarkupContent(13, "<div class=\"cell small-12 medium-auto\"><h2>Please select the club you want to manage</h2></div>");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "cell small-12 medium-shrink");
                builder.OpenElement(16, "a");
                builder.AddAttribute(17, "class", "button");
                builder.AddAttribute(18, "href", registrationUrl);
                builder.AddMarkupContent(19, "<span>Add new Club</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "grid-x grid-margin-x");
                foreach (var club in Clubs)
                {
                    builder.OpenElement(22, "div");
                    builder.AddAttribute(23, "class", "cell small-12");
                    builder.OpenElement(24, "a");
                    builder.AddAttribute(25, "class", "button expanded");
                    // The foreach variable is a new variable on each iteration, so each button's
                    // lambda captures its own club and hands that club to OnClickClub.
                    builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickClub(club)));
                    builder.OpenElement(27, "span");
                    builder.AddContent(28, club.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        else
        {
            // Club header with add / change buttons
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "grid-x grid-margin-x");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "cell small-12 medium-auto");
            builder.OpenElement(33, "a");
            builder.AddAttribute(34, "class", "button");
            builder.AddAttribute(35, "href", registrationUrl);
            builder.AddMarkupContent(36, "<span>Add new Club</span>");
            builder.CloseElement();
            builder.CloseElement();
            // The Change Club button only appears when there is another club to switch to. With a
            // single club, OnInitializedAsync selects it automatically, so clearing it would only
            // bring back a one-item picker.
            if (Clubs.Count > 1)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "cell small-12 medium-shrink v-align-text");
                builder.OpenElement(39, "a");
                builder.AddAttribute(40, "class", "button secondary");
                // Clearing _club makes the next render, which the event callback triggers, fall
                // back to the picker. The old member list stays in _clubMemberApplications until
                // another club is picked and LoadMemberApplications replaces it.
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _club = null!; }));
                builder.AddMarkupContent(42, "<i class=\"fas fa-swap\"></i>\r\n                                <span>Change Club</span>");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // The status is read once here and then used by the Submit button, the status panel
            // and the member list below, so all three sections agree within one render.
            var status = _club.GroupEntry?.Status;

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "grid-x vehicle");

            // Club name and daily allocations
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "cell small-12 medium-auto");
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "title");
            builder.OpenElement(49, "b");
            builder.AddContent(50, _club.Name);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "details");
            builder.AddMarkupContent(53, "<p>Approx number of vehicles you'll be bringing each day</p>");
            // Each day's allocation is edited in place on the day object held by _club.GroupEntry.
            // OnClickApply later sends those edited values as part of the club.
            foreach (var day in _club.GroupEntry!.Days)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "grid-x grid-margin-x");
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "cell small-4 large-2 v-align-text");
                builder.OpenElement(58, "b");
                builder.AddContent(59, day.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "cell small-8 large-5");
                builder.OpenElement(62, "input");
                builder.AddAttribute(63, "class", "input-group-field");
                builder.AddAttribute(64, "type", "number");
                // Allocations can only be edited before the club has applied. When OnClickApply
                // sets the status to AwaitingApproval, the next render disables these inputs.
                builder.AddAttribute(65, "disabled", _club.GroupEntry.Status != eEntryStatus.NotApplied);
                // This is manual two-way binding. The value is formatted with the invariant
                // culture, and the onchange binder parses it back into an int?, so clearing the
                // field stores null. SetUpdatesAttributeName tells the renderer that the browser
                // changes "value", so diffing compares against what the user typed.
                builder.AddAttribute(66, "value", BindConverter.FormatValue(day.Allocation, CultureInfo.InvariantCulture));
                builder.AddAttribute(67, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => day.Allocation = value, day.Allocation, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The Submit button appears only while the status is NotApplied. After a successful
            // apply, the locally changed status hides it.
            if (status == eEntryStatus.NotApplied)
            {
                builder.OpenElement(68, "a");
                builder.AddAttribute(69, "class", "button");
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickApply));
                builder.AddMarkupContent(71, "<i class=\"fas fa-check\"></i>\r\n                                    <span>Submit</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Club banner
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "cell shrink show-for-medium");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "image-container");
            builder.OpenElement(76, "img");
            builder.AddAttribute(77, "src", !String.IsNullOrEmpty(_club.BannerUrl) ? _club.BannerUrl : "https://placehold.co/350x233");
            builder.AddAttribute(78, "title", _club.Name);
            builder.AddAttribute(79, "alt", "Picture of " + _club.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Application status
            if (status != eEntryStatus.NotApplied)
            {
                builder.AddMarkupContent(80, "<div class=\"cell small-12 header\"><span>Status</span></div>");
            }

            if (status == eEntryStatus.Rejected)
            {
                builder.AddMarkupContent(81, "<div class=\"cell small-12 application\"><span class=\"product-name\"><span class=\"event-name\">Unfortunately your club was not accepted this time</span></span></div>");
                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "cell small-12 application");
                builder.OpenElement(84, "p");
                builder.AddContent(85, _club.GroupEntry.RejectedReason);
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (status == eEntryStatus.AwaitingApproval)
            {
                builder.AddMarkupContent(86, "<div class=\"cell small-12 application AwaitingApproval\"><span class=\"product-name\"><span class=\"event-name\">We're still reviewing your application</span></span></div>");
            }
            else if (status == eEntryStatus.Approved)
            {
                builder.AddMarkupContent(87, "<div class=\"cell small-12 application Paid\"><div class=\"grid-x\"><div class=\"cell auto\"><span class=\"product-name\"><span class=\"event-name\">Your club has been approved</span></span></div></div></div>");

                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "cell small-12 application Paid");
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "grid-x grid-margin-x");
                builder.AddMarkupContent(92, "<div class=\"cell auto v-align-text\"><span class=\"product-name\"><span class=\"event-name\">Code: </span></span></div>");
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "cell shrink v-align-text");
                if (_club.GroupEntry.ClubCode.HasValue)
                {
                    builder.OpenElement(95, "span");
                    // The "0000" format pads the code with zeros to at least four digits, so 42
                    // shows as "0042". Longer values are not cut, so 12345 shows as "12345".
                    builder.AddContent(96, _club.GroupEntry.ClubCode.Value.ToString("0000"));
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(97, "<span>Error - Club code not created</span>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "cell small-12 application Paid");
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "grid-x grid-margin-x");
                builder.AddMarkupContent(102, "<div class=\"cell small-12 medium-shrink v-align-text\"><span class=\"product-name\"><span class=\"event-name\">Direct Application Url: </span></span></div>");
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "cell small-12 medium-auto v-align-text");
                builder.OpenElement(105, "div");
                builder.AddAttribute(106, "class", "input-group");
                builder.OpenElement(107, "input");
                builder.AddAttribute(108, "class", "input-group-field");
                builder.AddAttribute(109, "type", "text");
                builder.AddAttribute(110, "value", _club.GroupEntry.ApplyUrl);
                builder.AddAttribute(111, "readonly");
                builder.CloseElement();
                builder.OpenElement(112, "div");
                builder.AddAttribute(113, "class", "input-group-button");
                builder.OpenElement(114, "input");
                builder.AddAttribute(115, "type", "button");
                builder.AddAttribute(116, "class", "button");
                builder.AddAttribute(117, "value", "Copy");
                // The lambda reads _club when the button is clicked, not when this frame is built,
                // so it copies the URL of the club selected at that moment.
                builder.AddAttribute(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickCopy(_club.GroupEntry!.ApplyUrl)));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Member applications
            if (status == eEntryStatus.Approved)
            {
                builder.AddMarkupContent(119, "<h5>These are all the entries for your club for this event.</h5>");

                if (_loadingApplications)
                {
                    builder.OpenComponent<_Loading>(120);
                    builder.CloseComponent();
                }
                else if (_clubMemberApplications is null)
                {
                    builder.AddMarkupContent(121, "<p class=\"error\">Unfortunately there was an error loading your club member applications. Please try again later.</p>");
                }
                else if (_clubMemberApplications.Count == 0)
                {
                    builder.AddMarkupContent(122, "<p>Nobody has applied yet.</p>\r\n                        <p>Please make sure to share the code and/or direct application url above with your members.</p>\r\n                        <br>\r\n                        <br>\r\n                        <br>");
                }
                else
                {
                    foreach (var member in _clubMemberApplications)
                    {
                        builder.OpenElement(123, "div");
                        builder.AddAttribute(124, "class", "grid-x vehicle");

                        builder.OpenElement(125, "div");
                        builder.AddAttribute(126, "class", "cell small-12 medium-auto large-5");
                        builder.OpenElement(127, "div");
                        builder.AddAttribute(128, "class", "title");
                        builder.AddMarkupContent(129, "\r\n                                        Name - ");
                        builder.OpenElement(130, "b");
                        builder.AddContent(131, member.Name ?? "");
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(132, "div");
                        builder.AddAttribute(133, "class", "details");
                        builder.OpenElement(134, "p");
                        builder.AddMarkupContent(135, "<b>Registration - </b>");
                        builder.AddContent(136, member.Registration ?? "");
                        builder.CloseElement();
                        builder.OpenElement(137, "p");
                        builder.AddMarkupContent(138, "<b>Make - </b>");
                        builder.AddContent(139, member.Make ?? "");
                        builder.CloseElement();
                        builder.OpenElement(140, "p");
                        builder.AddMarkupContent(141, "<b>Model - </b>");
                        builder.AddContent(142, member.Model ?? "");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(143, "div");
                        builder.AddAttribute(144, "class", "cell shrink show-for-medium");
                        builder.OpenElement(145, "div");
                        builder.AddAttribute(146, "class", "image-container");
                        builder.OpenElement(147, "img");
                        builder.AddAttribute(148, "src", !String.IsNullOrEmpty(member.ImageUrl) ? member.ImageUrl : "https://placehold.co/350x233");
                        builder.AddAttribute(149, "title", member.Registration);
                        builder.AddAttribute(150, "alt", "Picture of " + member.Registration);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(151, "div");
                        builder.AddAttribute(152, "class", "cell small-12 large-auto");
                        builder.OpenElement(153, "div");
                        builder.AddAttribute(154, "class", "grid-x");
                        foreach (var application in member.Applications)
                        {
                            builder.OpenElement(155, "div");
                            // The status enum's name becomes a CSS class, so an Approved entry
                            // gets "cell small-12 application Approved", and each status can be
                            // styled separately.
                            builder.AddAttribute(156, "class", "cell small-12 application " + Enum.GetName(typeof(eEntryStatus), application.Status));
                            builder.OpenElement(157, "div");
                            builder.AddAttribute(158, "class", "grid-x");
                            builder.OpenElement(159, "div");
                            builder.AddAttribute(160, "class", "cell auto");
                            builder.OpenElement(161, "span");
                            builder.AddAttribute(162, "class", "product-name");
                            builder.OpenElement(163, "span");
                            builder.AddContent(164, application.Day);
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(165, "\r\n                                                        ");
                            builder.OpenElement(166, "span");
                            builder.AddAttribute(167, "class", "status-detail");

                            // Only the five statuses listed get a visible label. Any other value,
                            // such as NotApplied, leaves the status-detail span empty.
                            string? statusLabel = application.Status switch
                            {
                                eEntryStatus.Rejected => "Unsuccessful",
                                eEntryStatus.Approved => "Approved",
                                eEntryStatus.InBasket => "In Basket",
                                eEntryStatus.Complete => "Complete",
                                eEntryStatus.AwaitingApproval => "Awaiting Approval",
                                _ => null
                            };
                            if (statusLabel is not null)
                            {
                                // The label is always one of the fixed strings above, so building
                                // it as raw markup here never inserts member-supplied text.
                                builder.AddMarkupContent(168, "<b>" + statusLabel + "</b>");
                            }

                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                }
            }
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion

    #region Methods

    protected override async Task OnInitializedAsync()
    {
        // The whole query string is lowercased before parsing, so a key written as "ClubId" or
        // "CLUBID" is still found under "clubid". The value is lowercased along with it.
        var query = HttpUtility.ParseQueryString(new Uri(NavManager.Uri).Query.ToLower());

        string? clubId = query.Get("clubid");

        if (!String.IsNullOrEmpty(clubId))
        {
            // Both sides are lowercased, so "?ClubId=ABCD…" matches a club whose PublicId string
            // is "abcd…". If nothing matches, FirstOrDefault returns null and the next check falls
            // through to the single-club rule.
            _club = Clubs.FirstOrDefault(a => a.PublicId.ToString().ToLower() == clubId.ToLower())!;
        }

        if (_club is null)
        {
            // Only one Club, just load it!
            if (Clubs.Count == 1)
            {
                _club = Clubs.First();

                // Blazor renders once the first incomplete await is reached, so the loading
                // component appears while this call is pending.
                await LoadMemberApplications();
            }
        }
        else
        {
            await LoadMemberApplications();
        }
    }

    /// <summary>
    /// The component renders when this handler first yields, which shows the club with the loading
    /// indicator. It renders again when the handler completes, which shows the loaded applications.
    /// </summary>
    private async Task OnClickClub(ClubDTO club)
    {
        _club = club;

        await LoadMemberApplications();
    }

    private async Task OnClubChange(ChangeEventArgs e)
    {
        // Matches the change event's value against PublicId.ToString() exactly. Unlike the
        // query-string path, this comparison is case-sensitive. If nothing matches, _club becomes
        // null, and LoadMemberApplications then returns without loading.
        _club = Clubs.FirstOrDefault(a => a.PublicId.ToString() == e.Value!.ToString())!;

        await LoadMemberApplications();
    }

    private async Task OnClickApply()
    {
        if (_saving) return;
        _saving = true;

        // The club is passed as it is, including the day allocations the user typed in. A false
        // result leaves the status unchanged, so Submit stays available for another try.
        if (!await DisplayCarService.ClubApply(EventId, _club))
        {
            ToastService.ShowToast("Unfortunately we could not submit your request to apply your club for this event", ToastLevel.error);
        }
        else
        {
            // The status is updated locally instead of reloading the club. The render after this
            // handler then shows the awaiting-approval message and locks the allocation inputs.
            _club.GroupEntry!.Status = eEntryStatus.AwaitingApproval;

            ToastService.ShowToast("Club request submitted successfully", ToastLevel.success);
        }

        _saving = false;
    }

    private async Task LoadMemberApplications()
    {
        // With no club selected there is no PublicId to query, so the existing list is left as it
        // is.
        if (_club is null) return;

        // A call made while a load is already pending returns at once. It is not queued, so only
        // the pending request's result is stored.
        if (_loadingApplications) return;
        _loadingApplications = true;

        // The service result replaces the list as it is, and a null result is shown as the
        // loading-error message on the next render.
        _clubMemberApplications = await DisplayCarService.GetClubMemberApplications(EventId, _club.PublicId);

        _loadingApplications = false;
    }

    private async Task OnClickCopy(string text)
    {
        // The JavaScript helper returns a message string instead of throwing on failure. That same
        // text becomes the toast text.
        string result = await JSRuntime.InvokeAsync<string>("clipboardCopy.copyText", text);

        var toastLevel = ToastLevel.success;
        // Success is recognised only by an exact match with this message. Any other text,
        // including a differently worded success message, is shown as an error toast.
        if (result != "Copied to clipboard")
        {
            toastLevel = ToastLevel.error;
        }

        ToastService.ShowToast(result, toastLevel);
    }

    #endregion
}
