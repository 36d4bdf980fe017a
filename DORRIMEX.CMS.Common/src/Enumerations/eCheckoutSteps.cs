/*
 * Orders the four checkout steps starting from 1, so 0 names no step.
 */
namespace DORRIMEX.CMS.Common.Enumerations;

public enum eCheckoutSteps
{
    StartNow = 1,
    AboutYou = 2,
    Payment = 3,
    Complete = 4
}
