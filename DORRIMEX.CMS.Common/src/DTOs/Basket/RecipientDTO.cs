/*
 * Holds a recipient's name and greeting; FullName trims the joined name, so a null Surname leaves
 * no trailing space and two null names give an empty string.
 */
using System;

namespace DORRIMEX.CMS.Common.DTOs.Basket
{
    public class RecipientDTO
    {
        public string FirstName { get; set; }
        public string Surname { get; set; }

        public string Greeting { get; set; }

        public string FullName => (this.FirstName + " " + this.Surname).Trim();

        public bool DontShowGreetingMsg { get; set; }
    }
}
