namespace MELDERIA.IxleRex.AddIn.Constants
{
    /// <summary>
    /// Configuratie van elementen die te maken hebben met bij de IXLEREX applicatie
    /// </summary>
    public static class CommandNames
    {
        /// <summary>
        /// Naam van het commando voor het openen van het IXLEREX deelvenster
        /// </summary>
        public const string Panel = "GWWCADPANEL";

        /// <summary>
        /// Naam van het commando voor het openen van de IXLEREX instellingen
        /// </summary>
        public const string Settings = "GWWCADSETTINGS";

        /// <summary>
        /// Naam van het commando voor het openen van de IXLEREX informatiepagina
        /// </summary>
        public const string Info = "GWWCADINFO";

        /// <summary>
        /// Naam van het commando voor het openen van de IXLEREX feedbackpagina
        /// </summary>
        public const string Feedback = "GWWCADFEEDBACK";

        /// <summary>
        /// Naam van het commando voor het openen van de IXLEREX help URL
        /// </summary>
        public const string Help = "GWWCADHELP";

        /// <summary>
        /// Naam van het commando voor het openen van het werkbalkmenu
        /// </summary>
        public const string Cui = "GWWCADCUI";
    }
}
