/*
 * Lets the user choose which of the `Clubs` to manage. With no club chosen, it lists each club as
 * a button next to a link for registering a new club. Once one is chosen, it shows that club's
 * name and hands the club to `_ClubAdmin`. `_club` holds the choice: it can be preset from the
 * query string at initialization, set by a click, or cleared by Change Club.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public partial class _ClubAdminList:ComponentBase{
    [Inject]
    private NavigationManager NavManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid-x grid-padding-x");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cell small-12");

        if (_club == null)
        {
            builder.AddMarkupContent(6, "<div class=\"grid-x grid-margin-x\"><div class=\"cell small-12 medium-auto\"><h2>Please select the club you want to manage</h2></div>\r\n                        <div class=\"cell small-12 medium-shrink\"><a class=\"button\" href=\"/club-registration\"><span>Add new Club</span></a></div></div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "grid-x grid-margin-x");
            // `Clubs` must not be null here. An empty list leaves only the heading and the Add new
            // Club link.
            foreach (ClubDTO club in Clubs)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "cell small-12");
                builder.OpenElement(11, "a");
                builder.AddAttribute(12, "class", "button expanded");
                // Each pass of the loop has its own `club` variable, so every button's lambda
                // selects the club it was drawn for.
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { OnClickClub(club); }));
                builder.OpenElement(14, "span");
                builder.AddContent(15, club.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "grid-x grid-margin-x");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "cell small-12 medium-auto");
            builder.OpenElement(20, "h3");
            builder.AddContent(21, _club?.Name);
            builder.CloseElement();
            builder.CloseElement();
            // Change Club is offered only when there is more than one club. With a single club,
            // once it is chosen, this view offers no way back to the list.
            if (Clubs.Count > 1)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "cell small-12 medium-shrink v-align-text");
                builder.OpenElement(24, "a");
                builder.AddAttribute(25, "class", "button secondary");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _club = null; }));
                builder.AddMarkupContent(27, "<i class=\"fas fa-swap\"></i>\r\n                                <span>Change Club</span>");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // The same `ClubDTO` instance from `Clubs` is passed, so edits made in `_ClubAdmin`
            // change that list entry. Clearing `_club` removes the component from the tree, so a
            // newly chosen club starts with a fresh instance and the edit form closed.
            builder.OpenComponent<_ClubAdmin>(28);
            builder.AddComponentParameter(29, "Club", _club);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
