/*
 * Carries contact details: email, name, phone and a source label.
 */
namespace DORRIMEX.CMS.Common.Interfaces;

public class ContactDTO
{
    public string? Email { get; set; }
    public string? Name { get; set; }
    public string? Phone { get; set; }
    public string? Source { get; set; }
}
