/*
 * Names three catalog kinds with implicit values 0, 1 and 2, so Steps is the default.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eCatalogType
    {
        Steps, Nav, WebPage
    }
}
