namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Tab values are explicit and stable.
    /// </summary>
    public enum eTabPageType
    {
        Garage = 0, Applications = 1, Home = 2, ClubAdmin = 3
    }
}
