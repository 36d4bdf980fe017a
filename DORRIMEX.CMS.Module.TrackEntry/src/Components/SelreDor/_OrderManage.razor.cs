/*
 * Loads one order group's management data and renders it as an optional questionnaire form
 * followed by each event's groups of participant slots. OnInitializedAsync fetches the
 * OrderManageDTO once. BuildRenderTree then shows a loading component, an error message when
 * nothing came back, or content read straight from _orderInfo, so bound inputs and handlers change
 * that same object and the next render shows the change. Two nullable event ids hold the move
 * state, and the click handlers keep at most one of them set at a time. Handlers call
 * ITrackEntryService or IQuestionnaireService and report the outcome with toasts.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Questionnaire;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    /// <summary>
    /// Builds its UI by overriding BuildRenderTree directly. All page state lives in the private
    /// fields below, and each event callback created with this component as receiver triggers a
    /// re-render when it completes.
    /// </summary>
    public class _OrderManage : ComponentBase
    {
        #region Parameters
        /// <summary>
        /// Read in OnInitializedAsync, which runs once per instance, and again when answers are
        /// saved. Changing it later does not reload the displayed data.
        /// </summary>
        [Parameter]
        public Guid OrderGroupId { get; set; }
        #endregion

        #region Injections
        [Inject] private IStringLocalizer<_OrderManage> L { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IQuestionnaireService QuestionnaireService { get; set; }
        /// <summary>
        /// Supplies GetOrderManage, SetParticipant and MoveBookingToSlot, the calls this component
        /// makes to the track entry backend.
        /// </summary>
        [Inject] private ITrackEntryService TrackEntryService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        #endregion

        #region Variables
        /// <summary>
        /// Starts true so that any render before the service call returns shows the loading
        /// component.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// The single source for everything rendered. A null value after loading is shown as an
        /// error, not as empty content.
        /// </summary>
        private OrderManageDTO _orderInfo;
        /// <summary>
        /// Created only when there are questions. The questionnaire form is rendered under the same
        /// condition, so EditForm does not get a null context from this code.
        /// </summary>
        private EditContext _editContext;
        /// <summary>
        /// Assigned by the component reference capture inside the form. The Save button that reads
        /// it is rendered in that same form, so the capture has already run by the time the button
        /// can be clicked.
        /// </summary>
        private Blazored.FluentValidation.FluentValidationValidator? _fluentValidationValidator;
        /// <summary>
        /// EventId of the event in participant move mode, or null. The click handlers never let
        /// this field and _movingSpectatorsEventId both hold a value.
        /// </summary>
        private Guid? _movingModeEventId;
        private Guid? _movingSpectatorsEventId;
        /// <summary>
        /// The slot being dragged, bound two-way with every _ParticipantDraggable.
        /// OnSlotDraggingDropped uses it as the source of the swap.
        /// </summary>
        private EventManageDTO.SlotDTO _slotBeingDragged;
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Blazor renders at the first await, so the loading component shows while GetOrderManage
        /// runs. It renders again once this method completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _loading = true;

            // get intially
            _orderInfo = await TrackEntryService.GetOrderManage(OrderGroupId);

            // if we have questions then create an EditContext so we can test validations etc
            if (_orderInfo?.Questions?.Count > 0)
            {
                // The DTO itself is the form model, so answers typed into the inputs change
                // _orderInfo.Questions in place.
                _editContext = new EditContext(_orderInfo);
            }

            // Cleared even when the fetch returned null, so rendering moves on to the null check
            // and the warning.
            _loading = false;
        }

        /// <summary>
        /// Sequence numbers are fixed per source position, and the ones inside loops repeat for
        /// every item. The renderer diffs frames by these numbers, so they must stay constants and
        /// not be derived from data.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (_loading)
            {
                __builder.OpenComponent<_Loading>(0);
                __builder.CloseComponent();
                return;
            }

            // After loading, a null DTO ends rendering with a static warning, and no events are
            // drawn.
            if (_orderInfo == null)
            {
                __builder.AddMarkupContent(1, "<p class=\"warning\">Error loading. please try refreshing the page or contacting us for help.</p>");
                return;
            }

            // On a null list, Count() through ?. gives null, and null > 0 is false, so a missing
            // question list skips the whole form.
            if (_orderInfo.Questions?.Count() > 0)
            {
                __builder.OpenElement(2, "section");
                __builder.AddAttribute(3, "class", "alt questions");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "grid-container");
                __builder.OpenComponent<EditForm>(6);
                __builder.AddComponentParameter(7, "EditContext", _editContext);
                __builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)((context) => (RenderTreeBuilder __builder2) =>
                {
                    // Placed inside EditForm so the validator works against the form's
                    // EditContext. Its instance is captured for the Save handler.
                    __builder2.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(9);
                    __builder2.AddComponentReferenceCapture(10, (__value) => { _fluentValidationValidator = (Blazored.FluentValidation.FluentValidationValidator)__value; });
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(11, "\r\n                ");
                    __builder2.OpenElement(12, "div");
                    __builder2.AddAttribute(13, "class", "grid-x grid-margin-x");
                    foreach (QuestionDTO question in _orderInfo.Questions)
                    {
                        __builder2.OpenElement(14, "div");
                        // An empty or missing Size falls back to full width. For example, Size
                        // "medium-6" yields the class "cell medium-6 text-center", and null yields
                        // "cell small-12 text-center".
                        __builder2.AddAttribute(15, "class", "cell " + (string.IsNullOrEmpty(question.Size) ? "small-12" : question.Size) + " text-center");
                        __builder2.OpenElement(16, "label");
                        __builder2.AddContent(17, question.Question);
                        __builder2.CloseElement();
                        // Each branch binds question.Answer two-way. A type that matches none of
                        // the branches renders only the label.
                        if (question.Type == eQuestionType.Text)
                        {
                            __builder2.OpenComponent<InputText>(18);
                            __builder2.AddComponentParameter(19, "type", "text");
                            __builder2.AddComponentParameter(20, "class", "text-center");
                            __builder2.AddComponentParameter(21, "Value", question.Answer);
                            // The callback writes straight into the question object held in
                            // _orderInfo.Questions, which is the list Save later sends.
                            __builder2.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => { question.Answer = __value; }));
                            // ValueExpression gives the input a field identifier for
                            // question.Answer, so validation state and messages attach to that
                            // answer.
                            __builder2.AddComponentParameter(23, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => question.Answer));
                            __builder2.CloseComponent();
                        }
                        else if (question.Type == eQuestionType.YesNo)
                        {
                            // _YesNoSelector receives only Value and ValueChanged, with no
                            // ValueExpression.
                            __builder2.OpenComponent<_YesNoSelector>(24);
                            __builder2.AddComponentParameter(25, "Value", question.Answer);
                            __builder2.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => { question.Answer = __value; }));
                            __builder2.CloseComponent();
                        }
                        else if (question.Type == eQuestionType.Comment)
                        {
                            __builder2.OpenComponent<InputTextArea>(27);
                            __builder2.AddComponentParameter(28, "rows", "4");
                            __builder2.AddComponentParameter(29, "class", "text-center");
                            __builder2.AddComponentParameter(30, "Value", question.Answer);
                            __builder2.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => { question.Answer = __value; }));
                            __builder2.AddComponentParameter(32, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => question.Answer));
                            __builder2.CloseComponent();
                        }
                        else if (question.Type == eQuestionType.DropdownSelect)
                        {
                            // The options are exactly question.Options, in their list order; no
                            // blank entry is added here.
                            __builder2.OpenComponent<InputSelect<string>>(33);
                            __builder2.AddComponentParameter(34, "Value", question.Answer);
                            __builder2.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => { question.Answer = __value; }));
                            __builder2.AddComponentParameter(36, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => question.Answer));
                            __builder2.AddComponentParameter(37, "ChildContent", (RenderFragment)((__builder3) =>
                            {
                                foreach (string option in question.Options)
                                {
                                    __builder3.OpenElement(38, "option");
                                    __builder3.AddAttribute(39, "value", option);
                                    __builder3.AddContent(40, option);
                                    __builder3.CloseElement();
                                }
                            }));
                            __builder2.CloseComponent();
                        }
                        else if (question.Type == eQuestionType.RadioButtonSelect)
                        {
                            __builder2.OpenComponent<InputRadioGroup<string>>(41);
                            // Naming the group by question Id keeps the radio inputs of different
                            // questions in separate groups.
                            __builder2.AddComponentParameter(42, "Name", question.Id.ToString());
                            __builder2.AddComponentParameter(43, "Value", question.Answer);
                            __builder2.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => { question.Answer = __value; }));
                            __builder2.AddComponentParameter(45, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => question.Answer));
                            __builder2.AddComponentParameter(46, "ChildContent", (RenderFragment)((__builder3) =>
                            {
                                __builder3.OpenElement(47, "div");
                                __builder3.AddAttribute(48, "class", "grid-x align-center grid-margin-x radio-group");
                                foreach (var option in question.Options)
                                {
                                    __builder3.OpenElement(49, "div");
                                    __builder3.AddAttribute(50, "class", "cell shrink");
                                    __builder3.OpenElement(51, "label");
                                    __builder3.OpenComponent<InputRadio<string>>(52);
                                    __builder3.AddComponentParameter(53, "Value", option);
                                    __builder3.CloseComponent();
                                    __builder3.AddMarkupContent(54, "\r\n                                                ");
                                    __builder3.AddContent(55, option);
                                    __builder3.CloseElement();
                                    __builder3.CloseElement();
                                }
                                __builder3.CloseElement();
                            }));
                            __builder2.CloseComponent();
                        }
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(56, "\r\n\r\n                ");
                    __builder2.OpenElement(57, "div");
                    __builder2.AddAttribute(58, "class", "grid-x");
                    __builder2.OpenElement(59, "div");
                    __builder2.AddAttribute(60, "class", "cell auto text-center");
                    __builder2.OpenElement(61, "a");
                    __builder2.AddAttribute(62, "class", "button");
                    // Save sits inside the form, so it is shown only when questions exist.
                    __builder2.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClickSaveQuestionnarie));
                    __builder2.AddMarkupContent(64, "<i class=\"fas fa-save\"></i>\r\n                            ");
                    __builder2.AddMarkupContent(65, "<span>Save</span>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(66, "\r\n\r\n                ");
                    // Lists the messages recorded on the form's EditContext, including those from
                    // a failed Save validation.
                    __builder2.OpenComponent<ValidationSummary>(67);
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }

            foreach (var eventInfo in _orderInfo.Events)
            {
                // The two move buttons appear only for events with at least two groups.
                if (eventInfo.Groups.Count > 1)
                {
                    __builder.OpenElement(68, "section");
                    __builder.OpenElement(69, "div");
                    __builder.AddAttribute(70, "class", "grid-container");
                    __builder.OpenElement(71, "div");
                    __builder.AddAttribute(72, "class", "grid-x");
                    __builder.OpenElement(73, "div");
                    __builder.AddAttribute(74, "class", "cell small-12 medium-4");
                    __builder.OpenElement(75, "a");
                    // The disabled class is visual only. OnClickMovingMode itself ignores the
                    // click while spectator move mode is on.
                    __builder.AddAttribute(76, "class", "button " + (_movingSpectatorsEventId.HasValue ? "disabled" : ""));
                    __builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnClickMovingMode(eventInfo)));
                    // The label checks whether any event is in move mode, not this one. With event
                    // A in move mode, event B's button also reads Cancel Move Mode, and clicking
                    // it switches move mode from A to B.
                    if (_movingModeEventId is null)
                    {
                        __builder.AddMarkupContent(78, "<span>Move Participants between groups</span>");
                    }
                    else
                    {
                        __builder.AddMarkupContent(79, "<span>Cancel Move Mode</span>");
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(80, "\r\n                        ");
                    __builder.OpenElement(81, "div");
                    __builder.AddAttribute(82, "class", "cell small-12 medium-4");
                    __builder.OpenElement(83, "a");
                    __builder.AddAttribute(84, "class", "button " + (_movingModeEventId.HasValue ? "disabled" : ""));
                    __builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnClickMovingSpectatorMode(eventInfo)));
                    if (_movingSpectatorsEventId is null)
                    {
                        __builder.AddMarkupContent(86, "<span>Move Spectators between groups</span>");
                    }
                    else
                    {
                        __builder.AddMarkupContent(87, "<span>Cancel Move Mode</span>");
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                // Each event takes exactly one view: participant move mode, spectator move mode,
                // or the normal list. Comparing a null Guid? with a Guid is false, so with no mode
                // set every event falls to the normal view.
                if (_movingModeEventId == eventInfo.EventId)
                {
                    __builder.OpenElement(88, "section");
                    __builder.OpenElement(89, "div");
                    __builder.AddAttribute(90, "class", "groups");
                    foreach (var group in eventInfo.Groups)
                    {
                        __builder.OpenElement(91, "div");
                        __builder.AddAttribute(92, "class", "group move-mode");
                        __builder.OpenElement(93, "h4");
                        __builder.AddMarkupContent(94, "<strong>Group</strong> ");
                        __builder.AddContent(95, group.Name);
                        __builder.CloseElement();
                        foreach (var slot in group.Slots)
                        {
                            __builder.OpenComponent<_ParticipantDraggable>(96);
                            __builder.AddComponentParameter(97, "Slot", slot);
                            // Each draggable reports the slot it was dropped on. The source slot
                            // is whatever the draggables last set through DraggingSlotChanged.
                            __builder.AddComponentParameter(98, "OnDropped", EventCallback.Factory.Create<EventManageDTO.SlotDTO>(this, (EventManageDTO.SlotDTO e) => this.OnSlotDraggingDropped(e, eventInfo)));
                            __builder.AddComponentParameter(99, "DraggingSlot", _slotBeingDragged);
                            __builder.AddComponentParameter(100, "DraggingSlotChanged", EventCallback.Factory.Create<EventManageDTO.SlotDTO>(this, (EventManageDTO.SlotDTO __value) => { _slotBeingDragged = __value; }));
                            __builder.CloseComponent();
                        }
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else if (_movingSpectatorsEventId == eventInfo.EventId)
                {
                    // Spectator moving is handled entirely by _SpectatorMoveMode, which gets the
                    // whole event.
                    __builder.OpenComponent<_SpectatorMoveMode>(101);
                    __builder.AddComponentParameter(102, "EventInfo", eventInfo);
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenElement(103, "section");
                    __builder.OpenElement(104, "div");
                    __builder.AddAttribute(105, "class", "groups");
                    foreach (var group in eventInfo.Groups)
                    {
                        __builder.OpenElement(106, "div");
                        __builder.AddAttribute(107, "class", "group");
                        __builder.OpenElement(108, "h4");
                        __builder.AddMarkupContent(109, "<strong>Group</strong> ");
                        __builder.AddContent(110, group.Name);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(111, "\r\n                            ");
                        __builder.AddMarkupContent(112, "<h5>Please make sure all participants are checked in as soon as possible</h5>");
                        foreach (var slot in group.Slots)
                        {
                            // One entry per slot for its main participant, keyed by the slot's Id.
                            __builder.OpenComponent<_Participant>(113);
                            __builder.AddComponentParameter(114, "OrderItemId", slot.Id);
                            __builder.AddComponentParameter(115, "OnInviteParticipant", EventCallback.Factory.Create<EventManageDTO.ParticipantDTO>(this, (EventManageDTO.ParticipantDTO e) => this.OnInviteParticipant(eventInfo, e)));
                            __builder.AddComponentParameter(116, "Participant", slot.MainParticipant);
                            __builder.AddComponentParameter(117, "LoggedInUser", _orderInfo.LoggedInUser);
                            __builder.AddComponentParameter(118, "LoggedInUserIsParticipant", eventInfo.LoggedInUserIsParticipant);
                            // Every _Participant of an event shares one LoggedInUserIsParticipant
                            // flag on eventInfo, so a change made through one is seen by the
                            // others on the next render.
                            __builder.AddComponentParameter(119, "LoggedInUserIsParticipantChanged", EventCallback.Factory.Create<bool>(this, (bool __value) => { eventInfo.LoggedInUserIsParticipant = __value; }));
                            __builder.CloseComponent();
                        }
                        // Additional participants of all slots are listed after all main
                        // participants of the group, flattened in slot order.
                        foreach (var additional in group.Slots.SelectMany(s => s.AdditionalParticipants))
                        {
                            __builder.OpenComponent<_Participant>(120);
                            __builder.AddComponentParameter(121, "IsParticipant", false);
                            // Additional participants carry their own OrderItemId, not the slot Id
                            // used for main participants.
                            __builder.AddComponentParameter(122, "OrderItemId", additional.OrderItemId.Value);
                            __builder.AddComponentParameter(123, "OnInviteParticipant", EventCallback.Factory.Create<EventManageDTO.ParticipantDTO>(this, (EventManageDTO.ParticipantDTO e) => this.OnInviteParticipant(eventInfo, e)));
                            __builder.AddComponentParameter(124, "Participant", additional);
                            __builder.AddComponentParameter(125, "LoggedInUser", _orderInfo.LoggedInUser);
                            __builder.AddComponentParameter(126, "LoggedInUserIsParticipant", eventInfo.LoggedInUserIsParticipant);
                            __builder.AddComponentParameter(127, "LoggedInUserIsParticipantChanged", EventCallback.Factory.Create<bool>(this, (bool __value) => { eventInfo.LoggedInUserIsParticipant = __value; }));
                            __builder.CloseComponent();
                        }
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Toggles participant move mode for eventInfo. The click is ignored while spectator move
        /// mode is on; it clears the mode when it already points at this event, and otherwise
        /// points it at this event, replacing any other event.
        /// </summary>
        private void OnClickMovingMode(EventManageDTO eventInfo)
        {
            if (_movingSpectatorsEventId.HasValue)
                return;

            if (_movingModeEventId == eventInfo.EventId)
            {
                _movingModeEventId = null;
                return;
            }

            _movingModeEventId = eventInfo.EventId;
        }

        /// <summary>
        /// Mirror of OnClickMovingMode for spectator move mode, blocked while participant move mode
        /// is on.
        /// </summary>
        private void OnClickMovingSpectatorMode(EventManageDTO eventInfo)
        {
            if (_movingModeEventId.HasValue)
                return;

            if (_movingSpectatorsEventId == eventInfo.EventId)
            {
                _movingSpectatorsEventId = null;
                return;
            }

            _movingSpectatorsEventId = eventInfo.EventId;
        }

        /// <summary>
        /// Refuses the invite when any slot of the same event already has an invited main or
        /// additional participant with the same email. Otherwise it saves through SetParticipant
        /// and, on success, marks the participant invited locally.
        /// </summary>
        private async Task OnInviteParticipant(EventManageDTO eventInfo, EventManageDTO.ParticipantDTO participant)
        {
            bool alreadyInvited = false;

            foreach (var slot in eventInfo.Groups.SelectMany(g => g.Slots))
            {
                // Only people with an Invited time count. Emails are compared lower-cased and
                // trimmed, so differences in case or surrounding spaces still match. The
                // participant being invited is in these lists too, so one whose Invited is already
                // set matches itself. Two null emails compare equal and also count as a match.
                if (slot.MainParticipant.Invited.HasValue)
                {
                    if (slot.MainParticipant.Email?.ToLower()?.Trim() == participant.Email?.ToLower()?.Trim())
                    {
                        alreadyInvited = true;
                        // This break ends the scan of the slots at the first match.
                        break;
                    }
                }

                foreach (var additional in slot.AdditionalParticipants)
                {
                    if (additional.Invited.HasValue)
                    {
                        if (additional.Email?.ToLower()?.Trim() == participant.Email?.ToLower()?.Trim())
                        {
                            alreadyInvited = true;
                            // This break leaves only the loop over additional participants. The
                            // outer scan goes on, but the flag never goes back to false.
                            break;
                        }
                    }
                }
            }

            if (alreadyInvited)
            {
                ToastService.ShowToast("This email address has already been invited on a different booking for this event, one person can only be assigned to one activity.", ToastLevel.Warning, 10);
                return;
            }

            // save
            var result = await TrackEntryService.SetParticipant(participant.OrderItemId.Value, participant);

            // SetParticipant signals success with 0. Any other value shows an error and leaves
            // Invited unchanged.
            if (result != 0)
            {
                ToastService.ShowToast("Error when trying to invite this participant. Please try again or contact support", ToastLevel.Error);
            }
            else
            {
                // Setting Invited locally, in UTC, makes this email count in the duplicate check
                // for later invites without a reload.
                participant.Invited = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Validates the whole form first and returns without a toast on failure, leaving
        /// ValidationSummary to show the messages. Only a valid form sends all answers for the
        /// order group.
        /// </summary>
        private async Task OnClickSaveQuestionnarie()
        {
            // first check if all validations are valid
            var result = await _fluentValidationValidator.ValidateAsync();

            if (!result)
                return;

            // now save
            var saveResult = await QuestionnaireService.SaveAgainstOrderGroup(OrderGroupId, _orderInfo.Questions);

            // The service reports success as a boolean; either outcome is shown as a toast, and
            // the local answers are kept.
            if (saveResult)
            {
                ToastService.ShowToast("Saved successfully", ToastLevel.Success);
            }
            else
            {
                ToastService.ShowToast("Error while saving your answers. Please try again or contact support.", ToastLevel.Error);
            }
        }

        /// <summary>
        /// Asks the service to move the dragged booking to the target slot, then mirrors the move
        /// locally by swapping the two slot objects' positions rather than reloading.
        /// </summary>
        private async Task OnSlotDraggingDropped(EventManageDTO.SlotDTO targetSlot, EventManageDTO eventInfo)
        {
            // trigger the swap
            var status = await TrackEntryService.MoveBookingToSlot(_slotBeingDragged.Id, targetSlot.Id);

            // On failure the local lists stay untouched, so the page still shows the old layout.
            if (!status)
            {
                ToastService.ShowToast("Failed to swap slots. Please try again or contact us for support", ToastLevel.Warning);
                return;
            }
            else
            {
                EventManageDTO.GroupDTO oldGroup = null;
                EventManageDTO.GroupDTO newGroup = null;

                int oldIndex = -1;
                int newIndex = -1;


                // Every group is scanned, so the two slots may lie in different groups or in the
                // same one. For example, with A = [s1, s2] and B = [s3], dropping s1 onto s3 gives
                // oldGroup A at index 0 and newGroup B at index 0; after the swap A = [s3, s2] and
                // B = [s1].
                foreach (var group in eventInfo.Groups)
                {
                    if (group.Slots.Contains(_slotBeingDragged))
                    {
                        oldIndex = group.Slots.IndexOf(_slotBeingDragged);
                        oldGroup = group;
                    }

                    if (group.Slots.Contains(targetSlot))
                    {
                        newIndex = group.Slots.IndexOf(targetSlot);
                        newGroup = group;
                    }
                }

                // If either slot is missing from this event's groups, the local lists stay as they
                // are even though the service call succeeded.
                if (oldGroup != null && newGroup != null)
                {
                    oldGroup.Slots[oldIndex] = targetSlot;
                    newGroup.Slots[newIndex] = _slotBeingDragged;

                    // Runs StateHasChanged through the component's dispatcher so the swapped lists
                    // are rendered.
                    await InvokeAsync(() => StateHasChanged());
                }
            }
        }

        #endregion
    }
}
