/*
 * Gives display text for three registration statuses; every other value gives an empty string.
 */
namespace DORRIMEX.CMS.Common.Enumerations;

public static class eRegistrationStatusDescriptions
{
    public static string Description(this eRegistrationStatus registrationStatus)
    {
        return registrationStatus switch
        {
            eRegistrationStatus.VehicleNotFound => "Vehicle Not Found",
            eRegistrationStatus.GroupNotFound => "Group Not Found",
            eRegistrationStatus.BasketHasWrongCustomer => "Basket has the wrong customer",
            _ => ""
        };
    }
}
