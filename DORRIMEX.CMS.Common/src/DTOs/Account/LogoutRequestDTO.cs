/*
 * AllSessions is a nullable bool under Required, so an absent value fails validation while an
 * explicit false passes.
 */
using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class LogoutRequestDTO
    {        
        [Required()]
        public bool? AllSessions { get; set; }
    }
}
