/*
 * Shows a modal that asks a list of questions and hands the typed answers back to the caller as
 * the result of an awaited call. AskQuestions builds one blank answer per question, shows the
 * dialog and waits on a TaskCompletionSource. SaveAnswers completes it with the answers and Cancel
 * completes it with null, after which AskQuestions hides the dialog and returns. Questions must be
 * set before AskQuestions runs, and nothing is rendered while the dialog is hidden.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components
{
    public class _QuestionDialog : ComponentBase
    {
        [Parameter] public List<QuestionDTO> Questions { get; set; }

        [Inject] IDisplayCarService DisplayCarService { get; set; } = default!;


        /// <summary>
        /// Created fresh by each AskQuestions call; SaveAnswers and Cancel complete it, so they
        /// depend on AskQuestions having run first.
        /// </summary>
        TaskCompletionSource<List<AnswerDTO>?>? tcs;
        bool _showDialog = false;

        /// <summary>
        /// Pairs each question with the answer being edited for it, in the order of Questions.
        /// </summary>
        List<(QuestionDTO Q, AnswerDTO A)> _QAs = new();

        /// <summary>
        /// True while any answer is null, empty or whitespace; it greys out the save button and
        /// also makes SaveAnswers return early, since the disabled class alone does not stop
        /// clicks.
        /// </summary>
        private bool _saveDisabled => _QAs.Any(q => string.IsNullOrWhiteSpace(q.A.Text));

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!_showDialog) return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-v2-container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "modal-v2");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "title");
            builder.OpenElement(6, "span");
            builder.AddContent(7, "Please answer the following question");
            // Makes the title plural: one question gives "question", and two or more give
            // "questions".
            builder.AddContent(8, Questions.Count > 1 ? "s" : "");
            builder.CloseElement();
            builder.AddMarkupContent(9, " ");
            builder.OpenElement(10, "a");
            builder.AddAttribute(11, "class", "btn-close");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddMarkupContent(13, "<i class=\"fas fa-times\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, " ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "body");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "display-car-questions");
            foreach (var qa in _QAs)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "question");
                builder.AddContent(21, qa.Q.Text);
                builder.CloseElement();
                builder.AddMarkupContent(22, " ");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "answer " + (qa.Q.Type == eQuestionType.Text ? "text-left" : "text-center"));
                // Text questions get a free-text input and YesNo questions get _YesNoSelector; any
                // other type gets no editor, so its answer stays blank and saving stays disabled.
                if (qa.Q.Type == eQuestionType.Text)
                {
                    builder.OpenComponent<InputText>(25);
                    builder.AddComponentParameter(26, "Value", qa.A.Text);
                    // Each iteration's lambdas capture that iteration's pair, so typing updates
                    // only the matching answer.
                    builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { qa.A.Text = value; }));
                    // InputText needs ValueExpression alongside Value and ValueChanged to bind.
                    builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => qa.A.Text));
                    builder.CloseComponent();
                }
                else if (qa.Q.Type == eQuestionType.YesNo)
                {
                    builder.OpenComponent<_YesNoSelector>(29);
                    builder.AddComponentParameter(30, "Value", qa.A.Text);
                    builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { qa.A.Text = value; }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(32, " ");
            builder.OpenElement(33, "a");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAnswers));
            builder.AddAttribute(35, "class", "button success expanded " + (_saveDisabled ? "disabled" : ""));
            builder.AddMarkupContent(36, "<i class=\"fas fa-save\"></i> ");
            builder.AddMarkupContent(37, "<span>Save Answers</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        public async Task<List<AnswerDTO>?> AskQuestions()
        {
            tcs = new TaskCompletionSource<List<AnswerDTO>?>();
            _QAs.Clear();
            Questions.ForEach(q =>
            {
                // Each answer starts with only its QuestionId, so its Text is empty and saving is
                // disabled until every question is answered.
                _QAs.Add((q, new() { QuestionId = q.QuestionId }));
            });
            _showDialog = true;
            StateHasChanged();
            // Execution pauses here until SaveAnswers or Cancel completes tcs; the returned list
            // is null on cancel.
            var answers = await tcs.Task;
            _showDialog = false;
            StateHasChanged();
            return answers;
        }

        void SaveAnswers()
        {
            if (_saveDisabled) return;
            // Only the first result is kept if tcs has already been completed, for example by a
            // double click before the dialog hides.
            tcs.TrySetResult(_QAs.Select(a => a.A).ToList());
        }
        void Cancel()
        {
            // A null result tells the caller the questions were dismissed without answers.
            tcs.TrySetResult(null);
        }
    }
}
