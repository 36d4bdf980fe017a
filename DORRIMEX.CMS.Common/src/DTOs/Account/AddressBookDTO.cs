/*
 * Holds one saved address with its nickname, default flag and optional public id, and can be built
 * empty or as a copy of another entry.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using System;
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class AddressBookDTO
    {
        public AddressBookDTO()
        { }

        /// <summary>
        /// Copies each field from copy, which must be non-null; Address is rebuilt through
        /// AddressDTO's own constructor rather than sharing the same object.
        /// </summary>
        public AddressBookDTO(AddressBookDTO copy)
        {
            this.PublicId = copy.PublicId;
            this.Address = new AddressDTO(copy.Address);
            this.Type = copy.Type;
            this.IsDefault = copy.IsDefault;
        }

        public Guid? PublicId { get; set; }
        public AddressDTO Address { get; set; }

        [Display(Name = "Nickname")]
        public string Type { get; set; }
        public bool IsDefault { get; set; }
    }
}
