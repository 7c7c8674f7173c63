namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Registration details for a new user account.
    /// </summary>
    public interface INewUser
    {
        string CompanyName { get; set; }

        string Email { get; set; }

        /// <summary>
        /// First name
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Is user subscribed to the MELDERIA blog
        /// </summary>
        bool OptInMailing { get; set; }

        /// <summary>
        /// Surname
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Phone number
        /// </summary>
        string PhoneNumber { get; set; }
    }
}
