/*
 * Lists the kinds of website link the program distinguishes, from the base address to privacy.
 */
namespace MELDERIA.IxleRex.Interfaces.Constants
{
    public enum WebsiteLinkTypes
    {
        BaseUrl,
        FAQ,
        Feedback,
        Instructions,
        Contact,
        TermsOfUse,
        EULA,
        WhatsNew,
        Privacy,
        NLCS50
    }
}
