/*
 * Renders a password field with a button that switches it between masked and plain text. The typed
 * value is not stored here: each keystroke is sent out through PasswordChanged, and the field
 * shows whatever Password the parent supplies, so it is meant for two-way binding on Password.
 * Pressing Enter on the main keyboard or the keypad raises OnEnterPressed.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Shared.UI.Components.Helpers
{
    public class _PasswordInput : ComponentBase
    {
        private bool _showPassword;

        // Parameters
        [Parameter] public string Id { get; set; } = "password";
        [Parameter] public string Password { get; set; }
        [Parameter] public EventCallback<string> PasswordChanged { get; set; }
        [Parameter] public EventCallback OnEnterPressed { get; set; }

        // Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-group");

            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "id", Id);
            // The field's value comes only from Password, so the parent must feed the value from
            // PasswordChanged back into Password to keep the two in step.
            builder.AddAttribute(4, "value", Password);
            builder.AddAttribute(5, "type", _showPassword ? "text" : "password");
            // oninput fires on every keystroke, not only when the field loses focus.
            builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnPasswordChanged));
            builder.AddAttribute(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            builder.CloseElement();

            builder.AddMarkupContent(8, "\r\n    ");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "input-group-button");

            builder.OpenElement(11, "a");
            builder.AddAttribute(12, "class", "button primary icon-only");
            builder.AddAttribute(13, "title", "Show password");
            // Changes only local state. The component re-renders after this callback, so the input
            // type and the icon switch without an explicit StateHasChanged.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showPassword = !_showPassword; }));

            builder.OpenElement(15, "i");
            builder.AddAttribute(16, "class", "icon fa " + (_showPassword ? "fa-eye-slash" : "fa-eye"));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Methods
        private void OnPasswordChanged(ChangeEventArgs e) =>
                        PasswordChanged.InvokeAsync(e.Value.ToString());

        private async Task OnKeyDown(KeyboardEventArgs e)
        {
            // Code names the physical key, so both the main Enter key and the keypad Enter key are
            // checked.
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
                await OnEnterPressed.InvokeAsync();
        }
    }
}
