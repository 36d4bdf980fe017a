/*
 * Carries a subscription's email, source label and an IP address string.
 */
namespace DORRIMEX.CMS.Common.Interfaces;

public class SubscribeDTO
{
    public string? Email { get; set; }
    public string? Source { get; set; }
    public string? IpAddr { get; set; }
}
