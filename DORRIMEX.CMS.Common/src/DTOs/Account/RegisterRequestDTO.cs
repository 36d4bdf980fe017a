/*
 * Carries the fields for registering a new account; only Email and Password are marked Required,
 * so every other field may be absent.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class RegisterRequestDTO
    {
        public string FirstName { get; set; }

        public string Surname { get; set; }

        public string ContactNumber { get; set; }

        public DateTime? DateOfBirth { get; set; }

        [Required()]
        public string Email { get; set; }

        [Required()]
        public string Password { get; set; }

        public string PassportNumber { get; set; }

        public AddressDTO Address { get; set; }

        public List<DataProtectionOptionDTO> ProtectionOptions { get; set; }
        /// <summary>
        /// Marketing choices travel here as a list of int ids, whereas ContactPreferencesDTO holds
        /// them as WidgetItem objects.
        /// </summary>
        public List<int> MarketingFlags { get; set; }

        public Boolean DoBMandatory { get; set; }
    }
}
