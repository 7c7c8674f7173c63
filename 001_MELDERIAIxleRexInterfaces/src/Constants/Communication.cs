namespace MELDERIA.IxleRex.Interfaces.Constants
{
    /// <summary>
    /// Constant values used in communication between add-in and server.
    /// </summary>
    public static class Communication
    {
        /// <summary>
        /// Value sent with the authorization scheme below when calling the library service.
        /// </summary>
        public const string NlcsTokenValue = "YOUR_NLCS_TOKEN";

        /// <summary>
        /// Value sent with the authorization scheme below when calling the geodata service.
        /// </summary>
        public const string GeoDataTokenValue = "YOUR_GEODATA_TOKEN";

        /// <summary>
        /// Scheme name placed before the token in the Authorization header.
        /// </summary>
        public const string AuthorizationScheme = "IxleRexToken";
    }
}
