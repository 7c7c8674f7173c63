namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Style that replaces the default for one feature id.
    /// </summary>
    public interface IPdokOverride
    {
        /// <summary>
        /// Official ID of the PDOK race
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Fill-color, only applicable for hatched areas.
        /// </summary>
        IEntityColor FillColor { get; }

        /// <summary>
        /// Hatching border or line color.
        /// </summary>
        IEntityColor LineColor { get; }

        /// <summary>
        /// Line type and weight apply to lines and hatch borders.
        /// </summary>
        string LineType { get; }

        double LineWeight { get; }
    }
}
