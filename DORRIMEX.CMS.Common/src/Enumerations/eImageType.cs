/*
 * Two image kinds numbered from 1, so the default 0 has no name.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eImageType
    {
        DisplayCar = 1, DisplayCarClubLogo = 2
    }
}
