/*
 * Holds account profile details as plain properties with no validation; DateOfBirth is nullable,
 * so an unknown birth date stays null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class AccountInfoDTO
    {
        public String Title { get; set; }

        public String Firstname { get; set; }


        public String Surname { get; set; }


        public String Email { get; set; }

        public DateTime? DateOfBirth { get; set; }


        public String MainPhone { get; set; }
    }
}
