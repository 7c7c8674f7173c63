/*
 * Holds contact details for a new user and a mailing opt-in flag. The constructor sets every text
 * field to an empty string rather than null and the opt-in to false.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Core.Models
{
    public class NewUser : INewUser
    {
        public NewUser()
        {
            FirstName = string.Empty;
            LastName = string.Empty;
            CompanyName = string.Empty;
            Email = string.Empty;
            PhoneNumber = string.Empty;
            OptInMailing = false;
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public bool OptInMailing { get; set; }
    }
}
