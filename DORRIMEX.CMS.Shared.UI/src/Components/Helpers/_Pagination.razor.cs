/*
 * Renders a zero-based page selector as a row of anchor buttons: a previous arrow, a window of
 * page numbers around Index, an ellipsis button on each side when pages are hidden there, and a
 * next arrow. Page changes are not applied here. Each button reports the requested index through
 * OnChangePage, and the parent is expected to pass the new Index back. The ellipsis buttons only
 * set local flags that widen the window to the first or last page and re-render.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Shared.UI.Components.Helpers
{
    public class _Pagination : ComponentBase
    {
        /// <summary>
        /// Set by the ellipsis buttons, and nothing in this class clears it, so once a side is
        /// expanded it stays expanded for this component instance.
        /// </summary>
        private bool _showAllPreviousPages;
        private bool _showAllNextPages;

        // Paramètres
        [Parameter] public int Index { get; set; } 
        /// <summary>
        /// Index of the last page, inclusive: pages 0 through MaxPage are rendered, so a list of 10
        /// pages needs MaxPage 9.
        /// </summary>
        [Parameter] public int MaxPage { get; set; }       
        [Parameter] public EventCallback<int> OnChangePage { get; set; }



        // Calculs

        private int _range => 3;

        private bool _disablePrevious => Index <= 0;
        private bool _disableNext => Index >= MaxPage;

        /// <summary>
        /// First page of the window, three before Index and clamped to 0. For example, Index 5
        /// gives 2 and Index 1 gives 0.
        /// </summary>
        private int _minPage
        {
            get
            {
                if (_showAllPreviousPages)
                    return 0;

                return Math.Max(0, Index - _range);
            }
        }

        /// <summary>
        /// Last page of the window, three after Index and clamped to MaxPage. For example, Index 5
        /// with MaxPage 20 gives 8, and with MaxPage 6 gives 6.
        /// </summary>
        private int _maxPage
        {
            get
            {
                if (_showAllNextPages)
                    return MaxPage;

                return Math.Min(Index + _range, MaxPage);
            }
        }


        // Rendu

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", "button secondary");
            // Blazor writes a boolean attribute only when it is true. Clicks on an anchor still
            // fire when it is marked disabled, which is why PreviousPage and NextPage check the
            // bounds again.
            builder.AddAttribute(2, "disabled", _disablePrevious);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
            builder.AddMarkupContent(4, "<i class=\"fas fa-angle-left\"></i>");
            builder.CloseElement();

            // Shown only when pages exist below the window. With Index 3 the window already starts
            // at 0, so 3 - 3 > 0 is false and no ellipsis appears.
            if (Index - _range > 0 && !_showAllPreviousPages)
            {
                builder.OpenElement(5, "a");
                builder.AddAttribute(6, "class", "button secondary");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAllPreviousPages));
                builder.AddMarkupContent(8, "\r\n        ...\r\n    ");
                builder.CloseElement();
            }

            for (int page = _minPage; page <= _maxPage; page++)
            {
                // The for loop shares one page variable across iterations, and the lambda below
                // captures variables. Without this copy, every button would report the value left
                // after the loop ends, _maxPage + 1.
                var currentPage = page;

                builder.OpenElement(9, "a");
                builder.AddAttribute(10, "class", "button " + (Index == currentPage ? "" : "secondary"));
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnChangePage.InvokeAsync(currentPage)));
                // Labels are one-based, so page index 0 is displayed as 1.
                builder.AddContent(12, currentPage + 1);
                builder.CloseElement();
            }

            if (Index + _range < MaxPage && !_showAllNextPages)
            {
                builder.OpenElement(13, "a");
                builder.AddAttribute(14, "class", "button secondary");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAllNextPages));
                builder.AddMarkupContent(16, "\r\n        ...\r\n    ");
                builder.CloseElement();
            }

            builder.OpenElement(17, "a");
            builder.AddAttribute(18, "class", "button secondary");
            builder.AddAttribute(19, "disabled", _disableNext);
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddMarkupContent(21, "<i class=\"fas fa-angle-right\"></i>");
            builder.CloseElement();
        }


        // Actions

        public async Task PreviousPage()
        {
            if (_disablePrevious)
                return;

            var newIndex = Index - 1;
            await OnChangePage.InvokeAsync(newIndex);
        }

        public async Task NextPage()
        {
            if (_disableNext)
                return;

            var newIndex = Index + 1;
            await OnChangePage.InvokeAsync(newIndex);
        }

        /// <summary>
        /// Sets the flag and forces a re-render, so _minPage becomes 0 and the left ellipsis is no
        /// longer drawn.
        /// </summary>
        public void ShowAllPreviousPages()
        {
            _showAllPreviousPages = true;
            StateHasChanged();
        }

        public void ShowAllNextPages()
        {
            _showAllNextPages = true;
            StateHasChanged();
        }

    }
}
