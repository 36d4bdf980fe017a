namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Tab values are explicit and stable.
    /// </summary>
    public enum eTabPageType
    {
        Garage = 0, Applications = 1, Home = 2, ClubAdmin = 3,
        // The names the callers use for the same tabs.
        GARAGE = Garage, MyVehicles = Garage,
        APPLICATIONS = Applications, MyApplications = Applications,
        CALENDAR = Home, HomePage = Home,
        GROUPS = ClubAdmin
    }
}
