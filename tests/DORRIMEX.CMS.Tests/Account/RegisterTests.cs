using Blazored.FluentValidation;
using Bunit;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.Account;

/// <summary>
/// Register. _Register itself shows only its loading view outside the browser (its own platform
/// check), so the job runs as its form runs it: the registered RegisterRequestDTOValidator in an
/// EditForm, with its email check on the stand-in, then CreateAccount.
/// </summary>
public class RegisterTests : ProgramContext
{
    [Fact]
    public async Task A_used_email_is_refused_and_the_new_customer_is_signed_in()
    {
        var account = Services.GetRequiredService<IAccountService>();
        await account.GetSession();
        var model = new RegisterRequestDTO
        {
            FirstName = "Carol", Surname = "Hughes", ContactNumber = "07700 900003", Email = "alice@example.com", Password = "CarolPass1",
            Address = new AddressDTO { Line1 = "3 Meadow Lane", Postcode = "NS1 4AB", Country = new CountryDTO { ISO3 = "GBR" } }
        };
        var form = Render<EditForm>(p => p.Add(f => f.Model, model).Add(f => f.ChildContent, (RenderFragment<EditContext>)(_ => b =>
        {
            b.OpenComponent<FluentValidationValidator>(0);
            b.CloseComponent();
            // ValidationSummary renders each message with the validation-message class, which the
            // assertions below count and read.
            b.OpenComponent<ValidationSummary>(1);
            b.CloseComponent();
        })));

        form.Find("form").Submit();
        // The email check can finish after Submit returns, so the assertion is retried on later
        // renders.
        form.WaitForAssertion(() => Assert.Equal("An account with this email address already exists", form.Find(".validation-message").TextContent));
        // The EditForm holds this same model instance, so the next submit validates the changed
        // email.
        model.Email = "carol@example.com";
        form.Find("form").Submit();
        form.WaitForAssertion(() => Assert.Empty(form.FindAll(".validation-message")));

        Assert.NotNull(await account.CreateAccount(model));
        // Reads the authentication state after CreateAccount, so the new account must also have
        // signed the session in.
        var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.True(state.User.Identity.IsAuthenticated);
        Assert.Equal("carol@example.com", (await account.GetAccount()).Email);
    }
}
