using System.ComponentModel.DataAnnotations;
namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a club member
    /// </summary>
    public class ClubMemberDTO
    {
        /// <summary>
        /// The club member identifier
        /// </summary>
        [Required()]
        public Guid Id { get; set; }

        /// <summary>
        /// The Id of the club
        /// </summary>
        [Required()]
        public Guid ClubId { get; set; }

        /// <summary>
        /// The customer details
        /// </summary>
        [Required()]
        public CustomerDTO? Customer { get; set; }

        /// <summary>
        /// Informs if the member is an administrator
        /// </summary>
        public bool IsAdmin { get; set; }
    }
}
