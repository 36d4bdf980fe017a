/*
 * Two inclusion modes valued 1 and 2; the default 0 matches neither of them.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum ePointAllocationParentInclusionType
    {
        Exclusive = 1,
        Inclusive = 2,
    }
}
