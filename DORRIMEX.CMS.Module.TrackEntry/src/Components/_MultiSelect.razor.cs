/*
 * Renders a collapsible checklist built from Data, with a header showing how many values are
 * selected, the Title and a caret. Each item's value is the string form of ValueField's result.
 * Clicking an item adds it to, or removes it from, the caller's SelectedValues list in place, then
 * raises OutputChange with that same list. A Select All row applies one state to every item and
 * then recomputes _selectAll by comparing counts. SelectedValues must not be null whenever Data is
 * set, since rendering reads its count.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORRIMEX.CMS.Module.TrackEntry.Components
{
    public class _MultiSelect<TItem> : ComponentBase
    {
        /// <summary>
        /// Controls both the dropdown's display style and the caret direction. A header click
        /// toggles it, and focus leaving the outer div clears it.
        /// </summary>
        private bool _show;

        [Parameter]
        public IEnumerable<TItem> Data { get; set; }
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public Func<TItem, string> TextField { get; set; }
        [Parameter]
        public Func<TItem, object> ValueField { get; set; }
        [Parameter]
        public List<string> SelectedValues { get; set; }
        [Parameter]
        public EventCallback<List<string>> OutputChange { get; set; }
        [Parameter]
        public bool PreselectAll { get; set; } = true;

        /// <summary>
        /// Chooses which Select All row is drawn. It starts true whatever SelectedValues holds, so
        /// "Unselect All" shows until a click recomputes it.
        /// </summary>
        private bool _selectAll = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "multi-select");
            // A tabindex makes the div focusable, which lets onfocusout fire and close the list.
            builder.AddAttribute(2, "tabindex", "0");
            builder.AddAttribute(3, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, () => _show = false));

            if (Data != null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "select");
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _show = !_show));
                builder.AddAttribute(7, "style", "");

                builder.OpenElement(8, "span");
                // Shows the size of SelectedValues, not how many Data items are checked.
                builder.AddContent(9, SelectedValues.Count());
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "style", "padding-left:5px;");
                builder.AddContent(12, Title);
                builder.CloseElement();
                builder.AddContent(13, " ");
                builder.OpenElement(14, "i");
                builder.AddAttribute(15, "class", "fas fa-caret-" + (_show ? "up" : "down"));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n        ");

                builder.OpenElement(17, "ul");
                builder.AddAttribute(18, "class", "dropdown");
                builder.AddAttribute(19, "style", "display: " + (_show ? "block" : "none") + ";");

                builder.OpenElement(20, "li");
                builder.AddAttribute(21, "class", "item");
                // Passes the negation of the current state. While "Unselect All" is shown
                // (_selectAll true), a click passes false and removes every item's value.
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickSelectAll(!_selectAll)));
                if (!_selectAll)
                {
                    builder.AddMarkupContent(23, "<i class=\"fas fa-square\"></i>");
                    builder.AddMarkupContent(24, "<span class=\"all\">Select All</span>");
                }
                else
                {
                    builder.AddMarkupContent(25, "<i class=\"fas fa-square-check\"></i>\r\n                        ");
                    builder.AddMarkupContent(26, "<span class=\"all\">Unselect All</span>");
                }
                builder.CloseElement();

                foreach (var itm in Data)
                {
                    var text = TextField?.Invoke(itm);
                    var value = ValueField?.Invoke(itm).ToString();
                    // Checked state is decided by string equality against SelectedValues.
                    var isChecked = SelectedValues.Contains(value);

                    builder.OpenElement(27, "li");
                    builder.AddAttribute(28, "class", "item");
                    // The lambda captures this iteration's value and isChecked, so a click applies
                    // the opposite of the state the item had when rendered.
                    builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickCheckbox(value, !isChecked)));
                    builder.OpenElement(30, "i");
                    builder.AddAttribute(31, "class", "fas fa-square" + (isChecked ? "-check" : ""));
                    builder.CloseElement();
                    builder.AddMarkupContent(32, "\r\n                    ");
                    builder.AddContent(33, text);
                    builder.AddMarkupContent(34, " <br>");
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
        }

        private void OnClickSelectAll(bool isChecked)
        {
            _selectAll = isChecked;
            foreach (var itm in Data)
            {
                // Passing selectSingle false skips the per-item recompute. Each call still invokes
                // OutputChange and StateHasChanged, so for three items the callback fires three
                // times.
                OnClickCheckbox(ValueField?.Invoke(itm).ToString(), _selectAll, selectSingle: false);
            }

            // Compares only counts. For example, three Data items with three stored values gives
            // true, even if some stored values match no item.
            if (SelectedValues.Count() < Data.Count())
            {
                _selectAll = false;
            }
            else
            {
                _selectAll = true;
            }

            this.StateHasChanged();
        }

        /// <summary>
        /// isChecked arrives as object and is cast to bool. Because of the Contains checks, this
        /// method never adds a duplicate value and only removes a value that is present.
        /// </summary>
        private void OnClickCheckbox(string value, object isChecked, bool selectSingle = true)
        {
            if ((bool)isChecked)
            {
                if (!SelectedValues.Contains(value))
                {
                    SelectedValues.Add(value);
                }
            }
            else
            {
                if (SelectedValues.Contains(value))
                {
                    SelectedValues.Remove(value);
                }
            }

            if (selectSingle)
            {
                if (SelectedValues.Count() < Data.Count())
                {
                    _selectAll = false;
                }
                else
                {
                    _selectAll = true;
                }
            }

            // The call is not awaited. The receiver gets the same list instance this component
            // keeps changing.
            OutputChange.InvokeAsync(SelectedValues);
            this.StateHasChanged();
        }
    }
}
