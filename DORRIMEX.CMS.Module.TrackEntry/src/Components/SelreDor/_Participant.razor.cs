/*
 * Renders one participant or spectator entry of a track entry and lets the user invite a new
 * person or edit an existing one. When the participant has no Id, the name and email inputs are
 * bound for editing and an invite button is shown; otherwise the inputs are read-only and a
 * check-in status is shown. An invited entry gets a toggled submenu with buttons that open three
 * _Modal dialogs: medical, dietary and remove confirmation. Medical and dietary text is edited in
 * local buffers seeded in OnInitialized and copied onto Participant only when Save calls
 * TrackEntryService.SetParticipant.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    /// <summary>
    /// Participant, IsParticipant, LoggedInUser, OrderItemId, TrackEntryService, OnClickInvite,
    /// OnClickRemove and _showRemoveWarning are not declared in this class, so they come from
    /// ParticipantBase or its ancestors.
    /// </summary>
    public class _Participant : ParticipantBase
    {
        /// <summary>
        /// Toggled by the menu button; together with Participant.Invited it decides whether the
        /// options row is rendered.
        /// </summary>
        private bool _showSubMenu;
        /// <summary>
        /// Drives the Shown parameter of the medical modal: the medical submenu button sets it, and
        /// Cancel or a completed save clears it.
        /// </summary>
        private bool _editMedical;
        /// <summary>
        /// Same role as _editMedical, but for the dietary modal.
        /// </summary>
        private bool _editDietary;
        /// <summary>
        /// Edit buffer for the medical textarea; typing changes only this field, and
        /// Participant.MedicalInfo is overwritten only by OnClickSaveMedical, so cancelling leaves
        /// the participant unchanged while the typed text stays in the buffer.
        /// </summary>
        private string _medicalInfo = "";
        /// <summary>
        /// Edit buffer for the dietary textarea, kept apart from Participant.DietaryInfo until
        /// OnClickSaveDietary runs.
        /// </summary>
        private string _dietaryInfo = "";
        /// <summary>
        /// Set while a medical save is awaiting the service; it blocks repeated saves and switches
        /// the button to its Saving state.
        /// </summary>
        private bool _savingMedical;
        /// <summary>
        /// Dietary counterpart of _savingMedical.
        /// </summary>
        private bool _savingDietary;

        /// <summary>
        /// The integer passed with each builder call is a sequence number that Blazor uses to match
        /// nodes between renders, so each call site keeps a fixed number and the numbers rise
        /// through the method, including inside the ChildContent fragments. Renumbering or reusing
        /// one breaks diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "participant-info");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "type");
            // The heading depends only on IsParticipant; the same component serves spectators.
            if (IsParticipant)
            {
                builder.AddMarkupContent(4, "<h3>Participant</h3>");
            }
            else
            {
                builder.AddMarkupContent(5, "<h3>Spectator</h3>");
            }
            // The invite date appears only for someone already invited who is not the logged-in
            // user; comparing Participant.Id with LoggedInUser.Id hides it on the user's own
            // entry.
            if (Participant?.Invited != null && Participant.Id != LoggedInUser.Id)
            {
                builder.AddMarkupContent(6, "<label>Invited On:</label>\r\n            ");
                builder.OpenElement(7, "p");
                builder.AddContent(8, Participant.Invited.Value.ToString());
                builder.CloseElement();
            }
            // The menu toggle exists only once Invited is set, so the submenu can never open for a
            // participant who has not been invited.
            if (Participant?.Invited != null)
            {
                builder.OpenElement(9, "a");
                builder.AddAttribute(10, "class", "btn-menu");
                // The handler is bound to this component, so Blazor re-renders after the click and
                // the caret and options row follow the new flag value.
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showSubMenu = !_showSubMenu; }));
                builder.AddMarkupContent(12, "<i class=\"fas fa-bars\"></i>");
                // Caret points down while the submenu is closed (_showSubMenu false) and up while
                // it is open.
                if (!_showSubMenu)
                {
                    builder.AddMarkupContent(13, "<i class=\"fas fa-caret-down\"></i>");
                }
                else
                {
                    builder.AddMarkupContent(14, "<i class=\"fas fa-caret-up\"></i>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n    ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "info");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "grid-x grid-margin-x grid-margin-y");
            builder.AddMarkupContent(20, "<div class=\"cell small-12 medium-2\"><label>First Name</label></div>\r\n            ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "cell small-12 medium-4");
            // A null Id marks a participant not yet saved, so its fields are editable; once an Id
            // exists, the same fields render read-only, and the Last Name and Email cells below
            // use the same test.
            if (Participant.Id == null)
            {
                builder.OpenElement(23, "input");
                builder.AddAttribute(24, "type", "text");
                builder.AddAttribute(25, "value", BindConverter.FormatValue(Participant.Firstname));
                // CreateBinder writes the input's text back into Participant.Firstname on the
                // change event, so the value is updated when the field loses focus or Enter is
                // pressed, not on each keystroke.
                builder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, value => { Participant.Firstname = value; }, Participant.Firstname));
                // Tells the renderer that the onchange binder updates the value attribute, so the
                // browser's current text is kept in step with the bound property during diffing.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                // Saved participants show the raw value with a readonly attribute and no binder,
                // so nothing here can change their name.
                builder.OpenElement(27, "input");
                builder.AddAttribute(28, "type", "text");
                builder.AddAttribute(29, "value", Participant.Firstname);
                builder.AddAttribute(30, "readonly");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n            ");
            builder.AddMarkupContent(32, "<div class=\"cell small-12 medium-2\"><label>Last Name</label></div>\r\n            ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "cell small-12 medium-4");
            if (Participant.Id == null)
            {
                builder.OpenElement(35, "input");
                builder.AddAttribute(36, "type", "text");
                builder.AddAttribute(37, "value", BindConverter.FormatValue(Participant.Lastname));
                builder.AddAttribute(38, "onchange", EventCallback.Factory.CreateBinder(this, value => { Participant.Lastname = value; }, Participant.Lastname));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(39, "input");
                builder.AddAttribute(40, "type", "text");
                builder.AddAttribute(41, "value", Participant.Lastname);
                builder.AddAttribute(42, "readonly");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n        ");

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "grid-x grid-margin-x grid-margin-y");
            // The email label is emitted twice, one copy hidden at the medium breakpoint and one
            // shown only there, so the label sits beside the input on small and large screens and
            // above it on medium ones.
            builder.AddMarkupContent(46, "<div class=\"cell small-12 large-2 hide-for-medium-only\"><label>Email Address</label></div>\r\n            ");
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "cell small-12 medium-8 large-7");
            builder.AddMarkupContent(49, "<label class=\"show-for-medium-only\">Email Address</label>");
            if (Participant.Id == null)
            {
                builder.OpenElement(50, "input");
                builder.AddAttribute(51, "type", "email");
                builder.AddAttribute(52, "value", BindConverter.FormatValue(Participant.Email));
                builder.AddAttribute(53, "onchange", EventCallback.Factory.CreateBinder(this, value => { Participant.Email = value; }, Participant.Email));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(54, "input");
                builder.AddAttribute(55, "type", "email");
                builder.AddAttribute(56, "value", Participant.Email);
                builder.AddAttribute(57, "readonly");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(58, "\r\n            ");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "cell small-12 medium-4 large-3 v-align-text");
            // This cell has three states: an invite button for an unsaved participant, a success
            // badge once CheckedIn is set, and otherwise a link to the check-in page.
            if (Participant.Id == null)
            {
                builder.OpenElement(61, "a");
                // The class string is concatenated, so Saving true gives "button alert expanded
                // disabled" and false gives "button alert expanded " with a trailing space; only
                // the styling changes, and the onclick below is attached in both states.
                builder.AddAttribute(62, "class", "button alert expanded " + (Participant.Saving ? "disabled" : ""));
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickInvite));
                if (Participant.Saving)
                {
                    builder.AddMarkupContent(64, "<span>Inviting...</span>");
                }
                else
                {
                    builder.OpenElement(65, "span");
                    builder.AddContent(66, "Invite ");
                    // Gives "Invite Participant" or "Invite Spectator" from the same flag that
                    // picks the heading.
                    builder.AddContent(67, IsParticipant ? "Participant" : "Spectator");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (Participant.CheckedIn != null)
            {
                // CheckedIn being non-null is the only test for the completed state; its value is
                // not displayed.
                builder.AddMarkupContent(68, "<a class=\"button success expanded\"><i class=\"fas fa-check\"></i>\r\n                        <span>Checkin Complete!</span></a>");
            }
            else
            {
                builder.OpenElement(69, "a");
                builder.AddAttribute(70, "class", "button alert expanded");
                // The check-in link is built from OrderItemId, not from the participant's Id, and
                // opens in a new tab; for example, OrderItemId 42 gives "/check-in?id=42".
                builder.AddAttribute(71, "href", "/check-in?id=" + OrderItemId.ToString());
                builder.AddAttribute(72, "target", "_blank");
                builder.AddMarkupContent(73, "<i class=\"fas fa-file-check\"></i>\r\n                        ");
                builder.AddMarkupContent(74, "<span>Not checked in yet</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The options row needs both an invited participant and an open submenu; closing the
            // submenu removes the row but not any modal already shown.
            if (Participant?.Invited != null && _showSubMenu)
            {
                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "grid-x grid-margin-x grid-margin-y options");

                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "cell small-12 medium-shrink");
                // An empty or null DietaryInfo gives the plain "add" button, and any text gives
                // the success style; both open the same modal.
                if (string.IsNullOrEmpty(Participant.DietaryInfo))
                {
                    builder.OpenElement(79, "a");
                    builder.AddAttribute(80, "class", "button expanded");
                    builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _editDietary = true; }));
                    builder.AddMarkupContent(82, "<i class=\"fas fa-pot-food\"></i>\r\n                            ");
                    builder.AddMarkupContent(83, "<span>Add Dietary Requirments</span>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(84, "a");
                    builder.AddAttribute(85, "class", "button success expanded");
                    builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _editDietary = true; }));
                    builder.AddMarkupContent(87, "<i class=\"fas fa-pot-food\"></i>\r\n                            ");
                    builder.AddMarkupContent(88, "<span>Dietary Requirments Complete</span>");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(89, "\r\n                ");

                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "cell small-12 medium-shrink");
                // Same empty test on MedicalInfo chooses between the plain and success style, and
                // both variants only set _editMedical.
                if (string.IsNullOrEmpty(Participant.MedicalInfo))
                {
                    builder.OpenElement(92, "a");
                    builder.AddAttribute(93, "class", "button expanded");
                    builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _editMedical = true; }));
                    builder.AddMarkupContent(95, "<i class=\"fas fa-note-medical\"></i>\r\n                            ");
                    builder.AddMarkupContent(96, "<span>Add Medical Information</span>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(97, "a");
                    builder.AddAttribute(98, "class", "button success expanded");
                    builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _editMedical = true; }));
                    builder.AddMarkupContent(100, "<i class=\"fas fa-note-medical\"></i>\r\n                            ");
                    builder.AddMarkupContent(101, "<span>Add Medical Complete</span>");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(102, "\r\n                ");

                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "cell small-12 medium-shrink");
                builder.OpenElement(105, "a");
                // The remove button does not delete anything itself; it raises _showRemoveWarning
                // so the confirmation modal further down is shown first.
                builder.AddAttribute(106, "class", "button " + (Participant.Saving ? "disabled" : ""));
                builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showRemoveWarning = true; }));
                if (Participant.Saving)
                {
                    builder.AddMarkupContent(108, "<span>Loading...</span>");
                }
                else
                {
                    builder.AddMarkupContent(109, "<i class=\"fas fa-trash\"></i>\r\n                            ");
                    builder.AddMarkupContent(110, "<span>Remove</span>");
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(111, "\r\n\r\n");

            // The modal is always part of the tree and visibility is passed in through Shown, so
            // its content is rebuilt on every render and not only while it is open.
            builder.OpenComponent<_Modal>(112);
            // Shown is passed as a nullable bool, so the plain flag is cast to match that
            // parameter type.
            builder.AddComponentParameter(113, "Shown", (bool?)_editMedical);
            builder.AddComponentParameter(114, "Title", "Edit Medical Information....");
            // Cancel only clears the visibility flag; _medicalInfo keeps whatever was typed, so
            // reopening shows the unsaved text.
            builder.AddComponentParameter(115, "OnCancel", EventCallback.Factory.Create(this, () => { _editMedical = false; }));
            // ChildContent is supplied as a RenderFragment lambda that runs with its own builder;
            // its sequence numbers continue the parent's numbering.
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(content =>
            {
                if (Participant != null)
                {
                    // Editing is offered only before check-in; after CheckedIn has a value the
                    // stored text is no longer rendered and a notice is shown instead.
                    if (!Participant.CheckedIn.HasValue)
                    {
                        content.AddMarkupContent(117, "<label>Medical Information</label>\r\n                ");
                        content.AddMarkupContent(118, "<small>Please be aware your participant will be able to see and confirm this medical information when they check-in.</small>\r\n                ");
                        content.OpenComponent<InputTextArea>(119);
                        content.AddComponentParameter(120, "rows", "6");
                        // Value, ValueChanged and ValueExpression together form a two-way binding
                        // to the buffer; InputTextArea uses the expression to identify the field
                        // it edits.
                        content.AddComponentParameter(121, "Value", _medicalInfo);
                        content.AddComponentParameter(122, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _medicalInfo = value; }));
                        content.AddComponentParameter(123, "ValueExpression", (Expression<Func<string>>)(() => _medicalInfo));
                        content.CloseComponent();
                        content.OpenElement(124, "div");
                        content.AddAttribute(125, "class", "grid-x align-center");
                        content.OpenElement(126, "div");
                        content.AddAttribute(127, "class", "cell shrink");
                        content.OpenElement(128, "a");
                        // Same concatenation pattern as the invite button: "button primary
                        // disabled" while saving, "button primary " otherwise.
                        content.AddAttribute(129, "class", "button primary " + (_savingMedical ? "disabled" : ""));
                        // The click runs OnClickSaveMedical, which writes the buffer into
                        // Participant before calling the service.
                        content.AddAttribute(130, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickSaveMedical));
                        if (_savingMedical)
                        {
                            content.AddMarkupContent(131, "<span>Saving...</span>");
                        }
                        else
                        {
                            content.AddMarkupContent(132, "<i class=\"fas fa-save\"></i>\r\n                                ");
                            content.AddMarkupContent(133, "<span>Save</span>");
                        }
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                    else
                    {
                        // After check-in, this text replaces the editor; the medical data itself
                        // is not included in the markup.
                        content.AddMarkupContent(134, "<p>This participant has now checked-in and confirmed any medical information you may have already entered.</p>\r\n                ");
                        content.AddMarkupContent(135, "<p>For privacy reasons we are unable to show you this information anymore.</p>\r\n                ");
                        content.AddMarkupContent(136, "<p>If you participant has asked you to change the information please either let them know they are able to do it themselves by logging back into the app or contact your event organiser who will be able to assist you.</p>");
                    }
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(137, "\r\n\r\n");

            // Mirrors the medical modal but binds _dietaryInfo, _savingDietary and
            // OnClickSaveDietary; a change to one flow usually has to be repeated in the other.
            builder.OpenComponent<_Modal>(138);
            builder.AddComponentParameter(139, "Shown", (bool?)_editDietary);
            builder.AddComponentParameter(140, "Title", "Edit Dietary Information....");
            builder.AddComponentParameter(141, "OnCancel", EventCallback.Factory.Create(this, () => { _editDietary = false; }));
            builder.AddAttribute(142, "ChildContent", (RenderFragment)(content =>
            {
                if (Participant != null)
                {
                    if (!Participant.CheckedIn.HasValue)
                    {
                        content.AddMarkupContent(143, "<label>Dietary Information</label>\r\n                ");
                        content.AddMarkupContent(144, "<small>Please be aware your participant will be able to see and confirm this dietary information when they check-in.</small>\r\n                ");
                        content.OpenComponent<InputTextArea>(145);
                        content.AddComponentParameter(146, "rows", "6");
                        content.AddComponentParameter(147, "Value", _dietaryInfo);
                        content.AddComponentParameter(148, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _dietaryInfo = value; }));
                        content.AddComponentParameter(149, "ValueExpression", (Expression<Func<string>>)(() => _dietaryInfo));
                        content.CloseComponent();
                        content.OpenElement(150, "div");
                        content.AddAttribute(151, "class", "grid-x align-center");
                        content.OpenElement(152, "div");
                        content.AddAttribute(153, "class", "cell shrink");
                        content.OpenElement(154, "a");
                        content.AddAttribute(155, "class", "button primary " + (_savingDietary ? "disabled" : ""));
                        content.AddAttribute(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickSaveDietary));
                        if (_savingDietary)
                        {
                            content.AddMarkupContent(157, "<span>Saving...</span>");
                        }
                        else
                        {
                            content.AddMarkupContent(158, "<i class=\"fas fa-save\"></i>\r\n                                ");
                            content.AddMarkupContent(159, "<span>Save</span>");
                        }
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                    else
                    {
                        content.AddMarkupContent(160, "<p>This participant has now checked-in and confirmed any dietary information you may have already entered.</p>\r\n                ");
                        content.AddMarkupContent(161, "<p>For privacy reasons we are unable to show you this information anymore.</p>\r\n                ");
                        content.AddMarkupContent(162, "<p>If you participant has asked you to change the information please either let them know they are able to do it themselves by logging back into the app or contact your event organiser who will be able to assist you.</p>");
                    }
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(163, "\r\n\r\n");

            // Confirmation dialog for removal; both Cancel and "Leave them" only clear
            // _showRemoveWarning.
            builder.OpenComponent<_Modal>(164);
            builder.AddComponentParameter(165, "Shown", (bool?)_showRemoveWarning);
            builder.AddComponentParameter(166, "Title", "Confirm...");
            builder.AddComponentParameter(167, "OnCancel", EventCallback.Factory.Create(this, () => { _showRemoveWarning = false; }));
            builder.AddAttribute(168, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(169, "<p>Are you sure you want to remove this participant? All of their information will be removed and they would be required to re-checkin if you added them back.</p>\r\n        ");
                content.OpenElement(170, "div");
                content.AddAttribute(171, "class", "grid-x grid-margin-x");
                content.OpenElement(172, "div");
                content.AddAttribute(173, "class", "cell small-6 text-center");
                content.OpenElement(174, "a");
                content.AddAttribute(175, "class", "button");
                content.AddAttribute(176, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showRemoveWarning = false; }));
                content.AddMarkupContent(177, "<span>Leave them</span>");
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(178, "\r\n            ");
                content.OpenElement(179, "div");
                content.AddAttribute(180, "class", "cell small-6 text-center");
                content.OpenElement(181, "a");
                content.AddAttribute(182, "class", "button alert");
                // The actual removal is delegated to OnClickRemove, which is not declared in this
                // class; this modal only gathers the confirmation.
                content.AddAttribute(183, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickRemove));
                content.AddMarkupContent(184, "<span>Remove Participant</span>");
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Seeds both edit buffers from Participant once, when the component instance is first
        /// initialized; later changes to the Participant parameter do not refresh them.
        /// </summary>
        protected override void OnInitialized()
        {
            _medicalInfo = Participant.MedicalInfo;
            _dietaryInfo = Participant.DietaryInfo;
        }

        /// <summary>
        /// Saves the dietary buffer through the service and closes the dietary modal when the call
        /// finishes.
        /// </summary>
        private async Task OnClickSaveDietary()
        {
            // A second click while a save is in flight returns at once, so only one SetParticipant
            // call runs at a time for dietary edits.
            if (_savingDietary)
            {
                return;
            }
            // The flag is set before the await, and Blazor renders when the async handler first
            // yields, so the button shows "Saving..." while the service call runs.
            _savingDietary = true;
            // The buffer is copied onto the shared Participant object before the call, so the
            // whole participant, including any medical text already on it, is sent together.
            Participant.DietaryInfo = _dietaryInfo;
            // If this call throws, the lines after it do not run, so _savingDietary stays true and
            // the modal stays open.
            await TrackEntryService.SetParticipant(OrderItemId, Participant);
            // Both flags are reset after the call completes, and Blazor renders again when the
            // handler's task finishes, which hides the modal.
            _savingDietary = false;
            _editDietary = false;
        }

        /// <summary>
        /// Same pattern as OnClickSaveDietary, using the medical buffer, flag and modal.
        /// </summary>
        private async Task OnClickSaveMedical()
        {
            if (_savingMedical)
            {
                return;
            }
            _savingMedical = true;
            // The medical text is written onto Participant before it is sent; the dietary buffer
            // is not read here, so only text already saved on Participant goes along.
            Participant.MedicalInfo = _medicalInfo;
            await TrackEntryService.SetParticipant(OrderItemId, Participant);
            _savingMedical = false;
            // Clearing _editMedical after the await closes the modal only once the service call
            // has succeeded.
            _editMedical = false;
        }
    }
}
