namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Type of an event, as numbered by the server.
    /// </summary>
    public enum eEventType
    {
    }

    /// <summary>
    /// Classification of an event, as numbered by the server.
    /// </summary>
    public enum eEventClassification
    {
        SemiExclusive = 1,
        OpenPitLane = 2,
        General = 3
    }
}
