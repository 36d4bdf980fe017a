/*
 * Formats decimal amounts as currency strings for three ISO codes, and maps track-entry
 * optional-extra role ids to AdditionalInfoDTO tags. The nullable overload forwards to the decimal
 * one. That overload picks a symbol and places it before the number, or after it for EUR, using
 * the "N" format with the given number of decimal places.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.Helpers;

public static class CurrencyFormatter
{
    public static string ToFormattedCurrencyString(this decimal? currencyAmount, string isoCurrencyCode, int decimalPoints = 2)
    {
        // A null amount yields an empty string, not a zero price.
        if (currencyAmount == null)
        {
            return "";
        }

        return ToFormattedCurrencyString(currencyAmount.Value, isoCurrencyCode, decimalPoints);
    }

    public static string ToFormattedCurrencyString(this decimal currencyAmount, string isoCurrencyCode, int decimalPoints = 2)
    {
        if (string.IsNullOrWhiteSpace(isoCurrencyCode))
        {
            isoCurrencyCode = "GBP";
        }

        var currencySymbol = "";

        // Only EUR, USD and GBP are matched, case-sensitively. Any other code, e.g. "CHF" or
        // "eur", gets the pound sign and the prefix layout.
        switch (isoCurrencyCode)
        {
            case "EUR":
                currencySymbol = "€";
                break;
            case "USD":
                currencySymbol = "$";
                break;
            case "GBP":
            default:
                currencySymbol = "£";
                break;
        }

        // "N" formatting follows the current culture's separators and rounds to decimalPoints
        // places. Under an English culture, 1234.567 gives "£1,234.57" for GBP and "1,234.57 €"
        // for EUR, and -5 gives "$-5.00" for USD.
        return isoCurrencyCode == "EUR" ? $"{currencyAmount.ToString($"N{decimalPoints}")} {currencySymbol}" : $"{currencySymbol}{currencyAmount.ToString($"N{decimalPoints}")}";
    }

    /// <summary>
    /// Walks roleIds in order and adds one tag for each recognised id (1–4, 11 and 13–16).
    /// Unrecognised ids such as 5 or 12 are skipped, and repeated ids add repeated tags, so [2, 5,
    /// 2] gives two TrackEntryGarage entries. A null list throws when enumerated.
    /// </summary>
    public static List<AdditionalInfoDTO> TrackEntryOptionalExtrasRolesToAdditionalInfoTags(this List<int> roleIds)
    {
        var retVal = new List<AdditionalInfoDTO>();
        foreach (var roleId in roleIds)
        {
            switch (roleId)
            {
                case 1:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackEntryAdditionalParticipant
                    });
                    break;
                case 2:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackEntryGarage
                    });
                    break;
                case 3:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackEntryLiveTiming
                    });
                    break;
                case 4:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackEntryPassenger
                    });
                    break;
                case 11:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackDayInsuranceOver65
                    });
                    break;
                case 13:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackDayInsuranceUnder65
                    });
                    break;
                case 14:
                    retVal.Add(new AdditionalInfoDTO
                    {
                        Type = eAdditionalInfoType.TrackDayInsuranceOwn
                    });
                    break;
                case 15:
                    retVal.Add(new AdditionalInfoDTO()
                    {
                        Type = eAdditionalInfoType.SharedGarage
                    });
                    break;
                case 16:
                    retVal.Add(new AdditionalInfoDTO()
                    {
                        Type = eAdditionalInfoType.PS_IsExclusiveHire
                    });
                    break;
            }
        }

        return retVal;
    }
}
