using System.Net;
using System.Net.Http.Json;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.Server;

/// <summary>The stand-in checks passwords: every account page rests on a refused wrong login.</summary>
public class AccountRulesTests
{
    [Fact]
    public async Task A_wrong_password_is_refused_and_leaves_the_session_anonymous()
    {
        var client = CmsServerHost.Start();

        var wrong = await client.PostAsJsonAsync("/api/Account/LogIn", new { email = "alice@example.com", password = "wrong-password" });

        Assert.False(wrong.IsSuccessStatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Account/Profile")).StatusCode);
        var session = await client.GetFromJsonAsync<LoginResponseDTO>("/api/Account/GetSession");
        Assert.Equal(eLoginStatus.Anonymous, session.LoginStatus);
        Assert.Contains($"Session-Id={session.SessionId}", session.Cookie);
    }

    [Fact]
    public async Task The_right_password_logs_in_and_a_wrong_old_password_cannot_change_it()
    {
        var client = await CmsServerHost.LoggedIn();

        Assert.Equal("Alice", (await client.GetFromJsonAsync<AccountInfoDTO>("/api/Account/Profile")).Firstname);
        var change = await client.PostAsJsonAsync("/api/Account/ChangePassword", new { oldPassword = "not-it", newPassword = "NewPassword1!" });
        Assert.Equal(HttpStatusCode.BadRequest, change.StatusCode);
    }
}
