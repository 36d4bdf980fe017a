/*
 * Holds two password reset messages: PasswordResetRequestDTO asks for a reset by email address,
 * which is required, and ResetPasswordDTO carries the new password with its reset token.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class ResetPasswordDTO
    {
        public String Password { get; set; }

        public String ResetToken { get; set; }
    }

    public class PasswordResetRequestDTO
    {
        [Required()]
        public String EmailAddress { get; set; }

        public String ReturnUrl { get; set; }
    }
}
