/*
 * Byte-backed order channels numbered 1 to 3; the default 0 has no name.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eOrderType : byte
    {
        Internal = 1, Web = 2, POS = 3
    }
}
