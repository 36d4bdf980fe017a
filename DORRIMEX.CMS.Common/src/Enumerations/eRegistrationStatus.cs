/*
 * Registration outcomes where 0, NoChange, is also the default value.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eRegistrationStatus
    {
        NoChange = 0,
        Success = 1,
        GroupNotFound = 2,
        VehicleNotFound = 3,
        BasketHasWrongCustomer = 4
    }
}
