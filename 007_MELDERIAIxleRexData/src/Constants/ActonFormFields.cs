/*
 * Holds constant Dutch string values for the first name, last name, email, company, phone and
 * opt-in mailing fields.
 */
namespace MELDERIA.IxleRex.Data.Constants
{
    public static class ActonFormFields
    {
        public const string FirstName = "Voornaam";
        public const string LastName = "Achternaam";
        public const string Email = "E-mailadres";
        public const string CompanyName = "Bedrijfsnaam";
        public const string PhoneNumber = "Telefoonnummer";
        public const string OptInMailing = "Optinmailing";
    }
}
