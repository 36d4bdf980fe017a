/*
 * Byte-backed communication kinds numbered from 1, leaving 0 without a name.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eCommunicationType : byte
    {
        Note = 1,
        Email = 2,
        Call = 3
    }
}
