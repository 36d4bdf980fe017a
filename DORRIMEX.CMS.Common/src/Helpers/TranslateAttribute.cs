/*
 * Marks members with an IsHtml flag; it declares no AttributeUsage, so it can be applied to any
 * target.
 */
namespace DORRIMEX.CMS.Common.Helpers;

public class TranslateAttribute : Attribute
{
    public bool IsHtml { get; set; }
}
