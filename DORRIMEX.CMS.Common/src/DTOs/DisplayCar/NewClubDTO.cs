namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a new club
    /// </summary>
    public class NewClubDTO
    {
        /// <summary>
        /// The club information
        /// </summary>
        public ClubDTO? Club { get; set; }

        /// <summary>
        /// The DORRIMEX customer identifier that will be the administrator account
        /// </summary>
        public Guid AdministratorId { get; set; }
    }
}
