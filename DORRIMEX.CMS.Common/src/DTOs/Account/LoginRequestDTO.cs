/*
 * Carries login credentials and a keep-logged-in flag, with no validation attributes on any field.
 */
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class LoginRequestDTO
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public bool KeepLoggedIn { get; set; }
    }
}
