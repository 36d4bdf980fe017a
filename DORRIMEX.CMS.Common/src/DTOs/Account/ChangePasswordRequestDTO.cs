/*
 * Carries an old and a new password; data-annotation validation rejects the request when either is
 * missing or empty.
 */
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class ChangePasswordRequestDTO
    {
        [Required()]
        public string OldPassword { get; set; }

        [Required()]
        public string NewPassword { get; set; }
    }
}
