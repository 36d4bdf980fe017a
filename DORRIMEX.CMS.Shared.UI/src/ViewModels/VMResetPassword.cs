/*
 * Holds the two password fields of a reset form, which are checked with data-annotation
 * attributes.
 */
using System.ComponentModel.DataAnnotations;


namespace DORRIMEX.CMS.Shared.UI.ViewModels;

class VMResetPassword {
    [DataType(DataType.Password)]
    [Required(ErrorMessage = "You must enter your password")]
    [MinLength(8, ErrorMessage = "The password must be a minimum of 8 characters in length")]
    public string Password { get; set; }

    /// <summary>
    /// Compare fails unless this value equals Password. Required and MinLength are repeated so this
    /// field reports its own errors when it is empty or shorter than 8 characters.
    /// </summary>
    [DataType(DataType.Password)]
    [Required(ErrorMessage = "You must confirm your password")]
    [Compare(nameof(Password), ErrorMessage = "The passwords do not match")]
    [MinLength(8, ErrorMessage = "The password must be a minimum of 8 characters in length")]
    public string ConfirmPassword { get; set; }
}
