using System.Net.Http.Json;
using DORRIMEX.CMS.Common.DTOs.SAF;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.Server;

/// <summary>A sales agreement is signed only with a signature image.</summary>
public class SafRulesTests
{
    private const string Saf = "/api/Saf/60000000-0000-0000-0000-000000000001";

    [Fact]
    public async Task An_empty_signature_is_refused_and_an_image_signs_the_form()
    {
        var client = CmsServerHost.Start();

        var empty = await (await client.PostAsJsonAsync(Saf, "")).Content.ReadAsStringAsync();
        Assert.NotEmpty(empty);
        Assert.False((await client.GetFromJsonAsync<SafDTO>(Saf)).HasImage);

        var signed = await (await client.PostAsJsonAsync(Saf, "data:image/png;base64," + Convert.ToBase64String(new byte[] { 137, 80, 78, 71 }))).Content.ReadAsStringAsync();
        Assert.Equal("", signed);
        Assert.True((await client.GetFromJsonAsync<SafDTO>(Saf)).HasImage);
    }
}
