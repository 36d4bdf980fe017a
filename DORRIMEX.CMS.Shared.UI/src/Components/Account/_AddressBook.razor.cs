/*
 * Shows a user's saved addresses and lets them add, edit, delete or set the default one.
 * _AddressBook loads the list once on initialization and renders one of four states: loading, an
 * editor, an error, or the list. Each row is an _AddressBookItem that calls the address service
 * itself for delete and make-default, then raises OnRefresh so the parent fetches the whole list
 * again. Editing goes the other way: a row raises OnEditAddress, the parent holds the entry in
 * _editAddressBook, and the editor's OnClose result decides whether it is saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Shared.UI.Components.Account
{
    public class _AddressBook : ComponentBase
    {
        [Inject] IAddressService AddressService { get; set; }
        [Inject] IToastService ToastService { get; set; }

        /// <summary>
        /// A null value once loading is done shows the error message. An empty list still shows the
        /// add button.
        /// </summary>
        List<AddressBookDTO> _addressBooks;
        /// <summary>
        /// Entry shown in the editor. While it is non-null the whole content area is the edit view.
        /// Setting it back to null returns to the list.
        /// </summary>
        AddressBookDTO _editAddressBook;

        /// <summary>
        /// Starts true so the first render, before OnInitializedAsync completes, shows the loading
        /// indicator rather than the error for a still-null list.
        /// </summary>
        bool _loading = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddMarkupContent(1, "<div class=\"widget-header\"><div class=\"grid-x\"><div class=\"cell shrink icon\"><i class=\"fas fa-address-book\"></i></div>\r\n            <div class=\"cell auto text\"><h2>Address Book</h2></div>\r\n            <div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div></div></div>\r\n    ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content");

            // The order of checks matters. Loading beats editing and editing beats the list, so
            // during a save the spinner shows even though _editAddressBook is still set.
            if (_loading)
            {
                builder.OpenComponent<_Loading>(4);
                builder.CloseComponent();
            }
            else if (_editAddressBook != null)
            {
                builder.OpenComponent<_EditAddressBook>(5);
                builder.AddComponentParameter(6, "AddressBook", _editAddressBook);
                builder.AddComponentParameter(7, "OnClose", EventCallback.Factory.Create<bool>(this, FinishedEditingAddress));
                builder.CloseComponent();
            }
            else if (_addressBooks == null)
            {
                builder.AddMarkupContent(8, "<p class=\"error\">Unfortunately there was an error while loading your order details. Please refresh and try again.</p>");
            }
            else
            {
                builder.OpenElement(9, "a");
                builder.AddAttribute(10, "class", "button primary");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewAddress));
                builder.AddMarkupContent(12, "<i class=\"icon fas fa-plus-square\"></i>\r\n                    ");
                builder.AddMarkupContent(13, "<span class=\"text\">Add New Address</span>");
                builder.CloseElement();

                // The comparison is false for both null and an empty list, so no container is
                // emitted and only the add button remains.
                if (_addressBooks?.Count > 0)
                {
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "address-book-container");

                    // Descending on a bool puts true first, so the default address leads and the
                    // rest follow by Type. For example, a non-default Home and a default Work
                    // render as Work, then Home.
                    var ordered = _addressBooks
                        .OrderByDescending(ab => ab.IsDefault)
                        .ThenBy(ab => ab.Type);

                    // The rows carry no key, so after a reload the renderer matches rows to
                    // existing child instances by position and hands them the new Address.
                    foreach (var addressBook in ordered)
                    {
                        builder.OpenComponent<_AddressBookItem>(16);
                        builder.AddComponentParameter(17, "Address", addressBook);
                        builder.AddComponentParameter(18, "OnRefresh", EventCallback.Factory.Create(this, OnRefresh));
                        builder.AddComponentParameter(19, "OnEditAddress", EventCallback.Factory.Create<AddressBookDTO>(this, EditAddress));
                        builder.CloseComponent();
                    }

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The service result is stored as is. A null result leads to the error branch once
            // _loading is cleared.
            _addressBooks = await AddressService.GetAddressBooks();
            _loading = false;
        }

        void CreateNewAddress()
        {
            // Only Address is initialised, giving the editor a nested object to bind to.
            _editAddressBook = new AddressBookDTO()
            {
                Address = new DORRIMEX.CMS.Common.DTOs.Consumer.AddressDTO()
            };
        }

        void EditAddress(AddressBookDTO addressBook)
        {
            // Builds a new DTO from the row through its constructor rather than holding the row's
            // own instance.
            _editAddressBook = new AddressBookDTO(addressBook);
        }

        /// <summary>
        /// A false flag means the editor was closed without saving. Only the editor is cleared,
        /// with no reload.
        /// </summary>
        async Task FinishedEditingAddress(bool saved)
        {
            if (saved)
            {
                _loading = true;
                // The save result only chooses the toast. The list is fetched again either way.
                if (await AddressService.SaveAddressBook(_editAddressBook))
                    ToastService.ShowToast("Successfully saved address");
                else
                    ToastService.ShowToast("Failed to save address", ToastLevel.Error);

                _addressBooks = await AddressService.GetAddressBooks();
                _loading = false;
            }
            // Cleared last, so the view switches back to the freshly loaded list rather than
            // showing the editor.
            _editAddressBook = null;
        }

        async Task OnRefresh()
        {
            _loading = true;
            // Forces a render so the spinner replaces the rows while the reload is awaited.
            StateHasChanged();
            _addressBooks = await AddressService.GetAddressBooks();
            _loading = false;
        }
    }
    /// <summary>
    /// One address row. Address must be set, because the render reads it without checks.
    /// </summary>
    public class _AddressBookItem : ComponentBase
    {
        [Inject] IAddressService AddressService { get; set; }
        [Inject] IToastService ToastService { get; set; }
        [Parameter] public AddressBookDTO Address { get; set; }
        [Parameter] public EventCallback<AddressBookDTO> OnEditAddress { get; set; }
        [Parameter] public EventCallback OnRefresh { get; set; }

        /// <summary>
        /// These flags ignore repeat clicks while a request is pending and swap the button text and
        /// class.
        /// </summary>
        bool _deleting;
        bool _selecting;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "section-container address-book-address");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "grid-x");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "cell medium-8");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "looked-up-address");
            builder.OpenElement(10, "p");
            builder.AddAttribute(11, "class", "nick-name");
            builder.AddContent(12, Address.Type);
            builder.AddContent(13, " ");
            builder.AddContent(14, Address.IsDefault ? "(DEFAULT)" : "");
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n                    ");
            // The cast makes the formatter's output go in as raw markup, so its line breaks render
            // as HTML instead of encoded text.
            builder.AddContent(16, (MarkupString)AddressFormatter.ToHtmlNewLineFormattedString(Address.Address));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n            ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "cell medium-4 text-right");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "grid-x");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "cell small-12");
            builder.OpenElement(24, "a");
            builder.AddAttribute(25, "class", "button");
            // Hands this row's DTO to the parent, which decides what goes into the editor.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnEditAddress.InvokeAsync(Address)));
            builder.AddMarkupContent(27, "<span>Edit</span>\r\n                            <i class=\"fas fa-edit\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // The default entry gets neither Delete nor Make Default, so it can only be edited,
            // and another entry must be made default first.
            if (!Address.IsDefault)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "cell small-12");
                builder.OpenElement(30, "a");
                // "disabled" is only a CSS class on an anchor, so clicks still arrive. That is why
                // OnClickDelete checks _deleting.
                builder.AddAttribute(31, "class", "button alert " + (_deleting ? "disabled" : ""));
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickDelete));
                if (_deleting)
                    builder.AddMarkupContent(33, "<span>Deleteing...</span>");
                else
                    builder.AddMarkupContent(34, "<span>Delete</span>\r\n                                    <i class=\"fas fa-trash\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n                        ");

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "cell small-12");
                builder.OpenElement(38, "a");
                builder.AddAttribute(39, "class", "button " + (_selecting ? "disabled" : ""));
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickMakeDefault));
                if (_selecting)
                    builder.AddMarkupContent(41, "<span>Selecting...</span>");
                else
                    builder.AddMarkupContent(42, "<span>Make Default</span>\r\n                                    <i class=\"fas fa-check\"></i>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        async Task OnClickDelete()
        {
            // Re-entry guard for clicks that land while a delete is still awaited.
            if (_deleting) return;

            _deleting = true;
            // Uses the row's PublicId, which must have a value here.
            await AddressService.DeleteAddressBook(Address.PublicId.Value);
            // The parent's reload is awaited before the toast, so the message appears after the
            // list has been fetched again.
            await OnRefresh.InvokeAsync();
            ToastService.ShowToast("Address removed");
            _deleting = false;
        }

        async Task OnClickMakeDefault()
        {
            // Same re-entry guard as delete, using a separate flag, so delete and make-default
            // each block only their own button.
            if (_selecting) return;

            _selecting = true;
            await AddressService.DefaultAddressBook(Address.PublicId.Value);
            // After the reload the previous default gets Delete and Make Default buttons, and this
            // entry loses them and sorts first.
            await OnRefresh.InvokeAsync();
            ToastService.ShowToast("Default Address changed");
            _selecting = false;
        }
    }
}
