/*
 * Reads the claims from a JWT without checking its signature: the second dot-separated segment is
 * turned from base64url into bytes and parsed as a JSON object, and each property becomes a claim
 * holding its value's text.
 */
using System.Security.Claims;
using System.Text.Json;

namespace DORRIMEX.CMS.Shared.UI;

public static class JwtParser
{
  public static IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
  {
    var claims = new List<Claim>();
    var payload = jwt.Split('.')[1];
    var jsonBytes = ParseBase64WithoutPadding(payload);
    var keyValuePairs = JsonSerializer.Deserialize<Dictionary<string, object>>(jsonBytes);
    claims.AddRange(keyValuePairs.Select(kvp => new Claim(kvp.Key, kvp.Value.ToString())));
    return claims;
  }

  private static byte[] ParseBase64WithoutPadding(string base64)
  {
    base64 = base64.Replace('-', '+').Replace('_', '/');
    // Base64url drops the '=' padding, which Convert needs back; for example, a 10-character
    // payload has remainder 2, so it gets "==".
    switch (base64.Length % 4)
    {
      case 2:
        base64 += "==";
        break;
      case 3:
        base64 += "=";
        break;
    }

    return Convert.FromBase64String(base64);
  }
}
