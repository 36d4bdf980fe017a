/*
 * Defines address and country data plus extension methods that render an AddressDTO as text. The
 * two plain-text renderers walk the same seven fields in the same order, skipping null or empty
 * ones, and the HTML form builds on the line-break form. Country is nested, so each renderer reads
 * its Name through a null check.
 */
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Consumer
{
    public class AddressDTO
    {
        public AddressDTO() { }
        /// <summary>
        /// Copies the strings, but Country is a class, so the copy and the source share one
        /// CountryDTO instance; changing copy.Country.Name also changes the source.
        /// </summary>
        public AddressDTO(AddressDTO copy)
        {
            CompanyName = copy.CompanyName;
            Line1 = copy.Line1;
            Line2 = copy.Line2;
            Town = copy.Town;
            County = copy.County;
            Postcode = copy.Postcode;
            Country = copy.Country;
        }
        public string CompanyName { get; set; }

        [Display(Name = "Line 1")]
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public CountryDTO Country { get; set; }
    }

    public static class AddressFormatter
    {
        /// <summary>
        /// Joins the non-empty parts with a bare comma and no space; with only Line1 "A" and Town
        /// "B" set, the result is "A,B", and with no parts it is an empty string.
        /// </summary>
        public static string ToNewInlineString(this AddressDTO address)
        {
            var addresses = new List<string>();
            if (!string.IsNullOrEmpty(address.CompanyName)) addresses.Add(address.CompanyName);
            if (!string.IsNullOrEmpty(address.Line1)) addresses.Add(address.Line1);
            if (!string.IsNullOrEmpty(address.Line2)) addresses.Add(address.Line2);
            if (!string.IsNullOrEmpty(address.Town)) addresses.Add(address.Town);
            if (!string.IsNullOrEmpty(address.County)) addresses.Add(address.County);
            if (!string.IsNullOrEmpty(address.Postcode)) addresses.Add(address.Postcode);
            if (!string.IsNullOrEmpty(address.Country?.Name)) addresses.Add(address.Country.Name);

            return string.Join(",", addresses);
        }

        public static string ToNewLineBreakString(this AddressDTO address)
        {
            var display = "";
            if (!string.IsNullOrEmpty(address.CompanyName)) display += $"{address.CompanyName}\r\n";
            if (!string.IsNullOrEmpty(address.Line1)) display += $"{address.Line1}\r\n";
            if (!string.IsNullOrEmpty(address.Line2)) display += $"{address.Line2}\r\n";
            if (!string.IsNullOrEmpty(address.Town)) display += $"{address.Town}\r\n";
            if (!string.IsNullOrEmpty(address.County)) display += $"{address.County}\r\n";
            if (!string.IsNullOrEmpty(address.Postcode)) display += $"{address.Postcode}\r\n";
            if (!string.IsNullOrEmpty(address.Country?.Name)) display += $"{address.Country.Name}\r\n";

            // Drops the final two-character line break; with only Postcode "AB1", the text
            // "AB1\r\n" has length 5 and becomes "AB1". A lone one-character part gives length 3,
            // which fails the test, so its trailing break stays.
            if (display.Length > 3) display = display[0..^2];

            return display;
        }

        /// <summary>
        /// HTML-encodes the text and turns each line break into an HTML break tag.
        /// </summary>
        public static string ToHtmlNewLineFormattedString(this AddressDTO address)
        {
            // Encoding runs before the replacement, so markup typed into the address fields is
            // escaped while the inserted break tags are not.
            return System.Net.WebUtility.HtmlEncode(address.ToNewLineBreakString()).Replace("\r\n", "<br />");
        }
    }

    public class AddressFoundDTO
    {
        public string? Id { get; set; }
        public string? Type { get; set; }
        public string? Text { get; set; }
        public string? Highlight { get; set; }
        public string? Description { get; set; }
    }

    public class CountryDTO
    {
        public int? Id { get; set; }
        public string? Name { get; set; }
        public string? ISO { get; set; }
        public string? ISO3 { get; set; }
    }
}
