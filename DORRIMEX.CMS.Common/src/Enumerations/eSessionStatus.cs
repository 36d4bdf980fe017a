/*
 * Session states valued 0 to 2, so None is the default.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eSessionStatus
    {
        None, Active, Expired
    }
}
